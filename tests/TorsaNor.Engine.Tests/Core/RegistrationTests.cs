/*
 * Takes manifests through parsing, package creation and registration, then checks what the engine
 * stores. ImportPackage and Register are shared helpers that other test classes also use.
 * ImportPackage writes a package folder, parses it and creates the package under a fresh course
 * id; Register creates a registration under a fresh id for a fixed learner. The runtime tests read
 * a registration's runtime XML, change attributes as the player would, and post it through Post,
 * which feeds the update handler and checks its answer.
 */
using System;
using System.IO;
using System.Text;
using System.Web;
using System.Xml;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Api;
using Xunit;

namespace TorsaNor.Engine.Tests.Core
{
    /// <summary>
    /// Packages made here go through the engine's import (ParseManifest, CreatePackage) into its database, get a
    /// registration, and take runtime data.
    /// </summary>
    [Collection("Engine database")]
    public class RegistrationTests
    {
        /// <summary>
        /// When CreatePackage reports no success, the test fails with the import's own message, so
        /// callers always get the id of a package that was created.
        /// </summary>
        internal static ApiExternalPackageId ImportPackage(string manifestXml, ExternalConfiguration config)
        {
            string manifestPath = ImportTests.WritePackage(manifestXml);
            Manifest manifest = Import.Implementation.ParseManifest(manifestPath, config);
            // A GUID-based course id keeps packages imported by different tests apart in the
            // database.
            var package = new ApiExternalPackageId { ApiCourseId = "h5-course-" + Guid.NewGuid().ToString("N") };
            ImportResult result = ScormEngineManager.Implementation.CreatePackage(package, manifest, Path.GetDirectoryName(manifestPath), config);
            Assert.True(result.WasSuccessful, result.Message);
            return package;
        }

        internal static ApiExternalRegistrationId Register(ApiExternalPackageId package, ExternalConfiguration config)
        {
            var registration = new ApiExternalRegistrationId { ApiRegistrationId = "h5-reg-" + Guid.NewGuid().ToString("N") };
            // The learner details are set for the registration id before the registration itself
            // is created, always with the same learner id.
            Integration.Implementation.SetLearnerInformation(new Learner("learner-1", "Ada", "Lovelace"), registration, config);
            ScormEngineManager.Implementation.CreateRegistration(true, registration, package, config);
            return registration;
        }

        [Fact]
        public void ImportedPackagesAreRegistered()
        {
            ExternalConfiguration config = EngineDatabase.Use();
            // Runs once per standard, each time with its own import and registration.
            foreach (string manifest in new[] { ImportTests.Scorm12, ImportTests.Scorm2004("2004 4th Edition") })
            {
                ApiExternalRegistrationId registration = Register(ImportPackage(manifest, config), config);

                RegistrationSummary summary = ScormEngineManager.Implementation.GetRegistrationSummary(registration, config);
                // A new registration with no runtime data has unknown completion and no score.
                Assert.Equal(Completion.UNKNOWN, summary.CompletionStatus);
                Assert.False(summary.ScoreIsKnown);
            }
        }

        [Fact]
        public void EachSspBucketOfThePackageIsStoredOnce()
        {
            ExternalConfiguration config = EngineDatabase.Use();
            // The first lesson declares buckets b1 and b2, the second declares b1 again.
            string bucket = "<ssp:bucket bucketID='{0}'><ssp:size requested='100'/></ssp:bucket>";
            string manifest = "<?xml version='1.0'?><manifest identifier='courseSsp' version='1' xmlns='http://www.imsglobal.org/xsd/imscp_v1p1' xmlns:adlcp='http://www.adlnet.org/xsd/adlcp_v1p3' xmlns:ssp='http://www.imsglobal.org/xsd/imsssp'>" +
                "<metadata><schema>ADL SCORM</schema><schemaversion>2004 4th Edition</schemaversion></metadata>" +
                "<organizations default='o1'><organization identifier='o1'><title>Course SSP</title>" +
                "<item identifier='i1' identifierref='r1'><title>One</title></item><item identifier='i2' identifierref='r2'><title>Two</title></item></organization></organizations>" +
                "<resources><resource identifier='r1' type='webcontent' adlcp:scormType='sco' href='index.html'><file href='index.html'/>" + string.Format(bucket, "b1") + string.Format(bucket, "b2") + "</resource>" +
                "<resource identifier='r2' type='webcontent' adlcp:scormType='sco' href='index.html'><file href='index.html'/>" + string.Format(bucket, "b1") + "</resource></resources></manifest>";
            ApiExternalRegistrationId registration = Register(ImportPackage(manifest, config), config);

            // Reads the stored registration back, not the manifest, so the check covers what was
            // saved.
            Registration stored = Delivery.Implementation.GetRegistration(registration, config);
            // Three declarations with two distinct ids: the saved list holds b1 and b2 once each,
            // in the order they first appear.
            Assert.Equal(new[] { "b1", "b2" }, Array.ConvertAll(stored.SSPBuckets, b => b.Identifier));
        }

        [Fact]
        public void RuntimeDataPostedLikeThePlayerIsSavedAndReadBack()
        {
            ExternalConfiguration config = EngineDatabase.Use();
            ApiExternalRegistrationId registration = Register(ImportPackage(ImportTests.Scorm12, config), config);

            // The player posts the registration's runtime document back with the learner's progress in it.
            XmlDocument runtime = Delivery.Implementation.GetRegistration(registration, config).GetRuntimeXml();
            // Every Activity element in the document is marked as attempted and complete.
            foreach (XmlElement activity in runtime.SelectNodes("//Activity"))
            {
                activity.SetAttribute("AttemptProgressStatus", "1");
                activity.SetAttribute("AttemptCompletionStatus", "1");
            }
            foreach (XmlElement objective in runtime.SelectNodes("//ActivityObjective"))
            {
                objective.SetAttribute("ProgressStatus", "1");
                objective.SetAttribute("SatisfiedStatus", "1");
                objective.SetAttribute("MeasureStatus", "1");
                // NormalizedMeasure 0.85 with MeasureStatus set reads back below as the score 85,
                // that is 0.85 scaled by 100.
                objective.SetAttribute("NormalizedMeasure", "0.85");
            }
            Post(runtime, registration, config);

            RegistrationSummary summary = ScormEngineManager.Implementation.GetRegistrationSummary(registration, config);
            Assert.Equal(Completion.COMPLETE, summary.CompletionStatus);
            Assert.True(summary.ScoreIsKnown);
            Assert.Equal(85, summary.Score, 3);
        }

        [Fact]
        public void RuntimeDataKeepsFractionsOnACommaDecimalServer()
        {
            ExternalConfiguration config = EngineDatabase.Use();
            ApiExternalRegistrationId registration = Register(ImportPackage(ImportTests.Scorm12, config), config);
            XmlDocument runtime = Delivery.Implementation.GetRegistration(registration, config).GetRuntimeXml();
            // Only activities with an ActivityRunTime child get the fractional values.
            foreach (XmlElement activity in runtime.SelectNodes("//Activity[ActivityRunTime]"))
            {
                activity.SetAttribute("AttemptCompletionAmount", "0.75");
                ((XmlElement)activity.SelectSingleNode("ActivityRunTime")).SetAttribute("ScoreRaw", "85.5");
            }
            // The first post stores 0.75 and 85.5 under the test thread's own culture.
            Post(runtime, registration, config);

            // The player gets the runtime document from a server whose culture writes "0,75", and posts it back unchanged.
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                // de-DE writes decimals with a comma. If any step of writing or reading the
                // runtime document depends on culture, 0.75 and 85.5 would come back wrong here.
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                Post(Delivery.Implementation.GetRegistration(registration, config).GetRuntimeXml(), registration, config);
            }
            finally
            {
                // The culture is restored in finally, so later code on this thread formats numbers
                // as before.
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }

            // The activity with a runtime record is the one whose values were set; both values
            // must survive the round trip.
            Activity sco = Array.Find(Delivery.Implementation.GetRegistration(registration, config).Activities, a => a.RunTime != null);
            Assert.Equal(0.75, sco.AttemptCompletionAmount, 3);
            Assert.Equal(85.5, sco.RunTime.ScoreRaw, 3);
        }

        private static void Post(XmlDocument runtime, ApiExternalRegistrationId registration, ExternalConfiguration config)
        {
            var answer = new StringWriter();
            var request = new HttpRequest("RecordResults.aspx", "http://127.0.0.1/Engine/RecordResults.aspx", "");
            using (var body = new MemoryStream(Encoding.UTF8.GetBytes(runtime.OuterXml)))
            {
                // The handler writes its answer to the StringWriter wrapped by the HttpResponse,
                // and that text is checked below.
                new ScormRuntimeUpdateRequest().Process(body, true, registration, config, 1, request, new HttpResponse(answer), false);
            }
            // Any answer other than one containing error present="false" fails the post.
            Assert.Contains("<error present=\"false\">", answer.ToString());
        }
    }
}
