/*
 * Declares create, list, read, update and delete operations for xAPI pipes, keyed by a String
 * xapiPipeId and shaped like the credentials interface.
 */
using TorsaNor.Engine.api.model;
using TorsaNor.ScormContentPlayer.Logic;
using System;
using System.Diagnostics.CodeAnalysis;

namespace TorsaNor.Engine.api.definition
{
    public interface IXapiPipes
    {
        [ExcludeFromCodeCoverage] // Totally generated interface
        StringResultSchema postXapiPipes(ExternalConfiguration configuration, XapiPipePostSchema entity );


        /// <summary>
        /// Takes no more or since strings, unlike getXapiCredentials, so callers cannot page or
        /// filter here.
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        XapiPipeListSchema getXapiPipes(ExternalConfiguration configuration );


        /// <summary>
        /// Returns an int, as putXapiCredentials does.
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        int putXapiPipe(ExternalConfiguration configuration, XapiPipeSchema entity, String xapiPipeId );


        [ExcludeFromCodeCoverage] // Totally generated interface
        void deleteXapiPipe(ExternalConfiguration configuration, String xapiPipeId );


        [ExcludeFromCodeCoverage] // Totally generated interface
        XapiPipeSchema getXapiPipe(ExternalConfiguration configuration, String xapiPipeId );

    }
}
