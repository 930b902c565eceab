/*
 * Lists five interaction component names: Choices, Scale, Source, Target and Steps.
 */
using TorsaNor.ScormContentPlayer.Logic.Json;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.Interactions.Cmi
{
    public enum InteractionComponentName
    {
        Choices, // For Multiple Choice, Matching, Sequencing
        Scale,
        Source,
        Target,
        Steps,
    }
}
