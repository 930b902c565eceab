/*
 * Defines each import kind of the wizard as a DataImportBase subclass that maps file headers to
 * the columns of one table, with the lookup SQL they share kept in Lookups. Each constructor
 * registers its columns through AddColumn. It sets LookupSql where a file value names a row of
 * another table, and ExportSql where the stored ID should read back as that name. The overrides
 * add checks on a row (ValidateRow), fill in or convert the values keyed by table column
 * (SetValues), and act once a written row has its id (RowWritten). Two imports also take files:
 * they check the files in ImportFilesTempPath and copy them into the application's data folders.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using Engine = TorsaNor.ScormContentPlayer.Logic;

namespace BrasaRa.DataObjects.DBImport
{
    /// <summary>The lookups the imports share: a value of the file that names a row of another table.</summary>
    internal static class Lookups
    {
        internal const string UserByEmail = "SELECT \"ID\" FROM \"DataImportUsers\" WHERE lower(\"EMail\") = lower(@v) ORDER BY \"ID\" LIMIT 1";
        /// <summary>
        /// A course matches only while it is not marked Deleted, so the ID of a deleted course
        /// returns no row.
        /// </summary>
        internal const string Course = "SELECT \"ID\" FROM \"TrainingCourses\" WHERE \"ID\" = @v AND NOT \"Deleted\"";
        /// <summary>
        /// These lookups match by ID alone: any existing row passes, and the stored value is that
        /// same ID.
        /// </summary>
        internal const string Event = "SELECT \"ID\" FROM \"CalendarEvents\" WHERE \"ID\" = @v";
        internal const string Credit = "SELECT \"ID\" FROM \"RegulatoryAgencyCredits\" WHERE \"ID\" = @v";
        internal const string AdhocCompletion = "SELECT \"ID\" FROM \"AdhocCompletions\" WHERE \"ID\" = @v";

        /// <summary>
        /// Builds a name lookup for any table that has "ID" and "Name" columns. The table name goes
        /// between double quotes, so it must match the table's exact case. Names are compared
        /// ignoring case, and a tie resolves to the lowest ID, as with e-mails.
        /// </summary>
        internal static string ByName(string table)
        {
            return "SELECT \"ID\" FROM \"" + table + "\" WHERE lower(\"Name\") = lower(@v) ORDER BY \"ID\" LIMIT 1";
        }

        /// <summary>
        /// An export subquery: it reads the e-mail of the user whose ID is in the given column of
        /// the import's table t. It yields NULL when that column is empty or no user matches.
        /// </summary>
        internal static string ExportUserEmail(string column)
        {
            return "(SELECT u.\"EMail\" FROM \"DataImportUsers\" u WHERE u.\"ID\" = t.\"" + column + "\")";
        }

        /// <summary>
        /// The same pattern for a name. ExportName("Departments", "DepartmentID") reads x."Name" of
        /// the department whose ID is in t."DepartmentID", the reverse of the ByName lookup.
        /// </summary>
        internal static string ExportName(string table, string column)
        {
            return "(SELECT x.\"Name\" FROM \"" + table + "\" x WHERE x.\"ID\" = t.\"" + column + "\")";
        }
    }

    /// <summary>People (the users table), found by e-mail address.</summary>
    public class UserImport : DataImportBase
    {
        public UserImport(int userId) : base(userId, DataImportType.DataImportTypes.User, "DataImportUsers")
        {
            // EMail is the only column whose call passes a fifth argument here, and the
            // ValidateRow below checks its format.
            AddColumn("EMail", "EMail", typeof(string), true, true);
            AddColumn("FirstName", "FirstName", typeof(string), true);
            AddColumn("LastName", "LastName", typeof(string), true);
            AddColumn("NetworkAlias", "NetworkAlias", typeof(string));
            AddColumn("ExternalID", "ExternalID", typeof(string));
            AddColumn("JobTitle", "JobTitle", typeof(string));
            AddColumn("Company", "Company", typeof(string));
            AddColumn("Location", "Location", typeof(string));
            AddColumn("Section", "Section", typeof(string));
            AddColumn("Department", "Department", typeof(string));
            AddColumn("WorkPhone", "WorkPhone", typeof(string));
            // DateHired must read as a DateTime. It is written as parsed, with no time zone
            // conversion, unlike the event and ad hoc completion times.
            AddColumn("DateHired", "DateHired", typeof(DateTime));
            // The manager is given by e-mail and stored in DirectManagerID as the ID that the
            // lookup returns. On export, that ID is turned back into the manager's address.
            AddColumn("ManagerEMail", "DirectManagerID", typeof(string)).LookupSql = Lookups.UserByEmail;
            ExpectedColumns["ManagerEMail"].ExportSql = Lookups.ExportUserEmail("DirectManagerID");
            AddColumn("Disabled", "Disabled", typeof(bool));
            AddColumn("PreferredLanguage", "PreferredLanguage", typeof(string));
        }

        protected override void ValidateRow(DataRow row, bool insert)
        {
            string email = Text(row, "EMail");
            if (email.Length > 0 && !System.Text.RegularExpressions.Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
            {
                SetError(row, "EMail", "Not a valid e-mail address.");
            }
            if (email.Length > 0 && string.Equals(email, Text(row, "ManagerEMail"), StringComparison.OrdinalIgnoreCase))
            {
                SetError(row, "ManagerEMail", "A user cannot be their own manager.");
            }
        }

        protected override void SetValues(DataRow row, Dictionary<string, object> values, bool insert)
        {
            // IsEmployee is added only on insert, so an update sends no IsEmployee value.
            if (insert)
            {
                values["IsEmployee"] = true;
            }
        }
    }

    /// <summary>Courses, found by prefix and number.</summary>
    public class TrainingCourseImport : DataImportBase
    {
        public TrainingCourseImport(int userId) : base(userId, DataImportType.DataImportTypes.TrainingCourse, "TrainingCourses")
        {
            AddColumn("Prefix", "Prefix", typeof(string), true, true);
            // Number must read as an int: '101' passes, but '101A' or '1.5' does not.
            AddColumn("Number", "Number", typeof(int), true, true);
            AddColumn("Title", "Title", typeof(string), true);
            AddColumn("Description", "Description", typeof(string));
            AddColumn("IsActive", "IsActive", typeof(bool));
            AddColumn("DurationInSeconds", "DurationInSeconds", typeof(int));
            AddColumn("ExternalID", "ExternalID", typeof(string));
        }

        protected override void SetValues(DataRow row, Dictionary<string, object> values, bool insert)
        {
            // DateEdited is stamped on every write, insert or update. DateCreated is stamped only
            // on insert.
            values["DateEdited"] = DateTime.UtcNow;
            if (insert)
            {
                values["DateCreated"] = DateTime.UtcNow;
                // IsActive defaults to true only for a new course whose values carry none. An
                // update gets no default.
                if (!values.ContainsKey("IsActive"))
                {
                    values["IsActive"] = true;
                }
            }
        }
    }

    /// <summary>Scheduled events of courses (by ID).</summary>
    public class CalendarEventImport : DataImportBase
    {
        public CalendarEventImport(int userId) : base(userId, DataImportType.DataImportTypes.CalendarEvent, "CalendarEvents")
        {
            // CourseID must name a course not marked Deleted. TrainingCourseID stores the ID that
            // the lookup returns.
            AddColumn("CourseID", "TrainingCourseID", typeof(int), true).LookupSql = Lookups.Course;
            AddColumn("Title", "Title", typeof(string));
            AddColumn("Description", "Description", typeof(string));
            AddColumn("StartTime", "StartTime", typeof(DateTime), true);
            AddColumn("EndTime", "EndTime", typeof(DateTime), true);
            // TimeZoneID must read as an int when given. SetValues fills it when the values have
            // none.
            AddColumn("TimeZoneID", "TimeZoneID", typeof(int));
            AddColumn("RoomNumber", "RoomNumber", typeof(string));
            AddColumn("SeatingCapacity", "SeatingCapacity", typeof(int));
        }

        protected override void ValidateRow(DataRow row, bool insert)
        {
            object start, end;
            // Re-parses the raw text of both fields. If either does not parse as a DateTime, this
            // check is skipped. Only an end strictly earlier than the start fails, so equal times
            // pass. For example, start 10:00 and end 09:30 marks EndTime.
            if (TryParse(typeof(DateTime), Text(row, "StartTime"), out start) && TryParse(typeof(DateTime), Text(row, "EndTime"), out end) && (DateTime)end < (DateTime)start)
            {
                SetError(row, "EndTime", "Ends before it starts.");
            }
        }

        /// <summary>The event's times in UTC, from its time zone (the user's own when none is given).</summary>
        protected override void SetValues(DataRow row, Dictionary<string, object> values, bool insert)
        {
            // With no TimeZoneID in the values, the time zone of the importing user (UserID) is
            // used. It is also written back into the values, so the row stores the zone its UTC
            // times were converted from.
            int timeZoneId = values.ContainsKey("TimeZoneID") ? (int)values["TimeZoneID"] : User.Get(UserID, true).TimeZoneID;
            values["TimeZoneID"] = timeZoneId;
            SSTimeZone zone = SSTimeZone.Get(timeZoneId);
            // Each time that is present gets a UTC copy in StartTimeUTC or EndTimeUTC, converted
            // from that zone. The local value is kept as well.
            foreach (string time in new[] { "StartTime", "EndTime" })
            {
                if (values.ContainsKey(time))
                {
                    values[time + "UTC"] = TimeZoneUtils.ToUniversalTime(zone, (DateTime)values[time]);
                }
            }
            // Only a new event with a capacity gets its physical seats and the in-person flag.
            // Updating SeatingCapacity does not change PhysicalSeatsAvailable.
            if (insert && values.ContainsKey("SeatingCapacity"))
            {
                values["PhysicalSeatsAvailable"] = values["SeatingCapacity"];
                values["PhysicalMeetingEnabled"] = true;
            }
        }
    }

    /// <summary>Who attended an event (the event's registrants: a new row is registered, status 2, as the roster reads it).</summary>
    public class CourseAttendanceImport : DataImportBase
    {
        public CourseAttendanceImport(int userId) : base(userId, DataImportType.DataImportTypes.CourseAttendance, "TrainingCourseScheduleRegistrants")
        {
            AddColumn("EventID", "CalendarEventID", typeof(int), true, true).LookupSql = Lookups.Event;
            // The learner is given by e-mail and stored as the user's ID in UserID. On export, the
            // ID is read back as the address.
            AddColumn("UserEMail", "UserID", typeof(string), true, true).LookupSql = Lookups.UserByEmail;
            ExpectedColumns["UserEMail"].ExportSql = Lookups.ExportUserEmail("UserID");
            AddColumn("Attended", "Attended", typeof(bool), true);
        }

        protected override void SetValues(DataRow row, Dictionary<string, object> values, bool insert)
        {
            if (insert)
            {
                // The registration date and status are set only on insert, so an update sets
                // neither.
                values["DateRegistered"] = DateTime.UtcNow;
                values["CourseCompletionStatusID"] = 2;
            }
        }
    }

    /// <summary>The sponsoring departments of courses.</summary>
    public class CourseDepartmentImport : DataImportBase
    {
        public CourseDepartmentImport(int userId) : base(userId, DataImportType.DataImportTypes.CourseDepartment, "TrainingCourseDepartments")
        {
            AddColumn("CourseID", "TrainingCourseID", typeof(int), true, true).LookupSql = Lookups.Course;
            // The department is given by name and stored as the ID of the Departments row whose
            // Name matches, ignoring case.
            AddColumn("Department", "DepartmentID", typeof(string), true, true).LookupSql = Lookups.ByName("Departments");
            ExpectedColumns["Department"].ExportSql = Lookups.ExportName("Departments", "DepartmentID");
        }
    }

    /// <summary>Completions of courses by learners.</summary>
    public class CourseCompletionImport : DataImportBase
    {
        public CourseCompletionImport(int userId) : base(userId, DataImportType.DataImportTypes.CourseCompletion, "TrainingCourseCompletions")
        {
            AddColumn("CourseID", "TrainingCourseID", typeof(int), true, true).LookupSql = Lookups.Course;
            AddColumn("UserEMail", "UserID", typeof(string), true, true).LookupSql = Lookups.UserByEmail;
            ExpectedColumns["UserEMail"].ExportSql = Lookups.ExportUserEmail("UserID");
            AddColumn("DateCompleted", "DateCompleted", typeof(DateTime), true);
            // Score is optional and must read as a decimal.
            AddColumn("Score", "Score", typeof(decimal));
        }

        protected override void SetValues(DataRow row, Dictionary<string, object> values, bool insert)
        {
            // Every imported completion is set to Complete, on update as well as on insert.
            values["TrainingCourseCompletionStatusID"] = (int)Entities.TrainingCourseCompletion.CompletionStatus.Complete;
        }
    }

    /// <summary>The audiences of courses.</summary>
    public class CourseAudienceImport : DataImportBase
    {
        public CourseAudienceImport(int userId) : base(userId, DataImportType.DataImportTypes.CourseAudience, "TrainingCourseAudiences")
        {
            AddColumn("CourseID", "TrainingCourseID", typeof(int), true, true).LookupSql = Lookups.Course;
            // The audience is given by name and stored as the ID of the matching Audiences row. It
            // exports back as that name.
            AddColumn("Audience", "AudienceID", typeof(string), true, true).LookupSql = Lookups.ByName("Audiences");
            ExpectedColumns["Audience"].ExportSql = Lookups.ExportName("Audiences", "AudienceID");
        }
    }

    /// <summary>The credits courses award.</summary>
    public class CourseCreditsImport : DataImportBase
    {
        public CourseCreditsImport(int userId) : base(userId, DataImportType.DataImportTypes.CourseCredit, "TrainingCourseCredits")
        {
            AddColumn("CourseID", "TrainingCourseID", typeof(int), true, true).LookupSql = Lookups.Course;
            // CreditID must be an existing ID of RegulatoryAgencyCredits.
            AddColumn("CreditID", "CreditID", typeof(int), true, true).LookupSql = Lookups.Credit;
            AddColumn("CreditsAwarded", "CreditsAwarded", typeof(decimal), true);
            AddColumn("SelfStudyCreditsAwarded", "SelfStudyCreditsAwarded", typeof(decimal));
            AddColumn("AwardExpirationDate", "AwardExpirationDate", typeof(DateTime));
        }
    }

    /// <summary>The files of courses; each file must be in the import's file folder.</summary>
    public class CourseContentImport : DataImportBase
    {
        public CourseContentImport(int userId) : base(userId, DataImportType.DataImportTypes.CourseContent, "TrainingCourseFileAttachments")
        {
            AddColumn("CourseID", "TrainingCourseID", typeof(int), true, true).LookupSql = Lookups.Course;
            // PackageNumber also names the subfolder that SetValues copies the file into.
            AddColumn("PackageNumber", "PackageNumber", typeof(int), true, true);
            AddColumn("FileName", "FileName", typeof(string), true);
            AddColumn("VersionNumber", "VersionNumber", typeof(int));
            AddColumn("IsScormPackage", "IsScormPackage", typeof(bool));
            AddColumn("IsPublic", "IsPublic", typeof(bool));
        }

        /// <summary>
        /// Lets the wizard take files for this import; ValidateRow and SetValues look for them in
        /// ImportFilesTempPath.
        /// </summary>
        public override bool AllowFileUpload { get { return true; } }

        protected override void ValidateRow(DataRow row, bool insert)
        {
            string fileName = Text(row, "FileName");
            // The file must be in ImportFilesTempPath. When that path is null, Path.Combine leaves
            // the bare name, which is then tried relative to the working directory.
            if (fileName.Length > 0 && !File.Exists(Path.Combine(ImportFilesTempPath ?? string.Empty, fileName)))
            {
                SetError(row, "FileName", "The file is not in " + ImportFilesTempPath + ".");
            }
            else if (fileName.Length > 0 && IsScormPackage(row))
            {
                // A SCORM package is test-unpacked into a new folder under the system temp path
                // and its manifest parsed, so a bad zip or manifest becomes an error of this row.
                // This runs only when the file exists, because of the else.
                string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
                try
                {
                    Engine.Import.Implementation.ParseManifest(Unzip(Path.Combine(ImportFilesTempPath, fileName), folder), Engine.Integration.Implementation.GetExternalConfigurationObject());
                }
                catch (Exception e)
                {
                    // Any exception, from unzipping or parsing, becomes the row's FileName error
                    // with the exception's message.
                    SetError(row, "FileName", e.Message);
                }
                finally
                {
                    // The scratch folder is removed whether parsing succeeded or failed.
                    if (Directory.Exists(folder)) Directory.Delete(folder, true);
                }
            }
        }

        /// <summary>
        /// Copies the file into the course's attachment folder (Data/TrainingCourses/course/Attachments/package/); a SCORM package
        /// is also unpacked there, where the engine integration's GetPathToPackage points, and imported into the engine under
        /// the course's id and package number.
        /// </summary>
        protected override void SetValues(DataRow row, Dictionary<string, object> values, bool insert)
        {
            string fileName = Text(row, "FileName");
            // The folder is the course's attachment folder plus the package number as typed in the
            // file. For example, package 3 gives that folder followed by '/3', relative to the
            // application folder.
            string path = Paths.GetCourseAttachmentFileFolderRelativePath((int)values["TrainingCourseID"]) + "/" + Text(row, "PackageNumber");
            string folder = Path.Combine(Paths.ApplicationFolder(), path);
            // CreateDirectory does nothing if the folder exists. The copy overwrites a file of the
            // same name, and GetFileName drops any subfolders of FileName, so 'pkgs/a.zip' lands
            // as 'a.zip'.
            Directory.CreateDirectory(folder);
            File.Copy(Path.Combine(ImportFilesTempPath, fileName), Path.Combine(folder, Path.GetFileName(fileName)), true);
            // VersionNumber defaults to 1 only for a new row that has none.
            if (insert && !values.ContainsKey("VersionNumber"))
            {
                values["VersionNumber"] = 1;
            }
            // A package is unpacked into the same attachment folder. It is imported into the
            // engine under a package id built from the course ID and package number, with '/' +
            // path as its path.
            if (IsScormPackage(row))
            {
                Engine.ExternalConfiguration config = Engine.Integration.Implementation.GetExternalConfigurationObject();
                Engine.ExternalPackageId package = Engine.Integration.Implementation.GetExternalPackageIdObject();
                package.ParseFromDictionary(new Dictionary<string, object> { { "TrainingCourseId", values["TrainingCourseID"] }, { "TrainingCoursePackageNumber", values["PackageNumber"] } });
                Engine.ImportResult result = Engine.ScormEngineManager.Implementation.CreatePackage(package, Engine.Import.Implementation.ParseManifest(Unzip(Path.Combine(ImportFilesTempPath, fileName), folder), config), "/" + path, config);
                // A failed engine import throws an InvalidDataException carrying the engine's
                // message.
                if (!result.WasSuccessful)
                {
                    throw new InvalidDataException(result.Message);
                }
            }
        }

        private static bool IsScormPackage(DataRow row)
        {
            object value;
            // True only when the IsScormPackage text reads as a bool and is true. Blank or
            // unreadable text counts as not a package.
            return TryParse(typeof(bool), Text(row, "IsScormPackage"), out value) && (bool)value;
        }

        /// <summary>
        /// Unpacks a package as the engine's import does (ImportHelper): the files of the manifest's folder go into the folder
        /// given, so a zip of a course's folder plays from there too; the path of the manifest that the engine imports.
        /// </summary>
        private static string Unzip(string zipFile, string folder)
        {
            // The store is rooted at the target folder. The zip is first extracted into a
            // subfolder with a random name, so it cannot collide with files already there.
            var store = new Engine.DataAccess.FileStorage.LocalStreamingFileStore(folder);
            string unpacked = Guid.NewGuid().ToString("N");
            try
            {
                try
                {
                    Engine.Import.Implementation.ExtractZipFile(zipFile, store.GetUnderlyingFilePath(unpacked));
                }
                catch (Exception e)
                {
                    // Any extraction failure is rethrown as InvalidDataException with a fixed
                    // prefix. ValidateRow then shows that message as the row's error.
                    throw new InvalidDataException("Error opening zip file: " + e.Message);
                }
                List<Engine.Helpers.ManifestPath> manifests = Engine.Import.Implementation.GetAllManifestFilePaths(store.GetUnderlyingFilePath(unpacked));
                // A zip with no manifest anywhere fails. When there are several, the engine's
                // DetermineManifestPathForImport picks the one to use.
                if (manifests.Count == 0)
                {
                    throw new InvalidDataException("Specified zip does not contain a manifest.");
                }
                string manifest = Engine.Import.Implementation.DetermineManifestPathForImport(manifests).Path;
                // Copies the contents of the manifest's folder, taken relative to the store root,
                // into the root itself. For example, a zip holding course/imsmanifest.xml extracts
                // to <folder>/<random>/course/. Those files are copied to <folder>, and
                // <folder>/imsmanifest.xml is returned.
                store.Copy(Path.GetDirectoryName(manifest).Substring(store.RootPath.Length), string.Empty);
                return store.GetUnderlyingFilePath(Path.GetFileName(manifest));
            }
            finally
            {
                // The extraction subfolder is deleted both after success and after any throw,
                // leaving only the copied files.
                store.Delete(unpacked, true);
            }
        }
    }

    /// <summary>The bar admissions of users (jurisdictions by their credit).</summary>
    public class UserBarAssociationImport : DataImportBase
    {
        public UserBarAssociationImport(int userId) : base(userId, DataImportType.DataImportTypes.UserBarAssociation, "UserBarAssociations")
        {
            AddColumn("UserEMail", "UserID", typeof(string), true, true).LookupSql = Lookups.UserByEmail;
            ExpectedColumns["UserEMail"].ExportSql = Lookups.ExportUserEmail("UserID");
            // RegulatoryAgencyID is checked with the credit lookup, so it must be an existing ID
            // of RegulatoryAgencyCredits.
            AddColumn("RegulatoryAgencyID", "RegulatoryAgencyID", typeof(int), true, true).LookupSql = Lookups.Credit;
            AddColumn("BarNumber", "BarNumber", typeof(string));
            AddColumn("DateAdmitted", "DateAdmitted", typeof(DateTime));
        }
    }

    /// <summary>The resources of courses.</summary>
    public class CourseResourceImport : DataImportBase
    {
        public CourseResourceImport(int userId) : base(userId, DataImportType.DataImportTypes.CourseResource, "TrainingCourseResources")
        {
            AddColumn("CourseID", "TrainingCourseID", typeof(int), true, true).LookupSql = Lookups.Course;
            // The resource lookup is written here rather than in Lookups. Any existing Resources
            // ID passes.
            AddColumn("ResourceID", "ResourceID", typeof(int), true, true).LookupSql = "SELECT \"ID\" FROM \"Resources\" WHERE \"ID\" = @v";
        }
    }

    /// <summary>Learning resources (files or links), found by display name.</summary>
    public class ResourceImport : DataImportBase
    {
        public ResourceImport(int userId) : base(userId, DataImportType.DataImportTypes.Resource, "Resources")
        {
            AddColumn("DisplayName", "DisplayName", typeof(string), true, true);
            AddColumn("Description", "Description", typeof(string));
            AddColumn("FileName", "FileName", typeof(string));
            AddColumn("ExternalContentUrl", "ExternalContentUrl", typeof(string));
            AddColumn("IsVisibleInLearningSite", "IsVisibleInLearningSite", typeof(bool));
            AddColumn("IsVideo", "IsVideo", typeof(bool));
        }

        /// <summary>
        /// Files are taken as for course content, but no package check or unpacking is done for
        /// resources.
        /// </summary>
        public override bool AllowFileUpload { get { return true; } }

        protected override void ValidateRow(DataRow row, bool insert)
        {
            string fileName = Text(row, "FileName");
            // A missing file gets the same error as for course content.
            if (fileName.Length > 0 && !File.Exists(Path.Combine(ImportFilesTempPath ?? string.Empty, fileName)))
            {
                SetError(row, "FileName", "The file is not in " + ImportFilesTempPath + ".");
            }
            // Only a new resource needs a file name or an external address. An update may leave
            // both blank.
            if (insert && fileName.Length == 0 && Text(row, "ExternalContentUrl").Length == 0)
            {
                SetError(row, "FileName", "A new resource needs a file or an external address.");
            }
        }

        protected override void SetValues(DataRow row, Dictionary<string, object> values, bool insert)
        {
            // DateEdited and DateUpdated are both stamped on every write.
            values["DateEdited"] = DateTime.UtcNow;
            values["DateUpdated"] = DateTime.UtcNow;
            // When both a URL and a file are given, the file wins. IsExternalLink is set to true,
            // then back to false, and DateUploaded is stamped.
            if (values.ContainsKey("ExternalContentUrl"))
            {
                values["IsExternalLink"] = true;
            }
            if (values.ContainsKey("FileName"))
            {
                values["IsExternalLink"] = false;
                values["DateUploaded"] = DateTime.UtcNow;
            }
            // A new resource gets a fresh GUID, is made active, and gets its creation date.
            if (insert)
            {
                values["GUID"] = Guid.NewGuid();
                values["IsActive"] = true;
                values["DateCreated"] = DateTime.UtcNow;
            }
        }

        /// <summary>The file goes where the resource's address points (Paths.GetResourceUrl): Data/Resources/&lt;id&gt;/&lt;file&gt;.</summary>
        protected override void RowWritten(Dictionary<string, object> values, int id)
        {
            // The copy waits for this hook because the folder is named by the row's id, which this
            // hook receives. The copy overwrites a file of the same name and drops any subfolders
            // of FileName.
            if (values.ContainsKey("FileName"))
            {
                string folder = Path.Combine(Database.DataDirectory, "Resources", id.ToString(CultureInfo.InvariantCulture));
                Directory.CreateDirectory(folder);
                File.Copy(Path.Combine(ImportFilesTempPath, (string)values["FileName"]), Path.Combine(folder, Path.GetFileName((string)values["FileName"])), true);
            }
        }
    }

    /// <summary>The credits of ad hoc (outside) completions.</summary>
    public class AdhocCompletionCreditsImport : DataImportBase
    {
        public AdhocCompletionCreditsImport(int userId) : base(userId, DataImportType.DataImportTypes.AdhocCompletionCredits, "AdhocCompletionCredits")
        {
            // AdhocCompletionID must be an existing AdhocCompletions ID. It goes to the
            // AdhocCompletionRowID column.
            AddColumn("AdhocCompletionID", "AdhocCompletionRowID", typeof(int), true, true).LookupSql = Lookups.AdhocCompletion;
            AddColumn("CreditID", "CreditID", typeof(int), true, true).LookupSql = Lookups.Credit;
            AddColumn("Amount", "Amount", typeof(decimal), true);
        }
    }

    /// <summary>Ad hoc (outside) completions of learners (by ID).</summary>
    public class AdhocCompletionImport : DataImportBase
    {
        public AdhocCompletionImport(int userId) : base(userId, DataImportType.DataImportTypes.AdhocCompletion, "AdhocCompletions")
        {
            // UserEMail resolves to the learner's ID, which SetValues then uses to find the
            // learner's time zone.
            AddColumn("UserEMail", "UserID", typeof(string), true).LookupSql = Lookups.UserByEmail;
            ExpectedColumns["UserEMail"].ExportSql = Lookups.ExportUserEmail("UserID");
            AddColumn("Title", "Title", typeof(string), true);
            AddColumn("Description", "Description", typeof(string));
            AddColumn("Provider", "Provider", typeof(string));
            AddColumn("DateAwarded", "DateAwarded", typeof(DateTime), true);
            AddColumn("Approved", "Approved", typeof(bool));
        }

        protected override void SetValues(DataRow row, Dictionary<string, object> values, bool insert)
        {
            // On insert, the importing user is recorded as the creator, and Approved defaults to
            // true when the file gives none.
            if (insert)
            {
                values["UserIDCreatedBy"] = UserID;
                values["DateCreated"] = DateTime.UtcNow;
                if (!values.ContainsKey("Approved"))
                {
                    values["Approved"] = true;
                }
            }
            // the award date as the learner's day, kept in UTC
            values["DateAwarded"] = TimeZoneUtils.ToUniversalTime(User.Get(Convert.ToInt32(values["UserID"]), true).ssTimeZone, (DateTime)values["DateAwarded"]);
        }
    }

    /// <summary>Training rooms, found by name.</summary>
    public class TrainingRoomImport : DataImportBase
    {
        public TrainingRoomImport(int userId) : base(userId, DataImportType.DataImportTypes.TrainingRoom, "TrainingRooms")
        {
            AddColumn("Name", "Name", typeof(string), true, true);
            // Location is optional and given by name. It is stored as the ID of the
            // CompanyLocations row whose Name matches, and exports back as that name.
            AddColumn("Location", "CompanyLocationID", typeof(string)).LookupSql = Lookups.ByName("CompanyLocations");
            ExpectedColumns["Location"].ExportSql = Lookups.ExportName("CompanyLocations", "CompanyLocationID");
        }
    }

    /// <summary>CLE/CPD credits learners earned at events outside the LMS.</summary>
    public class CleCpdEventHistoryImport : DataImportBase
    {
        public CleCpdEventHistoryImport(int userId) : base(userId, DataImportType.DataImportTypes.CleCpdEventHistory, "CleCpdEventHistories")
        {
            // Shares its columns with CleCpdElearningHistoryImport through the helper below.
            AddCleCpdHistoryColumns(this);
        }

        /// <summary>
        /// Registers the same headers, lookups and export of the user's address on the import it is
        /// given, so the event and e-learning history tables take the same file layout.
        /// </summary>
        internal static void AddCleCpdHistoryColumns(DataImportBase import)
        {
            import.AddColumn("UserEMail", "UserID", typeof(string), true, true).LookupSql = Lookups.UserByEmail;
            import.ExpectedColumns["UserEMail"].ExportSql = Lookups.ExportUserEmail("UserID");
            import.AddColumn("Title", "Title", typeof(string), true, true);
            import.AddColumn("DateCompleted", "DateCompleted", typeof(DateTime), true, true);
            import.AddColumn("CreditID", "CreditID", typeof(int), true, true).LookupSql = Lookups.Credit;
            import.AddColumn("Credits", "Credits", typeof(decimal), true);
            import.AddColumn("Provider", "Provider", typeof(string));
        }
    }

    /// <summary>CLE/CPD credits learners earned in e-learning outside the LMS.</summary>
    public class CleCpdElearningHistoryImport : DataImportBase
    {
        public CleCpdElearningHistoryImport(int userId) : base(userId, DataImportType.DataImportTypes.CleCpdELearningHistory, "CleCpdELearningHistories")
        {
            // Same columns as the event history, written to CleCpdELearningHistories instead.
            CleCpdEventHistoryImport.AddCleCpdHistoryColumns(this);
        }
    }

    /// <summary>The activity types (e.g. ethics, skills) of the credits courses award.</summary>
    public class CourseCreditActivityTypesImport : DataImportBase
    {
        public CourseCreditActivityTypesImport(int userId) : base(userId, DataImportType.DataImportTypes.CourseCreditActivityTypes, "TrainingCourseCreditActivityTypes")
        {
            AddColumn("CourseID", "TrainingCourseID", typeof(int), true, true).LookupSql = Lookups.Course;
            AddColumn("CreditID", "CreditID", typeof(int), true, true).LookupSql = Lookups.Credit;
            // ActivityType is stored as text, with no lookup and no fixed list of values.
            AddColumn("ActivityType", "ActivityType", typeof(string), true, true);
        }
    }

    /// <summary>The activity types of the credits events award.</summary>
    public class EventCreditActivityTypesImport : DataImportBase
    {
        public EventCreditActivityTypesImport(int userId) : base(userId, DataImportType.DataImportTypes.EventCreditActivityTypes, "CalendarEventCreditActivityTypes")
        {
            // EventID must be an existing CalendarEvents ID. CreditID must be an existing credit.
            AddColumn("EventID", "CalendarEventID", typeof(int), true, true).LookupSql = Lookups.Event;
            AddColumn("CreditID", "CreditID", typeof(int), true, true).LookupSql = Lookups.Credit;
            AddColumn("ActivityType", "ActivityType", typeof(string), true, true);
        }
    }

    /// <summary>The activity types of the credits of ad hoc completions.</summary>
    public class AdhocCompletionCreditActivityTypesImport : DataImportBase
    {
        public AdhocCompletionCreditActivityTypesImport(int userId) : base(userId, DataImportType.DataImportTypes.AdhocCompletionCreditActivityTypes, "AdhocCompletionCreditActivityTypes")
        {
            // Maps onto the same AdhocCompletionRowID column as the ad hoc completion credits
            // import.
            AddColumn("AdhocCompletionID", "AdhocCompletionRowID", typeof(int), true, true).LookupSql = Lookups.AdhocCompletion;
            AddColumn("CreditID", "CreditID", typeof(int), true, true).LookupSql = Lookups.Credit;
            AddColumn("ActivityType", "ActivityType", typeof(string), true, true);
        }
    }
}
