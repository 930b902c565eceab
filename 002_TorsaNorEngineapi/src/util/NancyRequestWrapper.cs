/*
 * Adapts a Nancy request context to IRequestWrapper, so logging code can read parameters, headers
 * and request details without depending on Nancy. Every member reads directly from the context
 * passed to the constructor, and nothing is cached.
 */
using TorsaNor.ScormContentPlayer.Logic.Logging;
using System;
using System.Collections.Generic;
using System.Web;
using System.Linq;
using Nancy;

namespace TorsaNor.Engine.api.util
{
    public class NancyRequestWrapper : IRequestWrapper
    {
        private NancyContext _ctx;

        public NancyRequestWrapper(NancyContext ctx)
        {
            this._ctx = ctx;
        }

        public string GetParamValue(string parameterName)
        {
            // The query string is checked first, so a parameter sent in both the query and the
            // form returns the query value; if it is in neither, the result is null.
            if (_ctx.Request.Query[parameterName].HasValue)
            {
                return (string)_ctx.Request.Query[parameterName];
            }
            else if (_ctx.Request.Form[parameterName].HasValue)
            {
                return (string)_ctx.Request.Form[parameterName];
            }
            return null;
        }

        public string GetHeader(string headerName)
        {
            // A repeated header yields only its first value, and a missing header yields null.
            return _ctx.Request.Headers[headerName].FirstOrDefault();
        }

        public IDictionary<string, string> GetRequestVars()
        {
            // This always returns a new empty dictionary, so callers get no request variables from
            // Nancy.
            return new Dictionary<string, string>();
        }

        public Uri Url { get { return _ctx.Request.Url; } }
        public string HttpMethod { get { return _ctx.Request.Method; } }
        public string UserHostAddress { get { return _ctx.Request.UserHostAddress; } }
        public string UserAgent { get { return _ctx.Request.Headers.UserAgent; } }
        public string Path { get { return _ctx.Request.Path; } }
    }
}
