/*
 * Holds one record of game-wide settings and renders it as bold-labelled rich text under a header,
 * one field per line.
 */
namespace Lib.RapidSheetData.Examples
{
    using System.Text;

    [RSDObject]
    public class GameDOB
    {
        /// <summary>
        /// Private setters keep code outside the class from assigning these values through ordinary
        /// property access.
        /// </summary>
        public string ID { get; private set; }
        public int PlayerInitGold { get; private set; }
        public int NumberOfStartingPlayers { get; private set; }
        public float DaytimeLength { get; private set; }
        public float NightimeLength { get; private set; }
        public string StartingLevel { get; private set; }

        public override string ToString()
        {
            StringBuilder output = new StringBuilder("<b>--- GameDOB ---</b>\n");

            output.AppendFormat("<b>ID:</b> {0}\n", ID);
            output.AppendFormat("<b>PlayerInitGold:</b> {0}\n", PlayerInitGold);
            output.AppendFormat("<b>NumberOfStartingPlayers:</b> {0}\n", NumberOfStartingPlayers);
            // AppendFormat without a format provider uses the current culture, so these float
            // lengths may print with a comma decimal separator on some systems.
            output.AppendFormat("<b>DaytimeLength:</b> {0}\n", DaytimeLength);
            output.AppendFormat("<b>NightimeLength:</b> {0}\n", NightimeLength);
            output.AppendFormat("<b>StartingLevel:</b> {0}\n", StartingLevel);

            return output.ToString();
        }
    }
}
