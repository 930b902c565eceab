using System;
using System.Data;
using System.Linq;

namespace BrasaRa.DataObjects
{
    /// <summary>The time zones the site offers, for the time zone pickers.</summary>
    public class SSTimeZones
    {
        /// <summary>
        /// Rows startingRowNumber..endingRowNumber (from 1) of the zones whose display name contains searchText, in the
        /// order of their ids; table 0 has ID and DisplayName. Without showCurrentServerTimeZone, zone 0 (the server's
        /// UTC default) is left out.
        /// </summary>
        public DataSet GetPage(int startingRowNumber, int endingRowNumber, string searchText, bool showCurrentServerTimeZone)
        {
            var table = new DataTable("TimeZones");
            table.Columns.Add("ID", typeof(int));
            table.Columns.Add("DisplayName", typeof(string));

            var zones = Enumerable.Range(0, SSTimeZone.Count).Select(SSTimeZone.Get)
                .Where(z => showCurrentServerTimeZone || z.Id != 0)
                .Where(z => string.IsNullOrWhiteSpace(searchText) || z.DisplayName.IndexOf(searchText.Trim(), StringComparison.OrdinalIgnoreCase) >= 0);
            int skip = Math.Max(startingRowNumber, 1) - 1;
            foreach (var zone in zones.Skip(skip).Take(Math.Max(endingRowNumber - skip, 0)))
            {
                table.Rows.Add(zone.Id, zone.DisplayName);
            }

            var data = new DataSet();
            data.Tables.Add(table);
            return data;
        }
    }
}
