/*
 * Wraps a request context as a string-keyed object property store plus request and response
 * wrappers.
 */
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.Engine.api.implementation
{
    public interface IContextWrapper
    {
        void SetProperty(string key, object value);

        object GetProperty(string key);
        IRequestWrapper Request { get; }
        IResponseWrapper Response { get; }

    }
}
