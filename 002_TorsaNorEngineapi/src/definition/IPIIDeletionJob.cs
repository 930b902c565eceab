/*
 * Declares two job operations. postPiiDeletionJob takes a PIIDeletionRequestSchema and returns a
 * request-result schema, while getPiiDeletionJob takes a String jobId and returns a
 * PIIDeletionResultSchema.
 */
using TorsaNor.Engine.api.model;
using TorsaNor.ScormContentPlayer.Logic;
using System;
using System.Diagnostics.CodeAnalysis;

namespace TorsaNor.Engine.api.definition
{
    public interface IPIIDeletionJob
    {
        [ExcludeFromCodeCoverage] // Totally generated interface
        PIIDeletionRequestResultSchema postPiiDeletionJob(ExternalConfiguration configuration, PIIDeletionRequestSchema entity );


        [ExcludeFromCodeCoverage] // Totally generated interface
        PIIDeletionResultSchema getPiiDeletionJob(ExternalConfiguration configuration, String jobId );

    }
}
