using System;
using System.Net.Http.Formatting;
using System.Web.Http;
using System.Web.Http.Controllers;
using Newtonsoft.Json.Serialization;

namespace BrasaRa
{
    /// <summary>
    /// Base of the learner and manager apps' API controllers: only signed-in users reach them, and User is the
    /// signed-in LMS user.
    /// </summary>
    [Authorize]
    public abstract class _ApiControllerBase : ApiController
    {
        private DataObjects.User _user;

        public new DataObjects.User User
        {
            get { return _user ?? (_user = DataObjects.User.GetCurrentUser(true)); }
        }
    }

    /// <summary>
    /// The API answers in camelCase JSON; a controller marked with this attribute keeps its members' names as written.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class CamelCasingOptOutAttribute : Attribute, IControllerConfiguration
    {
        public void Initialize(HttpControllerSettings controllerSettings, HttpControllerDescriptor controllerDescriptor)
        {
            JsonMediaTypeFormatter current = controllerSettings.Formatters.JsonFormatter;
            var formatter = new JsonMediaTypeFormatter();
            if (current != null)
            {
                formatter.SerializerSettings = current.SerializerSettings;
                controllerSettings.Formatters.Remove(current);
            }
            formatter.SerializerSettings = new Newtonsoft.Json.JsonSerializerSettings
            {
                ContractResolver = new DefaultContractResolver(),
                ReferenceLoopHandling = formatter.SerializerSettings.ReferenceLoopHandling,
                NullValueHandling = formatter.SerializerSettings.NullValueHandling,
                DateTimeZoneHandling = formatter.SerializerSettings.DateTimeZoneHandling
            };
            controllerSettings.Formatters.Insert(0, formatter);
        }
    }
}
