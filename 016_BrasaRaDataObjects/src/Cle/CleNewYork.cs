using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.EntityFrameworkCore;

namespace BrasaRa.DataObjects.Entities
{
    /// <summary>A time zone the site offers (the TimeZones table, one row per SSTimeZone id).</summary>
    public class TimeZone
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string StandardAbbreviation { get; set; }
    }

    public partial class CertificateRow
    {
        /// <summary>The certificate's fixed identity (the New York CLE certificate is AppGuids.NewYork.Certificate).</summary>
        public Guid GUID { get; set; }
    }

    /// <summary>A labelled value printed on a certificate (provider name, address... of the CLE certificates).</summary>
    public class CertificateSetting : EntityBase
    {
        public int ID { get; set; }
        public int CertificateID { get; set; }
        public string Label { get; set; }
        public string Value { get; set; }

        private CertificateRow _certificate;
        public CertificateRow Certificate { get { return Parent(ref _certificate); } set { _certificate = value; } }
    }

    /// <summary>
    /// A program (course or event) for which New York CLE certificates of attendance are issued, with what the CLE board's
    /// activity table asks of it: its fees per participant, financial aid and credit categories.
    /// </summary>
    public class CLE_NY_Program
    {
        public int ID { get; set; }
        public int? TrainingCourseID { get; set; }
        public int? CalendarEventID { get; set; }
        public string Name { get; set; }
        public DateTime? DateOfLiveEventOrRecording { get; set; }
        /// <summary>The New York county of a live classroom program held in the state; empty otherwise.</summary>
        public string County { get; set; }
        public decimal NumberOfCreditHours { get; set; }
        public bool ForNewlyAdmittedAttorneys { get; set; }
        public bool EthicsCreditIssued { get; set; }
        public bool DiversityCreditIssued { get; set; }
        public bool CyberSecurityEthicsCreditIssued { get; set; }
        public bool CyberSecurityGeneralCreditIssued { get; set; }
        public decimal AverageFeeForLiveParticipants { get; set; }
        public decimal AverageFeeForRecordedParticipants { get; set; }
        public decimal AverageFeeForOtherParticipants { get; set; }
        public int NumberOfFinancialAidRequests { get; set; }
        public int NumberOfFinancialAidGranted { get; set; }
    }

    /// <summary>A New York CLE certificate of attendance issued to a learner for a program, in one of the six formats.</summary>
    public class CLE_NY_CertificateOfAttendance
    {
        public int ID { get; set; }
        public int ProgramID { get; set; }
        public int UserID { get; set; }
        /// <summary>1 live classroom, 2-4 live by other means, 5 recorded, 6 other.</summary>
        public int Format { get; set; }
        public DateTime DateIssuedUTC { get; set; }
    }

    /// <summary>A row of the New York CLE activity table: a program and the certificates issued for it in each format.</summary>
    public class CLE_NY_RetrieveActivityTableEntriesResult
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public DateTime? DateOfLiveEventOrRecording { get; set; }
        public string County { get; set; }
        public decimal NumberOfCreditHours { get; set; }
        public bool? ForNewlyAdmittedAttorneys { get; set; }
        public bool? EthicsCreditIssued { get; set; }
        public bool? DiversityCreditIssued { get; set; }
        public bool? CyberSecurityEthicsCreditIssued { get; set; }
        public bool? CyberSecurityGeneralCreditIssued { get; set; }
        public decimal AverageFeeForLiveParticipants { get; set; }
        public decimal AverageFeeForRecordedParticipants { get; set; }
        public decimal AverageFeeForOtherParticipants { get; set; }
        public int NumberOfFinancialAidRequests { get; set; }
        public int NumberOfFinancialAidGranted { get; set; }
        public int IssuedAsFormat1 { get; set; }
        public int IssuedAsFormat2 { get; set; }
        public int IssuedAsFormat3 { get; set; }
        public int IssuedAsFormat4 { get; set; }
        public int IssuedAsFormat5 { get; set; }
        public int IssuedAsFormat6 { get; set; }
    }

    public partial class DataContext
    {
        public Table<TimeZone> TimeZones { get { return GetTable<TimeZone>(); } }
        public Table<CertificateSetting> CertificateSettings { get { return GetTable<CertificateSetting>(); } }
        public Table<CLE_NY_Program> CLE_NY_Programs { get { return GetTable<CLE_NY_Program>(); } }
        public Table<CLE_NY_CertificateOfAttendance> CLE_NY_CertificatesOfAttendance { get { return GetTable<CLE_NY_CertificateOfAttendance>(); } }

        /// <summary>
        /// The programs for which at least one New York CLE certificate of attendance was issued between the two UTC times
        /// (inclusive), by name, with the number issued in each format in that period.
        /// </summary>
        public IEnumerable<CLE_NY_RetrieveActivityTableEntriesResult> CLE_NY_RetrieveActivityTableEntries(DateTime startUtc, DateTime endUtc)
        {
            var issued = CLE_NY_CertificatesOfAttendance.Where(c => c.DateIssuedUTC >= startUtc && c.DateIssuedUTC <= endUtc)
                .GroupBy(c => new { c.ProgramID, c.Format }).Select(g => new { g.Key.ProgramID, g.Key.Format, Count = g.Count() }).ToList();
            List<int> programIds = issued.Select(i => i.ProgramID).Distinct().ToList();
            return CLE_NY_Programs.Where(p => programIds.Contains(p.ID)).OrderBy(p => p.Name).ToList()
                .Select(p => new CLE_NY_RetrieveActivityTableEntriesResult
                {
                    ID = p.ID,
                    Name = p.Name,
                    DateOfLiveEventOrRecording = p.DateOfLiveEventOrRecording,
                    County = p.County,
                    NumberOfCreditHours = p.NumberOfCreditHours,
                    ForNewlyAdmittedAttorneys = p.ForNewlyAdmittedAttorneys,
                    EthicsCreditIssued = p.EthicsCreditIssued,
                    DiversityCreditIssued = p.DiversityCreditIssued,
                    CyberSecurityEthicsCreditIssued = p.CyberSecurityEthicsCreditIssued,
                    CyberSecurityGeneralCreditIssued = p.CyberSecurityGeneralCreditIssued,
                    AverageFeeForLiveParticipants = p.AverageFeeForLiveParticipants,
                    AverageFeeForRecordedParticipants = p.AverageFeeForRecordedParticipants,
                    AverageFeeForOtherParticipants = p.AverageFeeForOtherParticipants,
                    NumberOfFinancialAidRequests = p.NumberOfFinancialAidRequests,
                    NumberOfFinancialAidGranted = p.NumberOfFinancialAidGranted,
                    IssuedAsFormat1 = issued.Where(i => i.ProgramID == p.ID && i.Format == 1).Sum(i => i.Count),
                    IssuedAsFormat2 = issued.Where(i => i.ProgramID == p.ID && i.Format == 2).Sum(i => i.Count),
                    IssuedAsFormat3 = issued.Where(i => i.ProgramID == p.ID && i.Format == 3).Sum(i => i.Count),
                    IssuedAsFormat4 = issued.Where(i => i.ProgramID == p.ID && i.Format == 4).Sum(i => i.Count),
                    IssuedAsFormat5 = issued.Where(i => i.ProgramID == p.ID && i.Format == 5).Sum(i => i.Count),
                    IssuedAsFormat6 = issued.Where(i => i.ProgramID == p.ID && i.Format == 6).Sum(i => i.Count)
                }).ToList();
        }

        /// <summary>Sets a site setting (in the culture named, or for every culture when the name is empty).</summary>
        public void SystemConfiguration_Update(string name, string value, string cultureName)
        {
            new SystemConfiguration().SetSystemConfigurationValue(name, value, string.IsNullOrEmpty(cultureName) ? CultureInfo.InvariantCulture : new CultureInfo(cultureName));
        }
    }

    internal partial class LmsDbContext
    {
        partial void OnModelCreatingCle(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<TimeZone>().ToTable("TimeZones").Property(z => z.ID).ValueGeneratedNever();
            modelBuilder.Entity<CertificateSetting>().ToTable("CertificateSettings");
            modelBuilder.Entity<CertificateSetting>().HasOne(s => s.Certificate).WithMany().HasForeignKey(s => s.CertificateID);
            modelBuilder.Entity<CLE_NY_Program>().ToTable("CLE_NY_Programs");
            modelBuilder.Entity<CLE_NY_CertificateOfAttendance>().ToTable("CLE_NY_CertificatesOfAttendance");
            modelBuilder.Entity<CLE_NY_CertificateOfAttendance>().HasOne<CLE_NY_Program>().WithMany().HasForeignKey(c => c.ProgramID);
            OnModelCreatingScheduling(modelBuilder);
        }

        partial void OnModelCreatingScheduling(ModelBuilder modelBuilder);
    }
}

namespace BrasaRa.DataObjects
{
    /// <summary>Fixed identities of the site's built-in records.</summary>
    public static class AppGuids
    {
        public static class NewYork
        {
            /// <summary>The New York CLE certificate of attendance (lower case, as the database prints a uuid).</summary>
            public const string Certificate = "5e0c3a1e-7b1d-4c55-9a51-2f0e6b7d4a01";
        }
    }

    /// <summary>The counts of the New York CLE board's year-end report (section 8 and 9 of the form).</summary>
    public class YearEndReportNewYork
    {
        public int ProgramsWithFormatOneInNewYork;
        public int ProgramsWithFormatOneOutsideNewYork;
        public int ProgramsWithFormat2;
        public int ProgramsWithFormat3;
        public int ProgramsWithFormat4;
        public int ProgramsWithFormat5;
        public int ProgramsWithFormat6;
        public int ProgramsWithEthicsCredits;
        public int ProgramsWithDiversityCredits;
        public int ProgramsWithCyberEthicsCredits;
        public int ProgramsWithCyberGeneralCredits;
        public int NumberOfFinancialAidRequests;
        public int NumberOfFinancialAidGranted;

        /// <summary>
        /// Counts the programs of the activity table for the period (those with a certificate issued in it): by format
        /// (format 1 split by whether a New York county is given), by credit category, and sums their financial aid.
        /// </summary>
        public static YearEndReportNewYork GetReportFieldValues(DateTime startUtc, DateTime endUtc)
        {
            using (Entities.DataContext dc = Database.DataContext())
            {
                var rows = dc.CLE_NY_RetrieveActivityTableEntries(startUtc, endUtc).ToList();
                return new YearEndReportNewYork
                {
                    ProgramsWithFormatOneInNewYork = rows.Count(r => r.IssuedAsFormat1 > 0 && !string.IsNullOrWhiteSpace(r.County)),
                    ProgramsWithFormatOneOutsideNewYork = rows.Count(r => r.IssuedAsFormat1 > 0 && string.IsNullOrWhiteSpace(r.County)),
                    ProgramsWithFormat2 = rows.Count(r => r.IssuedAsFormat2 > 0),
                    ProgramsWithFormat3 = rows.Count(r => r.IssuedAsFormat3 > 0),
                    ProgramsWithFormat4 = rows.Count(r => r.IssuedAsFormat4 > 0),
                    ProgramsWithFormat5 = rows.Count(r => r.IssuedAsFormat5 > 0),
                    ProgramsWithFormat6 = rows.Count(r => r.IssuedAsFormat6 > 0),
                    ProgramsWithEthicsCredits = rows.Count(r => r.EthicsCreditIssued == true),
                    ProgramsWithDiversityCredits = rows.Count(r => r.DiversityCreditIssued == true),
                    ProgramsWithCyberEthicsCredits = rows.Count(r => r.CyberSecurityEthicsCreditIssued == true),
                    ProgramsWithCyberGeneralCredits = rows.Count(r => r.CyberSecurityGeneralCreditIssued == true),
                    NumberOfFinancialAidRequests = rows.Sum(r => r.NumberOfFinancialAidRequests),
                    NumberOfFinancialAidGranted = rows.Sum(r => r.NumberOfFinancialAidGranted)
                };
            }
        }
    }
}

namespace BrasaRa.DataObjects
{
    internal static class CleMigrations
    {
        /// <summary>
        /// The time zones table (one row per SSTimeZone id, with its standard abbreviation), a fixed identity for each
        /// certificate, the New York CLE certificate itself, a time zone column for the company locations of databases
        /// made before them, and the role map rows of the scheduler, the sign-in sheet, the CLE reports and the terms of service.
        /// </summary>
        internal static void TimeZonesAndCertificateIdentities(Entities.DataContext dc)
        {
            dc.Db.Database.ExecuteSqlRaw("ALTER TABLE \"Certificates\" ADD COLUMN IF NOT EXISTS \"GUID\" uuid NOT NULL DEFAULT gen_random_uuid()");
            dc.Db.Database.ExecuteSqlRaw("ALTER TABLE \"CompanyLocations\" ADD COLUMN IF NOT EXISTS \"TimeZoneID\" integer");
            for (int id = 0; id < SSTimeZone.Count; id++)
            {
                if (!dc.TimeZones.Any(z => z.ID == id))
                {
                    SSTimeZone zone = SSTimeZone.Get(id);
                    dc.TimeZones.InsertOnSubmit(new Entities.TimeZone { ID = id, Name = zone.TimeZoneInfo.Id, StandardAbbreviation = zone.StandardAbbreviation });
                }
            }
            var pageRoles = new[]
            {
                new { Page = "~/us/usd/scheduler.aspx", Role = "Training" },
                new { Page = "~/us/usd/calendareventsigninsheet.aspx", Role = "Training" },
                new { Page = "~/us/usd/reports/clenyactivitytable.aspx", Role = "CLE Site Administrator" },
                new { Page = "~/us/usd/reports/clenytearendreport.aspx", Role = "CLE Site Administrator" },
                new { Page = "~/login/tos.aspx", Role = "User" }
            };
            foreach (var pageRole in pageRoles)
            {
                if (!dc.PageRoles.Any(r => r.Page == pageRole.Page && r.RoleName == pageRole.Role))
                {
                    dc.PageRoles.InsertOnSubmit(new Entities.PageRole { Page = pageRole.Page, RoleName = pageRole.Role });
                }
            }
            Guid newYork = new Guid(AppGuids.NewYork.Certificate);
            if (!dc.Certificates.Any(c => c.GUID == newYork))
            {
                dc.Certificates.InsertOnSubmit(new Entities.CertificateRow { Name = "New York CLE Certificate of Attendance", GUID = newYork });
            }
        }
    }
}
