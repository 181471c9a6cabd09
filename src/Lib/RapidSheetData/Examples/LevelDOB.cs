/*
 * Describes one level as a value type and prints its id, name and description as bold-labelled
 * rich text lines.
 */
namespace Lib.RapidSheetData.Examples
{
    using System.Text;

    [RSDObject]
    public struct LevelDOB
    {
        public string Id { get; private set; }
        public string LevelName { get; private set; }
        public string Description { get; private set; }

        public override string ToString()
        {
            // On a default instance every string is null, and AppendFormat prints null arguments
            // as empty text, so the labels show with nothing after them.
            StringBuilder output = new StringBuilder("<b>--- LevelDOB ---</b>\n");

            output.AppendFormat("<b>Id:</b> {0}\n", Id);
            output.AppendFormat("<b>LevelName:</b> {0}\n", LevelName);
            output.AppendFormat("<b>Description:</b> {0}\n", Description);

            return output.ToString();
        }
    }
}
