/*
 * Loads the SCORM manifest schemas, the runtime schema and the compressed-runtime stylesheet from
 * the engine assembly's resources. It uses them through XmlXsdValidator and XslCompiledTransform.
 * The checks are that a good manifest for each standard passes and that a broken one fails. It
 * also checks that a compressed runtime post expands into runtime data that the activity-data
 * schema accepts.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Xsl;
using Newtonsoft.Json.Linq;
using TorsaNor.ScormContentPlayer.Util;
using Xunit;

namespace TorsaNor.Engine.Tests.Core
{
    /// <summary>
    /// The schemas and the stylesheet the engine loads from its own assembly, under the names ScormManifest and
    /// ScormRuntimeUpdateRequest ask for, used the way they use them (XmlXsdValidator, XslCompiledTransform).
    /// </summary>
    public class EmbeddedSchemaTests
    {
        /// <summary>
        /// The name of the assembly that ResourceUtil reads the embedded resources from.
        /// </summary>
        private const string Assembly = "TorsaNor.Engine";

        private static XmlXsdValidator ManifestValidator(string learningStandard)
        {
            // Resource names are the XSD namespace plus the standard's folder. The info.json there
            // lists the schema files under two groups.
            string basePath = "TorsaNor.ScormContentPlayer.Logic.XSDs." + learningStandard;
            JObject info = JObject.Parse(ResourceUtil.GetResourceFileText(Assembly, basePath + ".info.json"));
            var schemas = new Dictionary<string, string>();
            foreach (string group in new[] { "manifestSchemaImport", "metadataSchemaImport" })
            {
                foreach (JToken file in info[group])
                {
                    // Keyed by file name. A file listed in both groups would make Dictionary.Add
                    // throw.
                    schemas.Add((string)file, ResourceUtil.GetResourceFileText(Assembly, basePath + "." + (string)file));
                }
            }
            return new XmlXsdValidator(schemas);
        }

        /// <summary>
        /// SCOTYPE is replaced by each check, so the same manifest tests both a valid and an
        /// invalid scormtype.
        /// </summary>
        private const string Scorm12Manifest =
            "<manifest identifier='m1' version='1' xmlns='http://www.imsproject.org/xsd/imscp_rootv1p1p2' xmlns:adlcp='http://www.adlnet.org/xsd/adlcp_rootv1p2'>" +
            "<metadata><schema>ADL SCORM</schema><schemaversion>1.2</schemaversion></metadata>" +
            "<organizations default='o1'><organization identifier='o1'><title>Course</title>" +
            "<item identifier='i1' identifierref='r1'><title>SCO</title><adlcp:masteryscore>80</adlcp:masteryscore></item></organization></organizations>" +
            "<resources><resource identifier='r1' type='webcontent' adlcp:scormtype='SCOTYPE' href='index.html'><file href='index.html'/></resource></resources>" +
            "</manifest>";

        [Fact]
        public void Scorm12ManifestIsValidatedAgainstTheEmbeddedSchemas()
        {
            Assert.True(ManifestValidator("SCORM_12").IsDocumentValid(Scorm12Manifest.Replace("SCOTYPE", "sco")));

            // One validator is kept here so its XmlErrors can be read after the check.
            XmlXsdValidator validator = ManifestValidator("SCORM_12");
            Assert.False(validator.IsDocumentValid(Scorm12Manifest.Replace("SCOTYPE", "lesson")));
            Assert.Contains(validator.XmlErrors.ToArray(), e => ((string)e).Contains("scormtype"));

            // The organizations element is required before resources.
            string noOrganizations = Scorm12Manifest.Substring(0, Scorm12Manifest.IndexOf("<organizations")) +
                                     Scorm12Manifest.Substring(Scorm12Manifest.IndexOf("<resources>"));
            Assert.False(ManifestValidator("SCORM_12").IsDocumentValid(noOrganizations.Replace("SCOTYPE", "sco")));
        }

        [Theory]
        [InlineData("SCORM_2004_2ND_EDITION")]
        [InlineData("SCORM_2004_3RD_EDITION")]
        [InlineData("SCORM_2004_4TH_EDITION")]
        public void Scorm2004ManifestIsValidatedForEachEdition(string edition)
        {
            // A 2004 manifest with imsss sequencing and the adlcp scormType attribute, checked the
            // same way for each edition.
            string manifest =
                "<manifest identifier='m1' xmlns='http://www.imsglobal.org/xsd/imscp_v1p1' xmlns:adlcp='http://www.adlnet.org/xsd/adlcp_v1p3' xmlns:imsss='http://www.imsglobal.org/xsd/imsss'>" +
                "<organizations default='o1'><organization identifier='o1'><title>Course</title>" +
                "<item identifier='i1' identifierref='r1'><title>SCO</title><imsss:sequencing><imsss:controlMode choice='true'/></imsss:sequencing></item></organization></organizations>" +
                "<resources><resource identifier='r1' type='webcontent' adlcp:scormType='sco' href='index.html'><file href='index.html'/></resource></resources>" +
                "</manifest>";
            Assert.True(ManifestValidator(edition).IsDocumentValid(manifest));

            // A resource without its required type is refused.
            Assert.False(ManifestValidator(edition).IsDocumentValid(manifest.Replace(" type='webcontent'", "")));
        }

        [Fact]
        public void CompressedRuntimePostExpandsToValidRuntimeData()
        {
            var transform = new XslCompiledTransform();
            // The stylesheet is parsed through XmlSafety before it is loaded, with no settings and
            // no resolver given.
            transform.Load(XmlSafety.ParseUntrustedXmlFromString(ResourceUtil.GetResourceFileText(Assembly,
                "TorsaNor.ScormContentPlayer.Logic.RunTime.xslts.scp-runtime-compressed_1_0.xsl")), null, null);
            var expanded = new StringWriter();
            // The compressed RTD element and its Activity child are the input. The attributes are
            // expected to carry over into the expanded RunTimeData.
            transform.Transform(XmlSafety.LoadUntrustedXmlFromString("<RTD RegistrationId='42' LaunchHistoryId='l1'><Activity ItemIdentifier='i1'/></RTD>"), null, expanded);

            XmlDocument doc = XmlSafety.LoadUntrustedXmlFromString(expanded.ToString());
            Assert.Equal("RunTimeData", doc.DocumentElement.Name);
            Assert.Equal("42", doc.DocumentElement.GetAttribute("RegistrationId"));
            Assert.Equal("i1", ((XmlElement)doc.DocumentElement.FirstChild).GetAttribute("ItemIdentifier"));

            var schemas = new Dictionary<string, string>
            {
                { "scp-activity-data_1_0.xsd", ResourceUtil.GetResourceFileText(Assembly, "TorsaNor.ScormContentPlayer.Logic.RunTime.xsds.scp-activity-data_1_0.xsd") }
            };
            // The expanded output passes the activity-data schema. A bare RunTimeData with an
            // Activity that has no attributes does not.
            Assert.True(new XmlXsdValidator(schemas).IsDocumentValid(doc.OuterXml));
            Assert.False(new XmlXsdValidator(schemas).IsDocumentValid("<RunTimeData><Activity/></RunTimeData>"));
        }
    }
}
