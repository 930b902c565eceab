namespace TorsaNor.Engine.api.v2.Utils
{
    /// <summary>
    /// Defines where the parameter is found in the request object.
    /// </summary>
    public enum ParameterType
    {
        /// <summary>
        /// Undefined is the default value of a new instance, so a location that was never set reads
        /// as Undefined.
        /// </summary>
        Undefined,
        Query,
        Path,
        Header,
        FormData
    }
}
