using System;
using Microsoft.EntityFrameworkCore;

namespace BrasaRa.DataObjects.Entities
{
    /// <summary>A system that posts xAPI statements to the site (LinkedIn Learning "lil", National Business Institute "nbi").</summary>
    public class XApiSource
    {
        public int ID { get; set; }
        public string Key { get; set; }
        public string Name { get; set; }

        /// <summary>Adds the known sources (LinkedIn Learning, National Business Institute) that the database lacks.</summary>
        public static void Ensure(DataContext dc)
        {
            bool added = false;
            foreach (var known in new[] { new { Key = "lil", Name = "LinkedIn Learning" }, new { Key = "nbi", Name = "National Business Institute" } })
            {
                string key = known.Key;
                if (!System.Linq.Queryable.Any(dc.XApiSources, s => s.Key == key))
                {
                    dc.XApiSources.InsertOnSubmit(new XApiSource { Key = known.Key, Name = known.Name });
                    added = true;
                }
            }
            if (added)
            {
                dc.SubmitChanges();
            }
        }
    }

    /// <summary>A completion statement received from an xAPI source; UserEmail is kept when no user matched.</summary>
    public class XApiStatement
    {
        public int ID { get; set; }
        public int? SourceID { get; set; }
        public int? UserID { get; set; }
        public string UserEmail { get; set; }
        public string ExternalCourseID { get; set; }
        public bool Completed { get; set; }
        public DateTime Timestamp { get; set; }
    }

    public partial class DataContext
    {
        public Table<XApiSource> XApiSources { get { return GetTable<XApiSource>(); } }
        public Table<XApiStatement> XApiStatements { get { return GetTable<XApiStatement>(); } }
    }

    internal partial class LmsDbContext
    {
        partial void OnModelCreatingXApi(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<XApiSource>().ToTable("XApiSources");
            modelBuilder.Entity<XApiStatement>().ToTable("XApiStatements");
        }
    }
}
