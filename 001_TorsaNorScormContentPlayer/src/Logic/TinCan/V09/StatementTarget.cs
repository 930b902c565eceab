/*
 * Declares a 0.9 statement object: its type string and a conversion up to the current
 * StatementTarget.
 */
namespace TorsaNor.ScormContentPlayer.Logic.TinCan.V09
{
    public interface StatementTarget
    {

        string ObjectType { get; }

        TinCan.StatementTarget UpConvertTarget();

    }
    
}
