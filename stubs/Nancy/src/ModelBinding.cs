// Stand-in for the package Nancy (1.x): binding the request body, form, captures and query to a model.
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web.Script.Serialization;

namespace Nancy.ModelBinding
{
    public class BindingContext
    {
        public Type DestinationType { get; set; }

        public NancyContext Context { get; set; }
    }

    /// <summary>Reads a request body of some content types into a model.</summary>
    public interface IBodyDeserializer
    {
        bool CanDeserialize(string contentType, BindingContext context);

        object Deserialize(string contentType, Stream bodyStream, BindingContext context);
    }

    public class ModelBindingException : Exception
    {
        public ModelBindingException(Type boundType, Exception innerException = null)
            : base("Unable to bind to type: " + boundType, innerException)
        {
            BoundType = boundType;
        }

        public Type BoundType { get; private set; }
    }

    public static class ModuleExtensions
    {
        /// <summary>
        /// Binds the request to a new <typeparamref name="TModel"/>: a body is read by the first body deserializer
        /// (the application's first) that takes its content type; otherwise properties are set from the form, the
        /// route captures and the query, in that order.
        /// </summary>
        public static TModel Bind<TModel>(this INancyModule module)
        {
            return (TModel)Binder.Bind(module.Context, typeof(TModel));
        }

        /// <summary>Binds to the type the result is converted to.</summary>
        public static dynamic Bind(this INancyModule module)
        {
            return new DynamicModelBinderAdapter(module.Context);
        }
    }

    internal class DynamicModelBinderAdapter : DynamicObject
    {
        private readonly NancyContext context;

        public DynamicModelBinderAdapter(NancyContext context)
        {
            this.context = context;
        }

        public override bool TryConvert(ConvertBinder binder, out object result)
        {
            result = Binder.Bind(context, binder.Type);
            return true;
        }
    }

    internal static class Binder
    {
        internal static object Bind(NancyContext context, Type type)
        {
            var request = context.Request;
            var contentType = request.Headers.ContentType ?? string.Empty;
            var bindingContext = new BindingContext { DestinationType = type, Context = context };
            if (request.Body != null && request.Body.Length > 0)
            {
                // With no deserializers set on the context, this stub falls back to the JSON
                // deserializer alone, unlike Nancy, whose defaults also include an XML body
                // deserializer.
                var deserializers = context.BodyDeserializers ?? new IBodyDeserializer[] { new DefaultBodyDeserializers.JsonBodyDeserializer() };
                var deserializer = deserializers.FirstOrDefault(d => d.CanDeserialize(contentType, bindingContext));
                if (deserializer != null)
                {
                    try
                    {
                        request.Body.Position = 0;
                        return deserializer.Deserialize(contentType, request.Body, bindingContext);
                    }
                    catch (Exception e)
                    {
                        throw new ModelBindingException(type, e);
                    }
                    finally
                    {
                        if (request.Body.CanSeek)
                        {
                            request.Body.Position = 0;
                        }
                    }
                }
            }
            return BindFields(context, type);
        }

        /// <summary>
        /// Fills only properties whose values convert from one string (strings, enums, Guid and
        /// IConvertible types); Nancy's binder also fills collection and array properties through
        /// its type converters. Here a collection property whose name is present throws a
        /// ModelBindingException.
        /// </summary>
        private static object BindFields(NancyContext context, Type type)
        {
            if (type.IsValueType || type == typeof(string) || type.GetConstructor(Type.EmptyTypes) == null)
            {
                throw new ModelBindingException(type, new InvalidOperationException("Nothing to bind a " + type.Name + " from"));
            }
            var model = Activator.CreateInstance(type);
            var sources = new[] { (DynamicDictionary)context.Request.Form, (DynamicDictionary)context.Parameters, (DynamicDictionary)context.Request.Query };
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanWrite && p.GetIndexParameters().Length == 0))
            {
                foreach (var source in sources)
                {
                    if (source == null || !source.ContainsKey(property.Name))
                    {
                        continue;
                    }
                    var raw = ((DynamicDictionaryValue)source[property.Name]).Value;
                    try
                    {
                        property.SetValue(model, ConvertValue(raw, property.PropertyType), null);
                    }
                    catch (Exception e)
                    {
                        throw new ModelBindingException(type, e);
                    }
                    break;
                }
            }
            return model;
        }

        private static object ConvertValue(object raw, Type target)
        {
            var text = Convert.ToString(raw, CultureInfo.InvariantCulture);
            var underlying = Nullable.GetUnderlyingType(target) ?? target;
            if (underlying == typeof(string))
            {
                return text;
            }
            if (string.IsNullOrEmpty(text))
            {
                return target.IsValueType && Nullable.GetUnderlyingType(target) == null ? Activator.CreateInstance(target) : null;
            }
            if (underlying.IsEnum)
            {
                return Enum.Parse(underlying, text, true);
            }
            if (underlying == typeof(Guid))
            {
                return Guid.Parse(text);
            }
            return Convert.ChangeType(text, underlying, CultureInfo.InvariantCulture);
        }
    }
}

namespace Nancy.ModelBinding.DefaultBodyDeserializers
{
    /// <summary>Reads JSON bodies (application/json, text/json, */*+json).</summary>
    public class JsonBodyDeserializer : IBodyDeserializer
    {
        public bool CanDeserialize(string contentType, BindingContext context)
        {
            if (string.IsNullOrEmpty(contentType))
            {
                return false;
            }
            var mediaType = contentType.Split(';')[0].Trim().ToLowerInvariant();
            return mediaType == "application/json" || mediaType == "text/json" || mediaType.EndsWith("+json");
        }

        public object Deserialize(string contentType, Stream bodyStream, BindingContext context)
        {
            if (bodyStream.CanSeek)
            {
                bodyStream.Position = 0;
            }
            var text = new StreamReader(bodyStream).ReadToEnd();
            // Reads with the System.Web JavaScriptSerializer and no practical length limit, where
            // Nancy reads with its own serializer from Nancy.Json, bounded by the limits in
            // JsonSettings.
            var serializer = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
            return serializer.Deserialize(text, context.DestinationType);
        }
    }
}
