/*
 * Two labels, HasDefault and IsRequired, naming why a value is non-null.
 */
namespace TorsaNor.Engine.api
{
    public enum NonNullReason
    {
        HasDefault,
        IsRequired
    }

}
