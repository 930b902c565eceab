/*
 * Declares a minimal view of a response: its status code and a header setter.
 */
namespace TorsaNor.ScormContentPlayer.Logic.Logging
{
    public interface IResponseWrapper
    {

        int StatusCode { get; }

        void SetHeader(string headerName, string headerValue);
    }
}
