/*
 * Declares a read-only view of a request. It looks up parameters, headers and request variables by
 * name, and exposes the URL, method, client address, user agent and path.
 */
using System.Collections.Generic;

namespace TorsaNor.ScormContentPlayer.Logic.Logging
{
    public interface IRequestWrapper
    {

        string GetParamValue(string parameterName);

        IDictionary<string, string> GetRequestVars();

        string GetHeader(string headerName);

        System.Uri Url { get; }

        string HttpMethod { get; }

        string UserHostAddress { get; }

        string UserAgent { get; }

        string Path { get; }

    }
}
