/*
 * Lists the version 0.9 interaction component names, the same five as the current set.
 */
namespace TorsaNor.ScormContentPlayer.Logic.TinCan.V09.Interactions.Cmi
{
    public enum InteractionComponentName
    {
        Choices,
        Scale,
        Source,
        Target,
        Steps,
    }
}
