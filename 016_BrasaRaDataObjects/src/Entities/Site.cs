using System;
using Microsoft.EntityFrameworkCore;

namespace BrasaRa.DataObjects.Entities
{
    /// <summary>A self-registration invitation: a token value that lets one person create an account until it expires.</summary>
    public class RegistrationTokenRow
    {
        public int ID { get; set; }
        public string TokenValue { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime? DateExpires { get; set; }
        public DateTime? DateUsed { get; set; }
        /// <summary>The account made with the token.</summary>
        public int? UserID { get; set; }
        public string CompanyName { get; set; }
    }

    /// <summary>A one-time sign-in token made for a SharePoint page viewer: the user to sign in and the page to show.</summary>
    public class SLK_PageViewerTokenRow
    {
        public int ID { get; set; }
        public string Token { get; set; }
        public int UserID { get; set; }
        public string Url { get; set; }
        public DateTime DateCreated { get; set; }
    }

    public partial class DataContext
    {
        public Table<SLK_PageViewerTokenRow> SLK_PageViewerTokens { get { return GetTable<SLK_PageViewerTokenRow>(); } }
        /// <summary>The users (the DataImportUsers table) under the name the site's pages use.</summary>
        public Table<DataImportUser> Users { get { return GetTable<DataImportUser>(); } }
        public Table<RegistrationTokenRow> RegistrationTokens { get { return GetTable<RegistrationTokenRow>(); } }
    }

    internal partial class LmsDbContext
    {
        partial void OnModelCreatingSite(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<RegistrationTokenRow>().ToTable("RegistrationTokens");
            modelBuilder.Entity<SLK_PageViewerTokenRow>().ToTable("SLK_PageViewerTokens");
        }
    }
}
