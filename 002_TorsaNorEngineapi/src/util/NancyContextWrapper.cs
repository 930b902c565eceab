/*
 * Adapts a NancyContext to IContextWrapper, so request logging can store and read per-request
 * items in the context's Items. The request and response wrappers are created on first access and
 * then reused for the life of this wrapper.
 */
using Nancy;
using TorsaNor.Engine.api.implementation;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.Engine.api.util
{
    public class NancyContextWrapper : IContextWrapper
    {

        private NancyContext _ctx;

        private IRequestWrapper _request;

        private IResponseWrapper _response;

        public NancyContextWrapper(NancyContext ctx)
        {
            this._ctx = ctx;
        }
        public void SetProperty(string key, object value)
        {
            _ctx.Items[key] = value;
        }

        public object GetProperty(string key)
        {
            return _ctx.Items[key];
        }

        public IRequestWrapper Request
            => _request ?? (_request = new NancyRequestWrapper(_ctx));

        public IResponseWrapper Response
            => _response ?? (_response = NancyResponseWrapper.Build(_ctx));
    }
}
