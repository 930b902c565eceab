/*
 * Converts single registrations between the V1 RegistrationSummarySchema and the V2
 * RegistrationSchema, plus list wrappers that convert entry by entry in order. Nested parts
 * (learner, score, activity details, shared data, objectives) are delegated to their own
 * conversion helpers. Dates go through SwaggerDateHelper, and enums go through
 * EnumUtilities.SetEnum by property name. Both directions also work out external ids through
 * ExternalIdHelper and Implementation, so the configuration passed in must suit those calls.
 */
using System;
using System.Collections.Generic;
using TorsaNor.Engine.api.util;
using TorsaNor.ScormContentPlayer.Logic;
using static TorsaNor.ScormContentPlayer.Logic.ScormEngineManager;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using V1 = TorsaNor.Engine.api.model;
using V2 = TorsaNor.Engine.api.v2.Models;

namespace TorsaNor.Engine.api.implementation.Conversion
{
    public class RegistrationSummarySchemaConversionHelper
    {
        /// <summary>
        /// The caller supplies the registration id; it is not parsed from src.
        /// </summary>
        public static V2.RegistrationSchema ToV2(ExternalConfiguration configuration, ExternalRegistrationId externalReg, V1.RegistrationSummarySchema src)
        {
            if (src == null) { return null; }
            V2.RegistrationSchema v2 = new V2.RegistrationSchema
            {
                Id = src.Id,
                Instance = src.Instance,
                TotalSecondsTracked = src.TotalSecondsTracked,
                Learner = LearnerSchemaConversionHelper.ToV2(src.Learner),
                Score = ScoreSchemaConversionHelper.ToV2(src.Score),
                ActivityDetails = ActivityResultSchemaConversionHelper.ToV2(src.ActivityDetails),
                SharedData = SharedDataConversionHelper.ToV2(src.SharedData)
            };
            // The target property names are given as strings, so they must match the V2 property
            // names exactly.
            EnumUtilities.SetEnum(v2, "RegistrationCompletion", src.RegistrationCompletion);
            EnumUtilities.SetEnum(v2, "RegistrationSuccess", src.RegistrationSuccess);
            v2.Updated = SwaggerDateHelper.GetApiDateTime(src.Updated);

            v2.FirstAccessDate = SwaggerDateHelper.GetApiDateTime(src.FirstAccessDate);
            v2.LastAccessDate = SwaggerDateHelper.GetApiDateTime(src.LastAccessDate);
            v2.CompletedDate = SwaggerDateHelper.GetApiDateTime(src.CompletedDate);
            v2.CreatedDate = SwaggerDateHelper.GetApiDateTime(src.CreatedDate);

            // XapiRegistrationId stays unset when no registration id is supplied.
            if (externalReg != null)
            {
                v2.XapiRegistrationId = Implementation.GetTinCanRegistrationIdFromExternalRegistrationId(externalReg, configuration, false);
            }

            // A course object is always created, so V2 output never has a null Course; its fields
            // stay empty when the source has no course.
            v2.Course = new V2.CourseReferenceSchema();
            if (src.Course != null)
            {
                v2.Course.Id = src.Course.Id;
                v2.Course.Title = src.Course.Title;
                v2.Course.Version = src.Course.Version;
            }

            v2.Learner = LearnerSchemaConversionHelper.ToV2(src.Learner);
            // GlobalObjectives starts as an empty list, so the V2 output never carries null here.
            // It is replaced only when the source has objectives.
            v2.GlobalObjectives = new List<V2.ObjectiveSchema>();
            if (src.GlobalObjectives != null) { v2.GlobalObjectives = ObjectiveSchemaConversionHelper.ToV2List(src.GlobalObjectives); }
            v2.DispatchId = src.DispatchId;

            return v2;
        }

        /// <summary>
        /// Unlike ToV2, this direction builds the external ids itself: the package id when none is
        /// given, and the registration id always.
        /// </summary>
        public static V1.RegistrationSummarySchema ToV1(ExternalConfiguration configuration, ExternalPackageId package, V2.RegistrationSchema src)
        {
            if (src == null) { return null; }
            V1.RegistrationSummarySchema v1 = new V1.RegistrationSummarySchema();
            
            // With no package supplied, the package id is parsed from the V2 course reference.
            if(package == null)
            {
                // -1 is passed as the version when the course or its Version is missing.
                var version = src.Course != null && src.Course.Version != null ?
                    src.Course.Version.Value : -1;
                package = ExternalIdHelper.ParseExternalPackageId(src.Course != null ? src.Course.Id : null, configuration,
                    ExternalIdHelper.Mode.Other, version);
            }

            ExternalRegistrationId externalRegistrationId = null;
            // Any exception from parsing is swallowed, so externalRegistrationId stays null and
            // XapiRegistrationId is then left unset further down.
            try
            {
                // A missing Instance is passed to the parser as -1, the same default given to
                // v1.Instance below.
                var instance = src.Instance != null ? src.Instance.Value : -1;
                externalRegistrationId = ExternalIdHelper.ParseExternalRegistrationId(src.Id, configuration,
                    ExternalIdHelper.Mode.Other, instance);
            }
            catch { };
            

            v1.Id = src.Id;
            v1.Instance = src.Instance.HasValue ? src.Instance.Value : -1;
            // Updated must be assigned before the next line, which reads v1.Updated.
            v1.Updated = SwaggerDateHelper.GetIsoDateTime(src.Updated);
            // The course summary is built from the resolved package id and the configuration, not
            // copied from src.Course.
            v1.Course = CourseSchemaFactory.GetCourseSummarySchemaV1(package, configuration, v1.Updated, 0);
            v1.Score = ScoreSchemaConversionHelper.ToV1(src.Score);
            // A missing tracked time becomes 0 seconds.
            v1.TotalSecondsTracked = src.TotalSecondsTracked.HasValue ? src.TotalSecondsTracked.Value : 0;
            v1.SharedData = SharedDataConversionHelper.ToV1(src.SharedData);
            v1.Learner = LearnerSchemaConversionHelper.ToV1(src.Learner);
            EnumUtilities.SetEnum(v1, "RegistrationCompletion", src.RegistrationCompletion);
            EnumUtilities.SetEnum(v1, "RegistrationSuccess", src.RegistrationSuccess);
            // Each missing date stays null in V1 and is not passed to GetIsoDateTime.
            v1.FirstAccessDate = src.FirstAccessDate.HasValue ? SwaggerDateHelper.GetIsoDateTime(src.FirstAccessDate) : null;
            v1.LastAccessDate = src.LastAccessDate.HasValue ? SwaggerDateHelper.GetIsoDateTime(src.LastAccessDate) : null;
            v1.CompletedDate = src.CompletedDate.HasValue ? SwaggerDateHelper.GetIsoDateTime(src.CompletedDate) : null;
            v1.CreatedDate = src.CreatedDate.HasValue ? SwaggerDateHelper.GetIsoDateTime(src.CreatedDate) : null;
            // Unlike ToV2, null source objectives leave GlobalObjectives unassigned instead of
            // setting an empty list.
            if (src.GlobalObjectives != null) { v1.GlobalObjectives = ObjectiveSchemaConversionHelper.ToV1List(src.GlobalObjectives); }
            // Activity details need the configuration and the package, which is why the package is
            // resolved first.
            if (src.ActivityDetails != null) { v1.ActivityDetails = ActivityResultSchemaConversionHelper.ToV1(configuration , package, src.ActivityDetails); }
            if (externalRegistrationId != null)
            {
                v1.XapiRegistrationId =
                    Implementation.GetTinCanRegistrationIdFromExternalRegistrationId(externalRegistrationId, configuration, false);
            }
            v1.DispatchId = src.DispatchId;
            return v1;
        }

        /// <summary>
        /// Each entry is converted with the same configuration and package, in source order; a null
        /// entry becomes a null entry.
        /// </summary>
        public static List<V1.RegistrationSummarySchema> ToV1List(ExternalConfiguration configuration, ExternalPackageId package, IList<V2.RegistrationSchema> src)
        {
            if (src == null) return null;
            
            List<V1.RegistrationSummarySchema> v1 = new List<V1.RegistrationSummarySchema>();
            
            
            foreach (V2.RegistrationSchema s in src) { v1.Add(ToV1(configuration, package, s)); }
            
            return v1;
        }

        /// <summary>
        /// A null list gives null, and an empty list gives an empty list.
        /// </summary>
        public static List<V2.RegistrationSchema> ToV2List(ExternalConfiguration configuration, ExternalRegistrationId extReg, IList<V1.RegistrationSummarySchema> src)
        {
            if (src == null) { return null; }
            else
            {
                List<V2.RegistrationSchema> v2 = new List<V2.RegistrationSchema>();
                foreach (V1.RegistrationSummarySchema s in src) { v2.Add(ToV2(configuration,extReg, s)); }
                return v2;
            }
        }
    }
}
