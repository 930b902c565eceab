/*
 * Builds an instructor debugging view of one SCORM registration from the "configuration" and
 * "registration" request values. Page_Load parses both, replaces an instance id of -1 with the
 * highest known one, then loads the package, learner, registration summary and registration
 * through the engine integration. From these it fills the public fields and configures the
 * activity tree control. It also checks launch history to decide whether to show a deleted-records
 * warning, and reads tracked seconds from the database. On failure, ShowError swaps the normal
 * content for an error message and loading stops.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using TorsaNor.ScormContentPlayer.Logic;
using static TorsaNor.ScormContentPlayer.Logic.Integration;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;
using BrasaRa.ScormEngineIntegration;

namespace BrasaRa.Instructor.SCORM
{
    public partial class Debugger : Page
    {
        /// <summary>
        /// Filled by Page_Load; the string fields stay empty and the numbers stay zero when loading
        /// stops early at an error.
        /// </summary>
        public RegistrationSummary RegistrationSummary;
        public string CourseName = "";
        public string LearnerName = "";
        public string PackageName = "";
        public string SuspendData = "";
        public long TotalSecondsTracked;

        protected void Page_Load(object sender, EventArgs e)
        {
            //get request params
            string rawConfiguration = Request["configuration"];
            string rawRegistration = Request["registration"];

            // If either value is absent, nothing else is parsed or loaded.
            if (rawConfiguration == null || rawRegistration == null)
            {
                ShowError("Error: missing required URL params");
                return;
            }

            //convert params to external ids
            ExternalConfiguration externalConfiguration = Implementation.GetExternalConfigurationObject();
            externalConfiguration.ParseFromString(rawConfiguration);

            VelreVioRegistrationId registrationId = new VelreVioRegistrationId();
            registrationId.ParseFromString(rawRegistration);

            // An instance id of -1 is replaced with the highest instance id the engine reports for
            // this registration and configuration.
            if (registrationId.InstanceId == -1)
            {
                //user is just opening the debugger, instanceId isn't known, need to retrieve it 
                registrationId.InstanceId = ScormEngineManager.Implementation.GetMaxInstanceId(registrationId, externalConfiguration);
            }

            ExternalPackageId packageId = Implementation.GetExternalPackageIdFromExternalRegId(registrationId, externalConfiguration, true);

            Package package = ScormEngineManager.Implementation.GetPackage(packageId, externalConfiguration);
            TorsaNor.ScormContentPlayer.Logic.Learner learner = Implementation.GetLearnerInformation(registrationId, externalConfiguration);

            // Only this call is guarded; exceptions from the other engine and database calls
            // propagate.
            try
            {
                RegistrationSummary = ScormEngineManager.Implementation.GetRegistrationSummary(registrationId, externalConfiguration);
            }
            catch (Exception ex)
            {
                ShowError(ex.Message);
                return;
            }

            Registration registration = ScormEngineManager.Implementation.GetRegistration(registrationId, externalConfiguration);

            //get course name
            DataObjects.TrainingCourse trainingCourse = new DataObjects.TrainingCourse();
            trainingCourse.Retrieve(registrationId.TrainingCourseId);
            // For example, Prefix "ABC", Number 101 and Title "Intro" give "ABC-101 Intro".
            CourseName = string.Format("{0}-{1} {2}", trainingCourse.Prefix, trainingCourse.Number, trainingCourse.Title);

            LearnerName = learner.FirstName + " " + learner.LastName;
            // Uses the title of the package's first learning object.
            PackageName = package.LearningObjects[0].Title;

            SuspendData = "(see Current State below)";
            // Reads the second activity, not the first; the placeholder text stays when there are
            // fewer than two activities or that activity has no runtime data.
            if (registration.Activities.Length > 1 && registration.Activities[1].RunTime != null)
            {
                SuspendData = registration.Activities[1].RunTime.SuspendData.ToString();
            }

            ActivityTree1.ExternalConfiguration = externalConfiguration;
            ActivityTree1.ExternalRegistration = registrationId;

            var db = Database.DataContext();

            // Check to see is this course was deleted, so we can show additional note
            if (registration.FirstAccessUtc != null && !db.ScormLaunchHistories
            .Any(h => h.Scorm_registration_id.ToString() == registration.Id &&
            h.Launch_time.AddDays(1) >= registration.FirstAccessUtc.Value &&
            h.Launch_time.AddDays(-1) <= registration.FirstAccessUtc.Value))
            {
                // Shown only when first access is recorded and no launch-history row for this
                // registration id has a launch time within one day either side of it.
                deletedRecordsWarning.Visible = true;
            }

            // Takes the first completion row for the registration; with no row, or a value ToInt
            // cannot convert, the result is 0.
            TotalSecondsTracked = db.Scorm_SS_Completions
                .FirstOrDefault(r => r.Scorm_registration_id.ToString() == registration.Id)?.total_seconds_tracked.ToInt(0) ?? 0;
        }

        /// <summary>
        /// Callers return immediately after this, so the remaining fields are left unfilled.
        /// </summary>
        private void ShowError(string message)
        {
            errorAlert.InnerText = message;
            errorAlert.Visible = true;
            errorFreeContent.Visible = false;
        }
    }
}
