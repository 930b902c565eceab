/*
 * Produces the one-table DataSets of the location drop-downs. Each query gathers location names,
 * and CompanyLocations.OfficeLocationTable drops blank names, removes duplicates, sorts the rest
 * and appends the online entry last. DataFrameworkTraining exposes a TrainingRooms instance that
 * it creates on first use.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.DataObjects
{
    /// <summary>The office location lists of the location drop-downs (one column "OfficeLocation"; "online" stands for online events).</summary>
    public class TrainingRooms
    {
        public const string Online = "online";

        /// <summary>The office locations that have a training room, by name, and "online".</summary>
        public DataSet RetrieveDistinctOfficeLocations()
        {
            using (DataContext dc = Database.DataContext())
            {
                // Tracking is switched off because the rows are only read, never saved.
                dc.ObjectTrackingEnabled = false;
                // Only locations that at least one training room points at are listed; the inner
                // join drops rooms without a matching location.
                List<string> names = (from r in dc.TrainingRooms
                                      join l in dc.CompanyLocations on r.CompanyLocationID equals l.ID
                                      select l.Name).Distinct().ToList();
                return CompanyLocations.OfficeLocationTable(names);
            }
        }
    }

    public partial class DataFrameworkTraining
    {
        private TrainingRooms _rooms;

        public TrainingRooms rooms
        {
            // Created on the first read and reused by later reads of the same object.
            get { return _rooms ?? (_rooms = new TrainingRooms()); }
        }
    }

    public partial class CompanyLocations
    {
        internal static DataSet OfficeLocationTable(IEnumerable<string> names)
        {
            // Example: Paris, blank, Berlin, Paris gives Berlin, Paris, then online. Because
            // online is appended after the sort, it stays at the end wherever its spelling would
            // sort.
            List<string> list = names.Where(n => !string.IsNullOrWhiteSpace(n)).Distinct().OrderBy(n => n).ToList();
            list.Add(TrainingRooms.Online);
            var ds = new DataSet();
            ds.Tables.Add(DataTables.Make("OfficeLocations", list, DataTables.Col<string>("OfficeLocation", n => n)));
            return ds;
        }

        /// <summary>The office locations that have a training room or that users work at, by name, and "online".</summary>
        public DataSet RetrieveTrainingAndUserLocations()
        {
            using (DataContext dc = Database.DataContext())
            {
                dc.ObjectTrackingEnabled = false;
                List<string> names = (from r in dc.TrainingRooms
                                      join l in dc.CompanyLocations on r.CompanyLocationID equals l.ID
                                      select l.Name).Distinct().ToList();
                // Locations of the imported users are added to the training-room names, skipping
                // null and Unknown. Blanks and duplicates across the two sources are removed later
                // by OfficeLocationTable.
                names.AddRange(dc.DataImportUsers.Where(u => u.Location != null && u.Location != "Unknown").Select(u => u.Location).Distinct().ToList());
                return OfficeLocationTable(names);
            }
        }

        /// <summary>The company locations with this name (ID, Name).</summary>
        public DataSet RetrieveByName(string name)
        {
            using (DataContext dc = Database.DataContext())
            {
                dc.ObjectTrackingEnabled = false;
                // The name is compared with equality in the query. No match gives an empty table,
                // and each location sharing the name gives its own row.
                var rows = dc.CompanyLocations.Where(l => l.Name == name).ToList();
                var ds = new DataSet();
                ds.Tables.Add(DataTables.Make("CompanyLocations", rows, DataTables.Col<CompanyLocation>("ID", l => l.ID), DataTables.Col<CompanyLocation>("Name", l => l.Name)));
                return ds;
            }
        }
    }
}
