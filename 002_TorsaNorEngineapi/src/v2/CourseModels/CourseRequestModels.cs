using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using Nancy;
using Nancy.ModelBinding;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.Util.Streaming;

namespace TorsaNor.Engine.api.apiModel.v2.CourseModels
{
    // The request bodies of the v2 course routes (CourseModule): a JSON body read into Body, or a multipart
    // body whose first file and form fields are kept.

    /// <summary>The raw JSON body: an ImportRequestSchema, or an ImportFetchRequestSchema for an import job.</summary>
    public class CourseImportCourseRequest
    {
        public string Body { get; set; }
    }

    public class CourseConfigurationSettings
    {
        public SettingsPostSchema Body { get; set; }
    }

    public class CourseCourseTitleUpdateRequest
    {
        public TitleSchema Body { get; set; }
    }

    /// <summary>A multipart body: the first uploaded file, its disposition and type, and the form fields.</summary>
    public class CourseMultipartRequest
    {
        public Stream File { get; set; }

        public FormDataContentDisposition FileDetail { get; set; }

        public string FileContentType { get; set; }

        public IDictionary<string, string> Form { get; set; }

        /// <summary>The raw body when it was not multipart (a JSON asset request).</summary>
        public Stream Body { get; set; }

        public string FormValue(string name)
        {
            string value;
            return Form != null && Form.TryGetValue(name, out value) ? value : null;
        }
    }

    public class CourseImportCourseUploadRequest : CourseMultipartRequest { }

    public class CourseImportCourseMultipartRequest : CourseMultipartRequest { }

    public class CourseImportCourseRawMultipartRequest : CourseMultipartRequest { }

    public class CourseImportCourseRawWithVersionIdCourseIdMultipartRequest : CourseMultipartRequest { }

    public static class RequestBodyExtensions
    {
        /// <summary>The body as text.</summary>
        public static string AsTextRequestModel(this Stream body)
        {
            if (body.CanSeek)
            {
                body.Position = 0;
            }
            return new StreamReader(body).ReadToEnd();
        }

        /// <summary>A new T whose Body is the JSON body, read by the API's own body deserializer.</summary>
        public static T AsObjectRequestModel<T>(this Stream body) where T : new()
        {
            var model = new T();
            var property = typeof(T).GetProperty("Body");
            property.SetValue(model, property.PropertyType == typeof(string) ? body.AsTextRequestModel() : ReadJson(body, property.PropertyType), null);
            return model;
        }

        internal static object ReadJson(Stream body, Type type)
        {
            if (body.Length == 0)
            {
                return null;
            }
            try
            {
                return new OverrideBodyDeserializer().Deserialize("application/json", body, new BindingContext { DestinationType = type });
            }
            catch (Exception e)
            {
                throw new ModelBindingException(type, e);
            }
        }

        /// <summary>The multipart body of the current request (its content type comes from the ASP.NET request).</summary>
        public static T AsMultipartRequestModel<T>(this Stream body) where T : CourseMultipartRequest, new()
        {
            var contentType = HttpContext.Current == null ? null : HttpContext.Current.Request.ContentType;
            var model = new T { Body = body, Form = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) };
            if (string.IsNullOrEmpty(contentType) || !contentType.ToLowerInvariant().StartsWith("multipart/"))
            {
                return model;
            }
            if (body.CanSeek)
            {
                body.Position = 0;
            }
            var headers = new Dictionary<string, IEnumerable<string>> { { "Content-Type", new[] { contentType } } };
            var parsed = new Request("POST", new Uri("http://127.0.0.1/"), body, headers);
            foreach (var name in (DynamicDictionary)parsed.Form)
            {
                model.Form[name] = (string)parsed.Form[name];
            }
            var file = parsed.Files.FirstOrDefault();
            if (file != null)
            {
                model.File = file.Value;
                model.FileContentType = file.ContentType;
                model.FileDetail = FormDataContentDisposition.FromDerivedFileName(file.Name);
            }
            return model;
        }
    }
}
