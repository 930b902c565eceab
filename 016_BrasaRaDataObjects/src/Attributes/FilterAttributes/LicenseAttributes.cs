/*
 * Web API authorization filters that gate a controller or action on a licence. The shared base
 * reads the subclass's Licensed flag on each request and, when it is false, sets a 403 response,
 * which ends the request before the action runs. Each subclass only names the licence to read and
 * the app named in the message.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using BrasaRa.DataObjects.Apps;

namespace BrasaRa.DataObjects.Attributes.FilterAttributes
{
    /// <summary>Refuses (403) every request while the installation is not licensed for the app.</summary>
    public abstract class RequireLicenseAttribute : AuthorizationFilterAttribute
    {
        protected abstract bool Licensed { get; }

        protected abstract string AppName { get; }

        public override void OnAuthorization(HttpActionContext actionContext)
        {
            // When the licence holds, Response stays unset and the request goes on to the next
            // filter and the action.
            if (!Licensed)
            {
                actionContext.Response = actionContext.Request.CreateErrorResponse(HttpStatusCode.Forbidden,
                    "VelreVio is not licensed for " + AppName + ". Please contact support@vendor.example");
            }
        }
    }

    /// <summary>
    /// One instance per class or method; on a class it covers every action of that class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false)]
    public class RequireSdkLicenseAttribute : RequireLicenseAttribute
    {
        protected override bool Licensed { get { return Licenses.Sdk; } }
        protected override string AppName { get { return "the SDK API"; } }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false)]
    public class RequireXapiLicenseAttribute : RequireLicenseAttribute
    {
        protected override bool Licensed { get { return Licenses.Xapi; } }
        protected override string AppName { get { return "xAPI"; } }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false)]
    public class RequireLinkedInLearningLicenseAttribute : RequireLicenseAttribute
    {
        protected override bool Licensed { get { return Licenses.LinkedInLearning; } }
        protected override string AppName { get { return "LinkedIn Learning"; } }
    }
}
