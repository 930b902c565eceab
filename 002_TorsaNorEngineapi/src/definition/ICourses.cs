/*
 * Declares the course operations: listing and reading courses, titles, details and versions,
 * building preview and property links, reading and changing course configuration, and posting and
 * reading import jobs. Every method takes the ExternalConfiguration first and, where a course is
 * named, an ExternalPackageId. The remaining parameters are in alphabetical order by name, so
 * positional callers must follow that order. Versions are plain long values rather than nullable
 * ones, so each versioned call needs an explicit number.
 */
using TorsaNor.Engine.api.model;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Util.Streaming;
using System;
using System.Diagnostics.CodeAnalysis;

namespace TorsaNor.Engine.api.definition
{
    public interface ICourses
    {
        [ExcludeFromCodeCoverage] // Totally generated interface
        CourseListSchema getCourses(ExternalConfiguration configuration, String more, String since );


        [ExcludeFromCodeCoverage] // Totally generated interface
        void deleteCourse(ExternalConfiguration configuration, ExternalPackageId courseId, long version );


        /// <summary>
        /// Returns a CourseListSchema rather than a single course, and takes the same more and
        /// since strings as getCourses, scoped to one courseId.
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        CourseListSchema getCourse(ExternalConfiguration configuration, ExternalPackageId courseId, String more, String since );


        [ExcludeFromCodeCoverage] // Totally generated interface
        CourseDetailSchema getCourseDetail(ExternalConfiguration configuration, ExternalPackageId courseId, long version );


        /// <summary>
        /// Takes no version, unlike the detail and configuration calls, and returns an
        /// IntegerResultSchema rather than a bare long.
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        IntegerResultSchema getCourseLastVersion(ExternalConfiguration configuration, ExternalPackageId courseId );


        [ExcludeFromCodeCoverage] // Totally generated interface
        void putCourseTitle(ExternalConfiguration configuration, ExternalPackageId courseId, TitleSchema entity );


        [ExcludeFromCodeCoverage] // Totally generated interface
        TitleSchema getCourseTitle(ExternalConfiguration configuration, ExternalPackageId courseId );


        /// <summary>
        /// Parameters run alphabetically, so expiry and forceReview come before redirectOnExitUrl,
        /// startSco and version; for example, getCoursePreview(cfg, id, 0, false, null, null, 1)
        /// passes version 1.
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        LaunchLinkSchema getCoursePreview(ExternalConfiguration configuration, ExternalPackageId courseId, long expiry, bool forceReview, String redirectOnExitUrl, String startSco, long version );


        [ExcludeFromCodeCoverage] // Totally generated interface
        IdSchema getCourseXapiActivityId(ExternalConfiguration configuration, ExternalPackageId courseId, long version );


        [ExcludeFromCodeCoverage] // Totally generated interface
        void postCourseConfiguration(ExternalConfiguration configuration, ExternalPackageId courseId, SettingsPostSchema entity, long version );


        [ExcludeFromCodeCoverage] // Totally generated interface
        ConfigListSchema getCourseConfiguration(ExternalConfiguration configuration, ExternalPackageId courseId, long version );


        [ExcludeFromCodeCoverage] // Totally generated interface
        void putCourseConfiguration(ExternalConfiguration configuration, ExternalPackageId courseId, SettingSchema entity, String settingId, long version );


        /// <summary>
        /// Overload of getCourseConfiguration: the extra settingId returns one SettingSchema
        /// instead of the ConfigListSchema from the version-only form.
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        SettingSchema getCourseConfiguration(ExternalConfiguration configuration, ExternalPackageId courseId, String settingId, long version );


        [ExcludeFromCodeCoverage] // Totally generated interface
        void deleteCourseConfigurationAtThisLevel(ExternalConfiguration configuration, ExternalPackageId courseId, String settingId, long version );


        /// <summary>
        /// Same parameters as the settingId overload of getCourseConfiguration, so only the name
        /// separates the two lookups.
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        SettingSchema getCourseConfigurationAtThisLevel(ExternalConfiguration configuration, ExternalPackageId courseId, String settingId, long version );


        /// <summary>
        /// cssUrl defaults to null, so callers may omit it.
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        LinkSchema getCoursePackagePropertiesLink(ExternalConfiguration configuration, ExternalPackageId courseId, String cssUrl = null );


        /// <summary>
        /// Overloaded by body type: the entity is either an InputStream or an ImportRequestSchema,
        /// and in both forms mayCreateNewVersion is false when omitted.
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        ImportRequestResultSchema postCoursesImportJobs(ExternalConfiguration configuration, String contentType, ExternalPackageId course, InputStream entity, bool mayCreateNewVersion = false );


        [ExcludeFromCodeCoverage] // Totally generated interface
        ImportRequestResultSchema postCoursesImportJobs(ExternalConfiguration configuration, String contentType, ExternalPackageId course, ImportRequestSchema entity, bool mayCreateNewVersion = false );


        /// <summary>
        /// Looks a job up by its String importJobId and returns an ImportResultSchema, not the
        /// ImportRequestResultSchema that posting returns.
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        ImportResultSchema getCoursesImportJobs(ExternalConfiguration configuration, String importJobId );


        [ExcludeFromCodeCoverage] // Totally generated interface
        LinkSchema getCoursesImportLink(ExternalConfiguration configuration, ExternalPackageId course, String redirectUrl );

    }
}
