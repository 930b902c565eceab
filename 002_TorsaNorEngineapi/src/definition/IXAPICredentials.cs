/*
 * Declares create, list, read, update and delete operations for xAPI credentials, keyed by a
 * String xapiCredentialsId. Creation returns a StringResultSchema, and listing takes more and
 * since strings.
 */
using TorsaNor.Engine.api.model;
using TorsaNor.ScormContentPlayer.Logic;
using System;
using System.Diagnostics.CodeAnalysis;

namespace TorsaNor.Engine.api.definition
{
    public interface IXAPICredentials
    {
        [ExcludeFromCodeCoverage] // Totally generated interface
        StringResultSchema postXapiCredentials(ExternalConfiguration configuration, XapiCredentialsPostSchema entity );


        [ExcludeFromCodeCoverage] // Totally generated interface
        XapiCredentialsListSchema getXapiCredentials(ExternalConfiguration configuration, String more, String since );


        /// <summary>
        /// Returns an int, whereas putConfiguration and putCourseConfiguration return void.
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        int putXapiCredentials(ExternalConfiguration configuration, XapiCredentialsSchema entity, String xapiCredentialsId );


        [ExcludeFromCodeCoverage] // Totally generated interface
        void deleteXapiCredentials(ExternalConfiguration configuration, String xapiCredentialsId );


        /// <summary>
        /// Overload by arity: getXapiCredentials(cfg, "id") binds here, while three arguments
        /// select the list form.
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        XapiCredentialsSchema getXapiCredentials(ExternalConfiguration configuration, String xapiCredentialsId );

    }
}
