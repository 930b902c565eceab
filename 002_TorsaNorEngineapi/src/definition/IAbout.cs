/*
 * Declares two read operations that each take an ExternalConfiguration and return an AboutSchema
 * or a UserCountSummarySchema. Parameters are in alphabetical order, so before comes ahead of the
 * configuration.
 */
using TorsaNor.Engine.api.model;
using TorsaNor.ScormContentPlayer.Logic;
using System;
using System.Diagnostics.CodeAnalysis;

namespace TorsaNor.Engine.api.definition
{
    public interface IAbout
    {
        [ExcludeFromCodeCoverage] // Totally generated interface
        AboutSchema getAbout(ExternalConfiguration configuration );


        [ExcludeFromCodeCoverage] // Totally generated interface
        UserCountSummarySchema getAboutUserCount(String before, ExternalConfiguration configuration, String since );

    }
}
