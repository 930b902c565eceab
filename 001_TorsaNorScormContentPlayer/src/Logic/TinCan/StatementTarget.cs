/*
 * Declares what a statement's object exposes: a string naming its object type.
 */
namespace TorsaNor.ScormContentPlayer.Logic.TinCan
{
    public interface StatementTarget
    {

        string ObjectType { get; }

    }

}
