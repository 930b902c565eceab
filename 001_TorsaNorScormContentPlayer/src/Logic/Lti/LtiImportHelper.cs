/*
 * Turns an import request for an LTI link into launch parameters. For LTI 1.1 the result is a flat
 * map of LTI parameter names to values; for LTI 1.3 it is a single entry holding a JSON-serialized
 * Lti13ResourceLinkImportInfo. Both paths copy the URL, title, description and context fields from
 * the request metadata, require at least one allowed context type, and carry custom parameters
 * along. Invalid input throws. ContextIsEmpty decides whether context fields are processed at all,
 * and the three classes at the end form the shape that the 1.3 path serializes.
 */
using System;
using System.Collections.Generic;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic.Lti
{
    public class LtiImportHelper
    {
        private const string URL = "url";
        private const string RESOURCE_LINK_TITLE = "resource_link_title";
        private const string RESOURCE_LINK_DESCRIPTION = "resource_link_description";

        private const string CONTEXT_ID = "context_id";
        private const string CONTEXT_TYPE = "context_type";
        private const string CONTEXT_TITLE = "context_title";
        private const string CONTEXT_LABEL = "context_label";

        /// <summary>
        /// Every LTI 1.1 custom parameter key ends up starting with this prefix.
        /// </summary>
        private const string CUSTOM_PARAM_PREFIX = "custom_";

        /// <summary>
        /// This is the key of the single map entry that the 1.3 path returns.
        /// </summary>
        public const string IMPORTED_PARAMS = "importedParams";

        /// <summary>
        /// The URL and title are always added, even when null. Every other entry appears only when
        /// its source is non-empty.
        /// </summary>
        public static Dictionary<string, string> GetLtiParametersFromImportSchemaForLti11(ImportLti11LinkReferenceRequestSchema ltiLinkData)
        {
            Dictionary<string, string> ltiParameters = new Dictionary<string, string>();
            ltiParameters.Add(URL, ltiLinkData.Url);
            ltiParameters.Add(RESOURCE_LINK_TITLE, ltiLinkData.Title);

            LtiLinkMetadataSchema customSessionMetadata = ltiLinkData.LtiLinkMetadata;
            if (customSessionMetadata != null)
            {
                if (!String.IsNullOrEmpty(customSessionMetadata.Description))
                {
                    ltiParameters.Add(RESOURCE_LINK_DESCRIPTION, customSessionMetadata.Description);
                }
                LtiLinkMetadataSchemaContext context = customSessionMetadata.Context;
                if (!ContextIsEmpty(context))
                {
                    if (!String.IsNullOrEmpty(context.ContextId))
                    {
                        ltiParameters.Add(CONTEXT_ID, context.ContextId);
                    }
                    if (!String.IsNullOrEmpty(context.ContextLabel))
                    {
                        ltiParameters.Add(CONTEXT_LABEL, context.ContextLabel);
                    }
                    if (!String.IsNullOrEmpty(context.ContextTitle))
                    {
                        ltiParameters.Add(CONTEXT_TITLE, context.ContextTitle);
                    }
                    // Values are compared to both the URN and short forms, ignoring case. If any
                    // value is valid, all given values are kept, deduplicated ignoring case and
                    // joined with commas, so Group, group and Team yield one Group entry and one
                    // Team entry.
                    if (context.ContextType != null && context.ContextType.Count > 0)
                    {
                        string[] validContextTypes = new String[]{
                                "urn:lti:context-type:ims/lis/CourseOffering", "CourseOffering",
                                "urn:lti:context-type:ims/lis/CourseSection", "CourseSection",
                                "urn:lti:context-type:ims/lis/CourseTemplate", "CourseTemplate",
                                "urn:lti:context-type:ims/lis/Group", "Group"
                            };
                        ICollection<string> setOfValidValues = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                        foreach (string validValue in validContextTypes)
                        {
                            setOfValidValues.Add(validValue);
                        }
                        ICollection<string> setOfGivenValues = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                        bool foundValidType = false;
                        foreach (string item in context.ContextType)
                        {
                            setOfGivenValues.Add(item);
                            if (setOfValidValues.Contains(item))
                            {
                                foundValidType = true;
                            }
                        }
                        if (foundValidType)
                        {
                            ltiParameters.Add(CONTEXT_TYPE, String.Join(",", new List<string>(setOfGivenValues)));
                        }
                        else
                        {
                            // If no value is valid, the whole import fails with ArgumentException.
                            throw new ArgumentException("At least one context type value must be one of the following: " + String.Join(", ", validContextTypes));
                        }
                    }
                }
                // Each key is trimmed, every character outside ASCII letters and digits becomes _,
                // and the result is lowercased and prefixed, so "Due Date" becomes custom_due_date
                // while Custom_X stays custom_x. Because every key starts with custom_, none can
                // replace the url, title or context entries. A later duplicate overwrites an
                // earlier one.
                if (customSessionMetadata.CustomParameters != null && customSessionMetadata.CustomParameters.Count > 0)
                {
                    foreach (ItemValuePairSchema item in customSessionMetadata.CustomParameters)
                    {
                        string itemKey = item.Item ?? "";
                        string itemValue = item.Value ?? "";
                        // trim
                        itemKey = itemKey.Trim();
                        // convert all invalid characters to underscore
                        itemKey = System.Text.RegularExpressions.Regex.Replace(itemKey, "[^0-9a-zA-Z]", "_").ToLowerInvariant();
                        // added required custom_ prefix
                        if (!itemKey.StartsWith(CUSTOM_PARAM_PREFIX))
                        {
                            itemKey = CUSTOM_PARAM_PREFIX + itemKey;
                        }
                        ltiParameters[itemKey] = itemValue;
                    }
                }
            }

            return ltiParameters;
        }

        /// <summary>
        /// Reads the same import schema but builds claim-shaped objects instead of flat parameters.
        /// It is also stricter: once any context field is present, ContextId is required and
        /// limited to 255 characters, and a breach throws ValidationException.
        /// </summary>
        public static Dictionary<string, string> GetLtiParametersFromImportSchemaForLti13(ImportLti11LinkReferenceRequestSchema ltiLinkData)
        {
            Dictionary<string, string> ltiParameters = new Dictionary<string, string>();

            Lti13ResourceLinkImportInfo lti13LaunchInfo = new Lti13ResourceLinkImportInfo();
            lti13LaunchInfo.url = ltiLinkData.Url;
            lti13LaunchInfo.resourceLinkClaim = new ResourceLinkClaim();
            lti13LaunchInfo.resourceLinkClaim.title = ltiLinkData.Title;

            LtiLinkMetadataSchema customSessionMetadata = ltiLinkData.LtiLinkMetadata;
            if (customSessionMetadata != null)
            {
                if (!String.IsNullOrEmpty(customSessionMetadata.Description))
                {
                    lti13LaunchInfo.resourceLinkClaim.description = customSessionMetadata.Description;
                }
                LtiLinkMetadataSchemaContext context = customSessionMetadata.Context;
                if (!ContextIsEmpty(context))
                {
                    lti13LaunchInfo.contextClaim = new ContextClaim();
                    if (!String.IsNullOrEmpty(context.ContextId))
                    {
                        if (context.ContextId.Length > 255)
                        {
                            throw new ValidationException("ContextId must not exceed 255 characters for LTI 1.3");
                        }
                        lti13LaunchInfo.contextClaim.id = context.ContextId;
                    }
                    else
                    {
                        throw new ValidationException("ContextId is required for LTI 1.3 if specifying other context parameters");
                    }
                    if (!String.IsNullOrEmpty(context.ContextLabel))
                    {
                        lti13LaunchInfo.contextClaim.label = context.ContextLabel;
                    }
                    if (!String.IsNullOrEmpty(context.ContextTitle))
                    {
                        lti13LaunchInfo.contextClaim.title = context.ContextTitle;
                    }
                    if (context.ContextType != null && context.ContextType.Count > 0)
                    {
                        // Only these four course vocabulary URIs count as valid here, so short
                        // names such as Group do not. Invalid values are still kept in the list
                        // when another value is valid.
                        string[] validContextTypes = new String[]{
                                "http://purl.imsglobal.org/vocab/lis/v2/course#CourseOffering",
                                "http://purl.imsglobal.org/vocab/lis/v2/course#CourseSection",
                                "http://purl.imsglobal.org/vocab/lis/v2/course#CourseTemplate",
                                "http://purl.imsglobal.org/vocab/lis/v2/course#Group"
                            };
                        ICollection<string> setOfValidValues = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                        foreach (string validValue in validContextTypes)
                        {
                            setOfValidValues.Add(validValue);
                        }
                        ICollection<string> setOfGivenValues = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                        bool foundValidType = false;
                        foreach (string item in context.ContextType)
                        {
                            setOfGivenValues.Add(item);
                            if (setOfValidValues.Contains(item))
                            {
                                foundValidType = true;
                            }
                        }
                        if (foundValidType)
                        {
                            lti13LaunchInfo.contextClaim.type = new List<string>(setOfGivenValues);
                        }
                        else
                        {
                            throw new ArgumentException("At least one context type value must be one of the following: " + String.Join(", ", validContextTypes));
                        }
                    }
                }
                if (customSessionMetadata.CustomParameters != null && customSessionMetadata.CustomParameters.Count > 0)
                {
                    // Keys and values pass through unchanged except that null becomes empty.
                    // Unlike the 1.1 path, there is no prefixing or renaming, and duplicates are
                    // kept.
                    lti13LaunchInfo.customParameters = new List<ItemValuePairSchema>();
                    foreach (ItemValuePairSchema item in customSessionMetadata.CustomParameters)
                    {
                        ItemValuePairSchema itemWithDefault = new ItemValuePairSchema();
                        itemWithDefault.Item = item.Item ?? "";
                        itemWithDefault.Value = item.Value ?? "";
                        lti13LaunchInfo.customParameters.Add(itemWithDefault);
                    }
                }
            }

            // The returned map holds only this one entry.
            ltiParameters.Add(IMPORTED_PARAMS, JsonConverterHelper.DefaultInstance.SerializeToJSON(lti13LaunchInfo));

            return ltiParameters;
        }

        /// <summary>
        /// Returns true for null, or when no context field has content. An empty ContextType list
        /// counts as absent.
        /// </summary>
        public static bool ContextIsEmpty(LtiLinkMetadataSchemaContext context)
        {
            return context == null || ((context.ContextType == null || context.ContextType.Count == 0)
                 && String.IsNullOrEmpty(context.ContextTitle)
                 && String.IsNullOrEmpty(context.ContextLabel)
                 && String.IsNullOrEmpty(context.ContextId)
                );
        }
    }

    /// <summary>
    /// Filled only by GetLtiParametersFromImportSchemaForLti13 and then serialized under
    /// importedParams. contextClaim stays null when no context is given, and customParameters stays
    /// null when there are none.
    /// </summary>
    public class Lti13ResourceLinkImportInfo
    {
        public string url;
        public ResourceLinkClaim resourceLinkClaim;
        public ContextClaim contextClaim;
        public List<ItemValuePairSchema> customParameters;
    }

    public class ContextClaim
    {
        public string id;
        public List<string> type;
        public string label;
        public string title;
    }

    public class ResourceLinkClaim
    {
        /// <summary>
        /// The import code never sets id; only title and description are filled.
        /// </summary>
        public string id;
        public string description;
        public string title;
    }

}
