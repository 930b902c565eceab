using System;
using System.Collections.Generic;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.Engine.api.model;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.Plugins;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using System.Collections.Concurrent;
using TorsaNor.Engine.api.util;

using CourseActivitySchema = TorsaNor.Engine.api.v2.Models.CourseActivitySchema;
namespace TorsaNor.Engine.api.implementation
{
    /// <summary>
    /// Builds API course descriptions (v2 CourseSchema and v1 CourseSummarySchema) from database
    /// rows, stored packages or manifests. Title and activity id always come from the first
    /// learning object, so packages are expected to have at least one.
    /// </summary>
    public class CourseSchemaFactory
    {
        /// <summary>
        /// Shared by all static helpers here; failures in connector name and metadata lookups are
        /// only logged, never rethrown.
        /// </summary>
        private static ILogger logger = LoggingFacade.GetLogger(typeof(CourseSchemaFactory));

        /// <summary>
        /// Convert a single row of courseData that contains the columns: package_id, service_id, version_id, 
        ///      update_dt, count into a CourseSchema object
        /// </summary>
        /// <param name="row">The DataRow to convert.</param>
        /// <param name="extCfg">The external configuration that defines the database to use.</param>
        /// <param name="includeRegCount">True if the RegistrationCount value should be included, false otherwise.</param>
        /// <param name="includeMetadata">True if the Metadata value should be included, false otherwise.</param>
        /// <param name="includeDetail">True if the configured definition of content should be included, false otherwise.</param>
        /// <returns>The CourseSchema object that corresponds to the provided DataRow.</returns>
        /// <exception cref="System.FormatException">If any of the values in the data row cannot be converted to the correct 
        /// type (e.g. int, date, etc...)</exception>
        /// <exception cref="ScormContentPlayerApplicationException">If the learning standard of the package is not recognized</exception>
        public CourseSchema GenerateCourseSchemaFromDbRow(DbRow row, ExternalConfiguration extCfg, bool includeRegCount, bool includeMetadata, bool includeDetail)
        {
            CourseSchema summary = new CourseSchema();

            IDictionary<string, Object> columnDictionary = row.ToIDictionary();

            ExternalPackageId packageId = Integration.Implementation.GetExternalPackageIdObject();
            // The version from the row is set on the id before ParseFromDictionary, so the package
            // looked up is the version this row describes.
            ExternalIdHelper.SetVersion(packageId, extCfg, row.GetInt("version_id"));
            packageId.ParseFromDictionary(columnDictionary, true);

            Package pkg = ScormEngineManager.Implementation.GetPackage(packageId, extCfg);

            summary.Id = IdFromExternalPackageId(packageId);
            summary.Title = pkg.LearningObjects[0].Title;
            summary.Launchable = LaunchHelper.IsPackageLaunchable(pkg, packageId, extCfg);
            summary.ActivityId = pkg.LearningObjects[0].ExternalIdentifier;
            summary.Version = row.GetInt("version_id");
            summary.WebPath = pkg.WebPath;
            summary.Updated = SwaggerDateHelper.GetApiDateTimeFromLocal(row.GetDateTime("update_dt"));

            string learningStandard = pkg.LearningStandard.ToStringForApi();
            EnumUtilities.SetEnum(summary, "CourseLearningStandard", convertStandardToV2(learningStandard));

            // "count" is read only when asked for, so rows without that column still convert.
            if (includeRegCount)
            {
                summary.RegistrationCount = row.GetInt("count");
            }

            if (includeMetadata)
            {
                summary.Metadata = BuildMetadata(pkg.MetaData);
            }

            if (includeDetail)
            {
                summary.XapiActivityId = ScormEngineManager.Implementation.GetTinCanActivityIdFromExternalPackageId(packageId, extCfg);
                summary.RootActivity = MapLearningObjectToCourseActivitySchema(pkg.LearningObjects[0], pkg.LearningStandard);
            }
            
            // Runs after Metadata is set, since plugin metadata is merged only into existing
            // metadata.
            AddConnectorInfo(summary, pkg, extCfg);

            return summary;
        }

        /// <summary>
        /// Method to convert a LearningObject and its children to the API representation of a CourseActivitySchema
        /// </summary>
        /// <param name="learningObject">LearningObject to convert to CourseActivitySchema</param>
        /// <param name="learningStandard">LearningStandard of the Package object this LearningObject is from. This is 
        /// needed for properly converting NormalizedScore values. </param>
        public static CourseActivitySchema MapLearningObjectToCourseActivitySchema(LearningObject learningObject, LearningStandard learningStandard)
        {
            CourseActivitySchema returnVal = new CourseActivitySchema();
            returnVal.Children = new List<CourseActivitySchema>();
            returnVal.ExternalIdentifier = learningObject.ExternalIdentifier;
            returnVal.Title = learningObject.Title;
            returnVal.Href = learningObject.Href;
            returnVal.ItemIdentifier = learningObject.ItemIdentifier;
            returnVal.ResourceIdentifier = learningObject.ResourceIdentifier;
            EnumUtilities.SetEnum(returnVal, "ActivityType", learningObject.Type.Value);
            // GetNormalizedScore returns Double.MinValue when there is no passing score; that
            // becomes null rather than a number string.
            double scaledPassingScore = learningObject.GetNormalizedScore(learningStandard);
            returnVal.ScaledPassingScore = 
                scaledPassingScore == Double.MinValue ? null : scaledPassingScore.ToString();
            
            // Recurses over the whole activity tree, passing the package's learning standard down
            // so every level normalizes its score the same way.
            foreach (LearningObject childLearningObject in learningObject.Children)
            {
                returnVal.Children.Add(MapLearningObjectToCourseActivitySchema(childLearningObject, learningStandard));
            }

            return returnVal;
        }

        /// <summary>
        /// Converts a ExternalPackageId, ExternalConfguration and Updated Date to a CourseSchema
        /// 
        /// Fetches the course title, activity ID and xAPI activity ID from the ScormEngineManager.
        /// </summary>
        /// <param name="externalPkg">The external package ID to use to populate the CourseSchema object.</param>
        /// <param name="externalConfig">The external configuration object to use to find the course title.</param>
        /// <param name="updated">The DateTime that this course was last updated.</param>
        /// <returns>A CourseSchema object with the values populated from the provided objects.</returns>
        public static CourseSchema GetCourseSchemaImportResult(ExternalPackageId externalPkg, ExternalConfiguration externalConfig, DateTime updated)
        {
            CourseSchema summary = new CourseSchema();

            Package package = ScormEngineManager.Implementation.GetPackage(externalPkg, externalConfig);
            summary.Id = IdFromExternalPackageId(externalPkg);
            summary.Title = package.LearningObjects[0].Title;
            summary.ActivityId = package.LearningObjects[0].ExternalIdentifier;
            summary.Version = externalPkg.VersionId;

            summary.XapiActivityId = ScormEngineManager.Implementation.GetTinCanActivityIdFromExternalPackageId(externalPkg, externalConfig);

            string learningStandard = package.LearningStandard.ToStringForApi();
            EnumUtilities.SetEnum(summary, "CourseLearningStandard", convertStandardToV2(learningStandard));

            // NullConstants.NullDateTime marks an unknown date; in that case Updated stays unset
            // instead of showing the sentinel value.
            if (updated != NullConstants.NullDateTime)
            {
                summary.Updated = SwaggerDateHelper.GetApiDateTimeFromLocal(updated);
            }

            summary.Metadata = BuildMetadata(package.MetaData);
            AddConnectorInfo(summary, package, externalConfig);
            return summary;
        }

        /// <summary>
        /// Adds connector details only when the package came from a content connector. An empty or
        /// null ConnectorId leaves Connector null.
        /// </summary>
        private static void AddConnectorInfo(CourseSchema course, Package package, ExternalConfiguration externalConfig)
        {
            if (String.IsNullOrEmpty(package.ConnectorId))
            {
                return;
            }

            course.Connector = new CourseConnectorSchema();
            course.Connector.ConnectorId = package.ConnectorId;
            course.Connector.ConnectorIdForContent = package.ConnectorContentId; 
            
            PluginConfigurationRepository repos = new PluginConfigurationRepository(externalConfig);
            // A failure to resolve the plugin only costs the ConnectorName. The rest of the
            // connector block is still filled and the course is still returned.
            try
            {
                PluginInstanceContainer container =
                    EnginePluginManager.GetPluginInstanceContainer<IContentConnector>(typeof(IContentConnector), repos, package.ConnectorId, externalConfig);
                course.Connector.ConnectorName = container.Plugin.GetPluginName();
            }
            catch (Exception e)
            {
                logger.Debug("Failed to get name of connector for: " + course.Id, e);
            }
            
            // Retrieve and add plugin specific metadata if the course has metadata
            if (course.Metadata != null)
            {
                MetadataSchema contentMetadata = GetContentMetadata(externalConfig, package.ConnectorId, package.ConnectorContentId);

                // Add plugin specific metadata to the base metadata
                if (contentMetadata != null)
                {
                    course.Metadata.PluginSpecificMetadata = contentMetadata.PluginSpecificMetadata;
                }
            }
        }

        // attempts to retrieve metadata from the db, if not present it retries without an external configuration
        private static MetadataSchema GetContentMetadata(ExternalConfiguration externalConfig, string connectorId, string connectorContentId)
        {
            ConnectorContentRepository repo = new ConnectorContentRepository(externalConfig);
            try
            {
                MetadataSchema metadataFromDb = repo.GetContentMetadata(connectorId, connectorContentId);
                if (metadataFromDb != null)
                {
                    return metadataFromDb;
                }

                if (externalConfig != null)
                {
                    return GetContentMetadata(null, connectorId, connectorContentId);
                }
            }
            catch (Exception e)
            {
                logger.Info($"Exception loading metadata for content {connectorContentId} of connector {connectorId}", e);
            }

            return null;
        }
        /// <summary>
        /// Converts a ExternalPackageId, Manifest and Updated Date to a CourseSchema
        /// 
        /// Takes the course title and activity ID from the manifest's default organization.
        /// </summary>
        /// <param name="externalPkg">The external package ID to use to populate the CourseSchema object.</param>
        /// <param name="manifest">The manifest object to use to populate the CourseSchema object.</param>
        /// <param name="updated">The DateTime that this course was last updated.</param>
        /// <returns>A CourseSchema object with the values populated from the provided objects.</returns> 
        public static CourseSchema GetCourseSchemaManifestImportResult(ExternalPackageId externalPkg, Manifest manifest, DateTime updated)
        {
            CourseSchema summary = new CourseSchema();

            summary.Id = IdFromExternalPackageId(externalPkg);
            summary.Title = manifest.DefaultOrganization.Title;
            summary.ActivityId = manifest.DefaultOrganization.ExternalIdentifier;
            summary.Version = externalPkg.VersionId;

            string learningStandard = manifest.LearningStandard.ToStringForApi();
            EnumUtilities.SetEnum(summary, "CourseLearningStandard", convertStandardToV2(learningStandard));

            // Same NullDateTime sentinel rule as the package-based import result.
            if (updated != NullConstants.NullDateTime)
            {
                summary.Updated = SwaggerDateHelper.GetApiDateTimeFromLocal(updated);
            }
            summary.Metadata = BuildMetadata(manifest.MetaData);
            return summary;
        }

        public static CourseSummarySchema GetCourseSummarySchemaV1(ExternalPackageId externalPkg, ExternalConfiguration externalConfig,
            string updated, int registrationCount)
        {
            CourseSummarySchema sum = new CourseSummarySchema();

            // A null id yields an empty summary rather than an exception.
            if (externalPkg == null)
            {
                return sum;
            }
            
            sum.Id = IdFromExternalPackageId(externalPkg);
            sum.RegistrationCount = registrationCount;
            
            Package pkg = ScormEngineManager.Implementation.GetPackage(externalPkg, externalConfig);
            sum.Title = pkg.LearningObjects[0].Title;
            sum.Version = externalPkg.VersionId;
            
            if (!string.IsNullOrEmpty(updated))
            {
                sum.Updated = updated;
            }

            // The v1 API takes the raw enum name, with TINCAN renamed to XAPI. It does not use
            // convertStandardToV2, so unknown standards are not rejected here.
            string learningStandard = pkg.LearningStandard.Value.ToString();
            if (learningStandard == "TINCAN")
            {
                learningStandard = "XAPI";
            }

            EnumUtilities.SetEnum(sum, "CourseLearningStandard", learningStandard);
            sum.Metadata = BuildV1Metadata(pkg.MetaData);

            return sum;
        }

        public static CourseReferenceSchema GetCourseReferenceSchema(ExternalPackageId externalPkg, Package package)
        {
            return new CourseReferenceSchema
            {
                Id = IdFromExternalPackageId(externalPkg),
                Title = package.LearningObjects[0].Title,
                Version = externalPkg.VersionId
            };
        }

        public static MetadataSchema BuildMetadata(MetaData src)
        {
            if (src == null)
            {
                return null;
            }

            MetadataSchema dest = new MetadataSchema();

            if (!src.Title.IsNull)
            {
                dest.Title = src.Title.Text;
                dest.TitleLanguage = src.Title.Language;
            }

            if (!src.Description.IsNull)
            {
                dest.Description = src.Description.Text;
                dest.DescriptionLanguage = src.Description.Language;
            }

            // Int64.MinValue in Duration or TypicalLearningTime means the value is unset and it is
            // skipped.
            if (src.Duration != null && src.Duration.Value != Int64.MinValue)
            {
                dest.Duration = src.Duration.ToIso8601String();
            }
            if (src.TypicalLearningTime != null && src.TypicalLearningTime.Value != Int64.MinValue)
            {
                dest.TypicalTime = src.TypicalLearningTime.ToIso8601String();
            }

            // Keywords stays null, not empty, when there are none, so the all-empty check below
            // still holds. Only the keyword text is kept, and the language is dropped.
            if (src.Keywords != null && src.Keywords.Length > 0)
            {
                dest.Keywords = new List<string>();
                foreach (LangString keyword in src.Keywords)
                {
                    dest.Keywords.Add(keyword.Text);
                }
            }

            // If no field was filled, the result is null instead of an empty object.
            if (dest.Description == null 
                && dest.Title == null
                && dest.Duration == null 
                && dest.TypicalTime == null
                && dest.Keywords == null)
            {
                return null;
            }

            return dest;
        }

        public static Metadata BuildV1Metadata(MetaData src)
        {
            if (src == null)
            {
                return null;
            }

            Metadata dest = new Metadata();

            if (!src.Title.IsNull)
            {
                dest.Title = src.Title.Text;
                dest.TitleLanguage = src.Title.Language;
            }

            if (!src.Description.IsNull)
            {
                dest.Description = src.Description.Text;
                dest.DescriptionLanguage = src.Description.Language;
            }

            // V1 metadata carries only title and description; if both are missing, it returns
            // null.
            if (dest.Description == null && dest.Title == null)
            {
                return null;
            }
            return dest;
        }

        /// <summary>
        /// Helper method for converting RE 9 standard to an RE 10 standard
        /// </summary>
        public static string convertStandardToV2(string src)
        {
            switch (src)
            {
                case "SCORM_11":
                    return "SCORM11";
                case "SCORM_12":
                    return "SCORM12";
                case "SCORM_2004_2ND_EDITION":
                    return "SCORM20042NDEDITION";
                case "SCORM_2004_3RD_EDITION":
                    return "SCORM20043RDEDITION";
                case "SCORM_2004_4TH_EDITION":
                    return "SCORM20044THEDITION";
                case "AICC":
                    return "AICC";
                case "TINCAN":
                case "XAPI":
                    return "XAPI";
                case "CMI5":
                    return "CMI5";
                case "LTI_11":
                    return "LTI11";
                case "LTI_13":
                    return "LTI13";
                default:
                    throw new ScormContentPlayerApplicationException(
                    Integration.Implementation.GetString("The LearningStandard value ('{0}') is not recognized.", src));
            }
        }

        /// <summary>
        /// Helper method for converting RE 10 standard to an RE 9 standard
        /// </summary>
        public static string convertStandardToV1(string src)
        {
            switch (src)
            {
                case "SCORM11":
                    return "SCORM_11";
                case "SCORM12":
                    return "SCORM_12";
                case "SCORM20042NDEDITION":
                    return "SCORM_2004_2ND_EDITION";
                case "SCORM20043RDEDITION":
                    return "SCORM_2004_3RD_EDITION";
                case "SCORM20044THEDITION":
                    return "SCORM_2004_4TH_EDITION";
                case "AICC":
                    return "AICC";
                case "TINCAN":
                case "XAPI":
                    return "XAPI";
                case "CMI5":
                    return "CMI5";
                default:
                    throw new ArgumentException(
                    Integration.Implementation.GetString("The LearningStandard value ('{0}') is not recognized.", src));
            }
        }

        /// <summary>
        /// The course Id is the package id with VersionId forced to -1, so every version of a
        /// course shares one Id and the version is reported separately. The id is cloned first so
        /// the caller's ExternalPackageId keeps its version.
        /// </summary>
        private static string IdFromExternalPackageId(ExternalPackageId externalPkg)
        {
            ExternalPackageId withoutVersion = (ExternalPackageId) externalPkg.Clone();
            withoutVersion.VersionId = -1;
            
            return withoutVersion.PersistToString(false);
        }

    }
}
