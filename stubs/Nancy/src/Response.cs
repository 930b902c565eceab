// Stand-in for the package Nancy (1.x): responses, the response formatter and JSON serializers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web.Script.Serialization;
using Nancy.Responses;

namespace Nancy
{
    public class Response
    {
        public Response()
        {
            StatusCode = HttpStatusCode.OK;
            ContentType = "text/html";
            Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            Contents = stream => { };
        }

        public HttpStatusCode StatusCode { get; set; }

        public string ContentType { get; set; }

        public IDictionary<string, string> Headers { get; set; }

        public string ReasonPhrase { get; set; }

        /// <summary>Writes the body into the output stream.</summary>
        public Action<Stream> Contents { get; set; }

        public Response WithStatusCode(HttpStatusCode statusCode)
        {
            StatusCode = statusCode;
            return this;
        }

        public Response WithStatusCode(int statusCode)
        {
            StatusCode = (HttpStatusCode)statusCode;
            return this;
        }

        public Response WithHeader(string header, string value)
        {
            Headers[header] = value;
            return this;
        }

        public Response WithContentType(string contentType)
        {
            ContentType = contentType;
            return this;
        }

        /// <summary>Marks the body as a download saved under <paramref name="fileName"/>.</summary>
        public Response AsAttachment(string fileName = null, string contentType = null)
        {
            Headers["Content-Disposition"] = "attachment; filename=\"" + (fileName ?? "download") + "\"";
            if (contentType != null)
            {
                ContentType = contentType;
            }
            return this;
        }

        public static implicit operator Response(HttpStatusCode statusCode)
        {
            return new Response { StatusCode = statusCode };
        }

        public static implicit operator Response(int statusCode)
        {
            return new Response { StatusCode = (HttpStatusCode)statusCode };
        }

        public static implicit operator Response(string contents)
        {
            return new TextResponse(contents, "text/html");
        }
    }

    public class TextResponse : Response
    {
        public TextResponse(string contents, string contentType = "text/plain")
        {
            ContentType = contentType + "; charset=utf-8";
            var bytes = Encoding.UTF8.GetBytes(contents ?? "");
            Contents = stream => stream.Write(bytes, 0, bytes.Length);
        }
    }

    /// <summary>Writes a model in a body format.</summary>
    public interface ISerializer
    {
        bool CanSerialize(string contentType);

        IEnumerable<string> Extensions { get; }

        void Serialize<TModel>(string contentType, TModel model, Stream outputStream);
    }

    /// <summary>What a module's <c>Response</c> property offers.</summary>
    public interface IResponseFormatter
    {
        NancyContext Context { get; }

        IEnumerable<ISerializer> Serializers { get; }

        /// <summary>
        /// An instance method (the real package has an extension method) so that calls with a dynamic
        /// model are bound at run time.
        /// </summary>
        Response AsJson<TModel>(TModel model, HttpStatusCode statusCode = HttpStatusCode.OK);

        Response AsText(string contents, string contentType = "text/plain");

        Response AsRedirect(string location);
    }

    public class DefaultResponseFormatter : IResponseFormatter
    {
        private readonly IEnumerable<ISerializer> serializers;

        public DefaultResponseFormatter(IEnumerable<ISerializer> serializers, NancyContext context)
        {
            this.serializers = serializers ?? new ISerializer[] { new DefaultJsonSerializer() };
            Context = context;
        }

        public NancyContext Context { get; private set; }

        public IEnumerable<ISerializer> Serializers { get { return serializers; } }

        public Response AsJson<TModel>(TModel model, HttpStatusCode statusCode = HttpStatusCode.OK)
        {
            var serializer = serializers.FirstOrDefault(s => s.CanSerialize("application/json")) ?? new DefaultJsonSerializer();
            return new JsonResponse<TModel>(model, serializer) { StatusCode = statusCode };
        }

        public Response AsText(string contents, string contentType = "text/plain")
        {
            return new TextResponse(contents, contentType);
        }

        /// <summary>
        /// The location goes into the header unchanged with status 303. Nancy's AsRedirect also
        /// expands a leading ~ against the base path and lets the caller choose the redirect type.
        /// </summary>
        public Response AsRedirect(string location)
        {
            var response = new Response { StatusCode = HttpStatusCode.SeeOther };
            response.Headers["Location"] = location;
            return response;
        }
    }

    public static class FormatterExtensions
    {
        public static Response AsJson<TModel>(this IResponseFormatter formatter, TModel model, HttpStatusCode statusCode = HttpStatusCode.OK)
        {
            return formatter.AsJson(model, statusCode);
        }
    }
}

namespace Nancy.Responses
{
    public class JsonResponse : Response
    {
        public JsonResponse(object model, ISerializer serializer)
        {
            if (serializer == null)
            {
                throw new InvalidOperationException("JSON serializer not set");
            }
            ContentType = "application/json; charset=utf-8";
            Contents = stream =>
            {
                if (model != null)
                {
                    serializer.Serialize("application/json", model, stream);
                }
            };
        }
    }

    public class JsonResponse<TModel> : JsonResponse
    {
        public JsonResponse(TModel model, ISerializer serializer) : base(model, serializer)
        {
        }
    }

    public class StreamResponse : Response
    {
        /// <param name="source">Gives the stream when the body is written.</param>
        public StreamResponse(Func<Stream> source, string contentType)
        {
            ContentType = contentType;
            Contents = output =>
            {
                using (var stream = source())
                {
                    if (stream != null)
                    {
                        stream.CopyTo(output);
                    }
                }
            };
        }
    }

    /// <summary>
    /// Writes JSON with camel-cased property names (public properties and fields), enums as numbers, dates in ISO form.
    /// </summary>
    public class DefaultJsonSerializer : ISerializer
    {
        public bool CanSerialize(string contentType)
        {
            if (string.IsNullOrEmpty(contentType))
            {
                return false;
            }
            var mediaType = contentType.Split(';')[0].Trim().ToLowerInvariant();
            return mediaType == "application/json" || mediaType == "text/json" || mediaType.EndsWith("+json");
        }

        public IEnumerable<string> Extensions
        {
            get { yield return "json"; }
        }

        public void Serialize<TModel>(string contentType, TModel model, Stream outputStream)
        {
            // Output length is not limited here, whereas Nancy's JSON serializer is bounded by
            // JsonSettings.MaxJsonLength and throws on larger output.
            var serializer = new JavaScriptSerializer { MaxJsonLength = int.MaxValue, RecursionLimit = 100 };
            var text = serializer.Serialize(ToPlain(model, 0));
            var writer = new StreamWriter(new IO.UnclosableStreamWrapper(outputStream), new UTF8Encoding(false));
            writer.Write(text);
            writer.Flush();
        }

        /// <summary>Turns an object into dictionaries and lists with camel-cased names.</summary>
        internal static object ToPlain(object value, int depth)
        {
            if (value == null || depth > 64)
            {
                return null;
            }
            var type = value.GetType();
            if (type.IsPrimitive || value is string || value is decimal || value is Guid)
            {
                return value;
            }
            if (type.IsEnum)
            {
                return Convert.ToInt64(value);
            }
            if (value is DateTime)
            {
                return ((DateTime)value).ToString("o");
            }
            if (value is DateTimeOffset)
            {
                return ((DateTimeOffset)value).ToString("o");
            }
            var dictionary = value as IDictionary;
            if (dictionary != null)
            {
                var copy = new Dictionary<string, object>();
                foreach (DictionaryEntry entry in dictionary)
                {
                    copy[Convert.ToString(entry.Key)] = ToPlain(entry.Value, depth + 1);
                }
                return copy;
            }
            var list = value as IEnumerable;
            if (list != null)
            {
                return list.Cast<object>().Select(item => ToPlain(item, depth + 1)).ToList();
            }
            var result = new Dictionary<string, object>();
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.GetIndexParameters().Length == 0 && property.CanRead)
                {
                    result[CamelCase(property.Name)] = ToPlain(property.GetValue(value, null), depth + 1);
                }
            }
            foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                result[CamelCase(field.Name)] = ToPlain(field.GetValue(value), depth + 1);
            }
            return result;
        }

        private static string CamelCase(string name)
        {
            return string.IsNullOrEmpty(name) ? name : char.ToLowerInvariant(name[0]) + name.Substring(1);
        }
    }
}
