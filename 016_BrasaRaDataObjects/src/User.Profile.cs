/*
 * Adds pass-through organisation properties and two families of privacy switches to User, and lets
 * DataFrameworkUsers list the distinct values in five user columns. Each switch reads and writes
 * one named boolean through GetSetting and SetSetting. Those keep every switch as JSON in the
 * row's Settings column, so a change stays in memory until User.Save writes the row. The Retrieve
 * methods all go through Distinct, which filters, de-duplicates and sorts in the database, then
 * returns a one-column DataSet.
 */
using System.Linq;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.DataObjects
{
    /// <summary>The user's organisation fields and the remaining privacy switches (the user manager and the activity feeds).</summary>
    public partial class User
    {
        /// <summary>
        /// Like the other row properties, these read and write the loaded row directly; nothing
        /// reaches the database until Save.
        /// </summary>
        public string Company { get { return _row.Company; } set { _row.Company = value; } }
        public string Section { get { return _row.Section; } set { _row.Section = value; } }
        public string Department { get { return _row.Department; } set { _row.Department = value; } }

        /// <summary>How lists show the user: "Last, First (e-mail)".</summary>
        public string Label
        {
            // A blank e-mail gives only FullNameLastFirst, which itself drops the comma when the
            // first name is empty.
            get { return string.IsNullOrEmpty(EMail) ? FullNameLastFirst : FullNameLastFirst + " (" + EMail + ")"; }
        }

        /// <summary>
        /// Each JSON key is the property's own name. A key never set reads false, and setting any
        /// switch reserialises the whole Settings dictionary.
        /// </summary>
        public bool Social_HideNetworkAttachmentViews { get { return GetSetting("Social_HideNetworkAttachmentViews"); } set { SetSetting("Social_HideNetworkAttachmentViews", value); } }
        public bool Social_HideNetworkELearningCompletions { get { return GetSetting("Social_HideNetworkELearningCompletions"); } set { SetSetting("Social_HideNetworkELearningCompletions", value); } }
        public bool Social_HideNetworkELearningViews { get { return GetSetting("Social_HideNetworkELearningViews"); } set { SetSetting("Social_HideNetworkELearningViews", value); } }
        public bool Social_HideNetworkEventAttendance { get { return GetSetting("Social_HideNetworkEventAttendance"); } set { SetSetting("Social_HideNetworkEventAttendance", value); } }
        public bool Social_HideNetworkEventRegistrations { get { return GetSetting("Social_HideNetworkEventRegistrations"); } set { SetSetting("Social_HideNetworkEventRegistrations", value); } }
        public bool Social_HideNetworkInstructorFeedback { get { return GetSetting("Social_HideNetworkInstructorFeedback"); } set { SetSetting("Social_HideNetworkInstructorFeedback", value); } }
        public bool Social_HideNetworkLearningPlanCompletions { get { return GetSetting("Social_HideNetworkLearningPlanCompletions"); } set { SetSetting("Social_HideNetworkLearningPlanCompletions", value); } }
        public bool Social_HideNetworkLearningPlanEnrollments { get { return GetSetting("Social_HideNetworkLearningPlanEnrollments"); } set { SetSetting("Social_HideNetworkLearningPlanEnrollments", value); } }
        public bool Social_HideNetworkTrainingCourseFeedback { get { return GetSetting("Social_HideNetworkTrainingCourseFeedback"); } set { SetSetting("Social_HideNetworkTrainingCourseFeedback", value); } }
        public bool Social_HideNetworkWishLists { get { return GetSetting("Social_HideNetworkWishLists"); } set { SetSetting("Social_HideNetworkWishLists", value); } }

        /// <summary>
        /// Stored the same way as the Social switches under their own names. Changing a key string
        /// leaves any value saved under the old key unread, so that switch reads false.
        /// </summary>
        public bool Teaching_HideAudienceCreations { get { return GetSetting("Teaching_HideAudienceCreations"); } set { SetSetting("Teaching_HideAudienceCreations", value); } }
        public bool Teaching_HideAudienceUpdates { get { return GetSetting("Teaching_HideAudienceUpdates"); } set { SetSetting("Teaching_HideAudienceUpdates", value); } }
        public bool Teaching_HideCourseCreations { get { return GetSetting("Teaching_HideCourseCreations"); } set { SetSetting("Teaching_HideCourseCreations", value); } }
        public bool Teaching_HideCourseUpdates { get { return GetSetting("Teaching_HideCourseUpdates"); } set { SetSetting("Teaching_HideCourseUpdates", value); } }
        public bool Teaching_HideEventCreations { get { return GetSetting("Teaching_HideEventCreations"); } set { SetSetting("Teaching_HideEventCreations", value); } }
        public bool Teaching_HideEventUpdates { get { return GetSetting("Teaching_HideEventUpdates"); } set { SetSetting("Teaching_HideEventUpdates", value); } }
        public bool Teaching_HideLearningPlanCreations { get { return GetSetting("Teaching_HideLearningPlanCreations"); } set { SetSetting("Teaching_HideLearningPlanCreations", value); } }
        public bool Teaching_HideLearningPlanUpdates { get { return GetSetting("Teaching_HideLearningPlanUpdates"); } set { SetSetting("Teaching_HideLearningPlanUpdates", value); } }
        public bool Teaching_HideResourceUploads { get { return GetSetting("Teaching_HideResourceUploads"); } set { SetSetting("Teaching_HideResourceUploads", value); } }
        public bool Teaching_HideTagCreations { get { return GetSetting("Teaching_HideTagCreations"); } set { SetSetting("Teaching_HideTagCreations", value); } }
        public bool Teaching_HideTagUpdates { get { return GetSetting("Teaching_HideTagUpdates"); } set { SetSetting("Teaching_HideTagUpdates", value); } }
    }

    public partial class DataFrameworkUsers
    {
        /// <summary>
        /// The first argument is the name handed to DataTables.Make and DataTables.Col; the lambda
        /// picks which user column is read.
        /// </summary>
        public System.Data.DataSet RetrieveAllCompanies() { return Distinct("Company", u => u.Company); }
        public System.Data.DataSet RetrieveAllLocations() { return Distinct("Location", u => u.Location); }
        public System.Data.DataSet RetrieveAllSections() { return Distinct("Section", u => u.Section); }
        public System.Data.DataSet RetrieveAllDepartments() { return Distinct("Department", u => u.Department); }
        public System.Data.DataSet RetrieveAllJobTitles() { return Distinct("JobTitle", u => u.JobTitle); }

        /// <summary>The distinct non-blank values of one user column, sorted, as a one-column table named after it.</summary>
        private static System.Data.DataSet Distinct(string column, System.Linq.Expressions.Expression<System.Func<DataImportUser, string>> value)
        {
            using (DataContext dc = Database.DataContext())
            {
                // Tracking is turned off because the rows are only read, never submitted.
                dc.ObjectTrackingEnabled = false;
                // The selector is an expression rather than a delegate, so the Select stays inside
                // the query. Null and empty values are dropped, duplicates removed and the list
                // sorted by the database before ToList.
                var values = dc.DataImportUsers.Select(value).Where(v => v != null && v != "").Distinct().OrderBy(v => v).ToList();
                var ds = new System.Data.DataSet();
                ds.Tables.Add(DataTables.Make(column, values, DataTables.Col<string>(column, v => v)));
                return ds;
            }
        }
    }
}
