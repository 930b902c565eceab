/*
 * Writes an xAPI or cmi5 descriptor into a fresh temporary folder, passes its path to
 * Import.Implementation.ParseManifest with the external configuration, and checks the manifest
 * type, its learning standard and the parts read from the descriptor. Each test builds its own
 * package through WritePackage, so no test sees another's files. The refusal test edits the valid
 * descriptors by plain string replacement, removing one required piece from each, and expects
 * ManifestFormatException.
 */
using System;
using System.IO;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Cmi5;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using Xunit;

namespace TorsaNor.Engine.Tests.TinCan
{
    /// <summary>
    /// Importing an xAPI package (tincan.xml) and a cmi5 course (cmi5.xml): the descriptor is checked
    /// against its schema and read into the manifest the import stores.
    /// </summary>
    public class PackageManifestTests
    {
        public PackageManifestTests()
        {
            // xUnit builds a new instance for every test, so this setup runs before each one,
            // ahead of any import call.
            EngineDatabase.Use();
        }

        /// <summary>
        /// Returns the descriptor's full path rather than the folder, since that path is what
        /// ParseManifest is given; the folder name carries a new GUID, so repeated calls never
        /// share a directory.
        /// </summary>
        private static string WritePackage(string fileName, string descriptor)
        {
            string dir = Path.Combine(Path.GetTempPath(), "h6pkg-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, fileName), descriptor);
            // Both descriptors name index.html as their launch target, so a matching file is
            // written beside them.
            File.WriteAllText(Path.Combine(dir, "index.html"), "<html><body>content</body></html>");
            return Path.Combine(dir, fileName);
        }

        /// <summary>
        /// Two activities: a course with a launch link, then a choice interaction; the tests rely
        /// on this order and on this count.
        /// </summary>
        private const string TinCanXml =
            "<?xml version='1.0' encoding='utf-8'?><tincan xmlns='http://projecttincan.com/tincan.xsd'><activities>" +
            "<activity id='http://example.com/course/golf' type='http://adlnet.gov/expapi/activities/course'>" +
            "<name lang='en-US'>Golf</name><description lang='en-US'>Golf course</description><launch lang='en-us'>index.html</launch></activity>" +
            "<activity id='http://example.com/course/golf/q1' type='http://adlnet.gov/expapi/activities/cmi.interaction'>" +
            "<name lang='en-US'>Question 1</name><interactionType>choice</interactionType>" +
            "<correctResponsePatterns><correctResponsePattern>a</correctResponsePattern></correctResponsePatterns>" +
            "<choices><component><id>a</id><description lang='en-US'>A</description></component></choices></activity>" +
            "</activities></tincan>";

        /// <summary>
        /// One course and a single AU whose url is its only launch location; the refusal test
        /// removes that url.
        /// </summary>
        private const string Cmi5Xml =
            "<?xml version='1.0' encoding='utf-8'?><courseStructure xmlns='https://w3id.org/xapi/profiles/cmi5/v1/CourseStructure.xsd'>" +
            "<course id='http://example.com/cmi5/course'><title><langstring lang='en-US'>Course</langstring></title>" +
            "<description><langstring lang='en-US'>A cmi5 course</langstring></description></course>" +
            "<au id='http://example.com/cmi5/au1' moveOn='Completed' launchMethod='AnyWindow'><title><langstring lang='en-US'>AU 1</langstring></title>" +
            "<description><langstring lang='en-US'>First AU</langstring></description><url>index.html</url></au>" +
            "</courseStructure>";

        [Fact]
        public void AnXapiPackageIsReadWithItsActivities()
        {
            ExternalConfiguration config = Integration.Implementation.GetExternalConfigurationObject();
            var manifest = (TinCanManifest)Import.Implementation.ParseManifest(WritePackage("tincan.xml", TinCanXml), config);
            Assert.Equal(LearningStandardValue.TINCAN, manifest.LearningStandard.Value);
            Assert.Equal(2, manifest.Activities.Count);
            // Index 1 is the cmi.interaction activity, and its definition comes back as the
            // interaction definition type.
            Assert.IsType<ScormContentPlayer.Logic.TinCan.Interactions.Cmi.InteractionDefinition>(manifest.Activities[1].Definition);
            // The launch link is keyed by the lowercase lang written on the launch element, not by
            // the en-US used for the name.
            Assert.Equal("index.html", ((LearningObjectWrapper)manifest.DefaultOrganization).ActivityMD.LaunchLink["en-us"]);
            Assert.True(manifest.PreviousVersionObjects.ContainsKey(TinCanVersion.V0_9));
        }

        [Fact]
        public void DescriptorsOutsideTheirSchemaAreRefused()
        {
            ExternalConfiguration config = Integration.Implementation.GetExternalConfigurationObject();
            // An activity without its id.
            Assert.Throws<ManifestFormatException>(() => Import.Implementation.ParseManifest(
                WritePackage("tincan.xml", TinCanXml.Replace("id='http://example.com/course/golf' ", "")), config));
            // An AU without its launch URL.
            Assert.Throws<ManifestFormatException>(() => Import.Implementation.ParseManifest(
                WritePackage("cmi5.xml", Cmi5Xml.Replace("<url>index.html</url>", "")), config));
        }

        [Fact]
        public void ACmi5CourseIsReadWithItsAus()
        {
            ExternalConfiguration config = Integration.Implementation.GetExternalConfigurationObject();
            var manifest = (Cmi5Manifest)Import.Implementation.ParseManifest(WritePackage("cmi5.xml", Cmi5Xml), config);
            Assert.Equal(LearningStandardValue.CMI5, manifest.LearningStandard.Value);
            Assert.Equal("index.html", manifest.DefaultOrganization.Children[0].Href);
        }
    }
}
