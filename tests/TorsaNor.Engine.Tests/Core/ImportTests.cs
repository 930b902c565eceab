/*
 * Builds small SCORM packages on disk and passes their manifests to the engine's import entry
 * points. WritePackage puts a manifest and a placeholder index.html in a fresh temp folder.
 * Scorm12 and Scorm2004 supply the manifest text; Scorm2004 fills in the schemaversion, so one
 * template covers both 2004 editions. Other test classes reuse these three helpers, so they share
 * the helpers' signatures and the manifests they produce.
 */
using System;
using System.IO;
using System.Linq;
using TorsaNor.ScormContentPlayer.Logic;
using Xunit;

namespace TorsaNor.Engine.Tests.Core
{
    /// <summary>
    /// The first steps of the engine's import path (ManifestFactory): recognising the learning standard of a
    /// package made here, and refusing a manifest it does not recognise with the engine's own error.
    /// </summary>
    [Collection("Engine database")]
    public class ImportTests
    {
        /// <summary>
        /// Each call makes its own folder named from a new GUID, so packages never overwrite one
        /// another. It returns the manifest's full path, and callers take that path's folder as the
        /// package root.
        /// </summary>
        internal static string WritePackage(string manifest)
        {
            string dir = Path.Combine(Path.GetTempPath(), "h5pkg-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "imsmanifest.xml"), manifest);
            // Every manifest resource here points at index.html, so the file is written to make
            // the package complete.
            File.WriteAllText(Path.Combine(dir, "index.html"), "<html><body>SCO</body></html>");
            return Path.Combine(dir, "imsmanifest.xml");
        }

        /// <summary>
        /// One item and one sco resource, with a mastery score of 80 on the item in the adlcp 1.2
        /// namespace. The attribute uses the 1.2 spelling scormtype, where the 2004 template spells
        /// it scormType.
        /// </summary>
        internal const string Scorm12 =
            "<?xml version='1.0'?><manifest identifier='course12' version='1' xmlns='http://www.imsproject.org/xsd/imscp_rootv1p1p2' xmlns:adlcp='http://www.adlnet.org/xsd/adlcp_rootv1p2'>" +
            "<metadata><schema>ADL SCORM</schema><schemaversion>1.2</schemaversion></metadata>" +
            "<organizations default='o1'><organization identifier='o1'><title>Course 12</title>" +
            "<item identifier='i1' identifierref='r1'><title>Lesson</title><adlcp:masteryscore>80</adlcp:masteryscore></item></organization></organizations>" +
            "<resources><resource identifier='r1' type='webcontent' adlcp:scormtype='sco' href='index.html'><file href='index.html'/></resource></resources></manifest>";

        /// <summary>
        /// The schemaVersion text is inserted into the schemaversion element as given. For example,
        /// "2004 4th Edition" is the text the recognition test expects to map to
        /// SCORM_2004_4TH_EDITION.
        /// </summary>
        internal static string Scorm2004(string schemaVersion)
        {
            return "<?xml version='1.0'?><manifest identifier='course2004' version='1' xmlns='http://www.imsglobal.org/xsd/imscp_v1p1' xmlns:adlcp='http://www.adlnet.org/xsd/adlcp_v1p3' xmlns:imsss='http://www.imsglobal.org/xsd/imsss'>" +
                "<metadata><schema>ADL SCORM</schema><schemaversion>" + schemaVersion + "</schemaversion></metadata>" +
                "<organizations default='o1'><organization identifier='o1'><title>Course 2004</title>" +
                "<item identifier='i1' identifierref='r1'><title>Lesson</title></item></organization></organizations>" +
                "<resources><resource identifier='r1' type='webcontent' adlcp:scormType='sco' href='index.html'><file href='index.html'/></resource></resources></manifest>";
        }

        [Fact]
        public void ScormPackagesAreRecognised()
        {
            Assert.Equal(LearningStandardValue.SCORM_12, ManifestFactory.DetermineManifestType(WritePackage(Scorm12)).Value);
            // The two 2004 asserts use identical manifests except for the schemaversion text, so
            // that text alone selects the edition.
            Assert.Equal(LearningStandardValue.SCORM_2004_3RD_EDITION, ManifestFactory.DetermineManifestType(WritePackage(Scorm2004("2004 3rd Edition"))).Value);
            Assert.Equal(LearningStandardValue.SCORM_2004_4TH_EDITION, ManifestFactory.DetermineManifestType(WritePackage(Scorm2004("2004 4th Edition"))).Value);
        }

        [Fact]
        public void RulesAfterAMisplacedRuleStayInTheirOwnList()
        {
            ExternalConfiguration config = EngineDatabase.Use();
            // The first precondition rule carries a postcondition action and is filed as one; the next is a plain precondition rule.
            string path = WritePackage(Scorm2004("2004 4th Edition").Replace("<title>Lesson</title></item>",
                "<title>Lesson</title><imsss:sequencing><imsss:sequencingRules>" +
                "<imsss:preConditionRule><imsss:ruleConditions><imsss:ruleCondition condition='satisfied'/></imsss:ruleConditions><imsss:ruleAction action='exitParent'/></imsss:preConditionRule>" +
                "<imsss:preConditionRule><imsss:ruleConditions><imsss:ruleCondition condition='attempted'/></imsss:ruleConditions><imsss:ruleAction action='skip'/></imsss:preConditionRule>" +
                "</imsss:sequencingRules></imsss:sequencing></item>"));

            // The cast holds for this 2004 manifest. Organizations[0].Children[0] is item i1, the
            // only item, which received the sequencing block through the Replace above.
            var manifest = (ScormManifest)Import.Implementation.ParseManifest(path, config);
            SequencingData sequencing = manifest.Organizations[0].Children[0].SequencingData;

            // Expected outcome: exitParent appears only in the postcondition list, and skip stays
            // the sole precondition rule. A misfiled rule must not drag the rule after it into the
            // wrong list.
            Assert.Equal(new[] { SequencingActionValue.SKIP }, sequencing.PreConditionSequencingRules.Select(r => r.Action.Value).ToArray());
            Assert.Equal(new[] { SequencingActionValue.EXIT_PARENT }, sequencing.PostConditionSequencingRules.Select(r => r.Action.Value).ToArray());
        }

        [Fact]
        public void UnrecognisedManifestIsRefused()
        {
            EngineDatabase.Use();
            // The XML is well formed but has no manifest element, so the failure comes from format
            // detection rather than from reading bad XML.
            string path = WritePackage("<?xml version='1.0'?><course><title>not a package</title></course>");

            // Here the configuration is taken from the integration rather than from the value
            // EngineDatabase.Use returns. The exact message text is asserted, so rewording it in
            // the engine fails this test.
            var error = Assert.Throws<ManifestFormatException>(() =>
                Import.Implementation.ParseManifest(path, Integration.Implementation.GetExternalConfigurationObject()));
            Assert.Equal("The manifest format could not be determined because it was missing required XML elements.", error.Message);
        }
    }
}
