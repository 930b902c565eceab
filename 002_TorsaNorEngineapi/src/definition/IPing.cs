/*
 * Declares a single ping operation that takes an ExternalConfiguration and returns a
 * MessageSchema.
 */
using TorsaNor.Engine.api.model;
using TorsaNor.ScormContentPlayer.Logic;
using System.Diagnostics.CodeAnalysis;

namespace TorsaNor.Engine.api.definition
{
    public interface IPing
    {
        [ExcludeFromCodeCoverage] // Totally generated interface
        MessageSchema getPing(ExternalConfiguration configuration );

    }
}
