using System;
using System.Web;
using Newtonsoft.Json;

namespace BrasaRa.DataObjects.Json
{
    public static class ApiUploadHelpers
    {
        /// <summary>
        /// Runs the save of a multipart upload and writes its answer as JSON ({"OK": result} or {"Error": message});
        /// browsers that post uploads through a frame get it as text/html.
        /// </summary>
        public static void UploadResponseMessage<T>(Func<T> save, bool asHtml)
        {
            HttpResponse response = HttpContext.Current.Response;
            string json;
            try
            {
                json = JsonConvert.SerializeObject(new { OK = save() });
            }
            catch (Exception ex)
            {
                response.StatusCode = 500;
                json = JsonConvert.SerializeObject(new { Error = ex.Message });
            }
            response.ContentType = asHtml ? "text/html" : "application/json";
            response.Write(json);
        }
    }
}
