using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Web.Http;
using Newtonsoft.Json;

namespace BrasaRa.DataObjects.Json
{
    public static class ApiUploadHelpers
    {
        /// <summary>
        /// Runs the save of a multipart upload and answers it as JSON ({"OK": result} or {"Error": message} with status 500);
        /// browsers that post uploads through a frame get it as text/html. The answer ends the (void) Web API action.
        /// </summary>
        public static void UploadResponseMessage<T>(Func<T> save, bool asHtml)
        {
            HttpStatusCode status = HttpStatusCode.OK;
            string json;
            try
            {
                json = JsonConvert.SerializeObject(new { OK = save() });
            }
            catch (Exception ex)
            {
                status = HttpStatusCode.InternalServerError;
                json = JsonConvert.SerializeObject(new { Error = ex.Message });
            }
            throw new HttpResponseException(new HttpResponseMessage(status) { Content = new StringContent(json, Encoding.UTF8, asHtml ? "text/html" : "application/json") });
        }
    }
}
