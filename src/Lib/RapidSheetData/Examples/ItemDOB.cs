/*
 * Describes one item as a reference type, using the same id, name and description layout and rich
 * text output as the level record.
 */
namespace Lib.RapidSheetData.Examples
{
    using System.Text;

    [RSDObject]
    public class ItemDOB
    {
        public string Id { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }

        public override string ToString()
        {
            StringBuilder output = new StringBuilder("<b>--- ItemDOB ---</b>\n");

            // Every line ends with a newline, so the returned text ends with a trailing line
            // break.
            output.AppendFormat("<b>Id:</b> {0}\n", Id);
            output.AppendFormat("<b>Name:</b> {0}\n", Name);
            output.AppendFormat("<b>Description:</b> {0}\n", Description);
                
            return output.ToString();
        }
    }
}
