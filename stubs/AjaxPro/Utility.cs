// Stand-in for the package AjaxPro (AjaxPro.2), which no registry here serves: only the members this program calls.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Web;
using System.Web.UI;

namespace AjaxPro
{
    /// <summary>
    /// Marks a method that client script may call through the AjaxPro handler.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class AjaxMethodAttribute : Attribute
    {
    }

    /// <summary>
    /// Registers a type whose [AjaxMethod] methods the page's script may call.
    /// </summary>
    public static class Utility
    {
        private static readonly Dictionary<string, Type> RegisteredTypes = new Dictionary<string, Type>();

        /// <summary>
        /// The methods of a registered type that carry [AjaxMethod], by name.
        /// </summary>
        public static IDictionary<string, MethodInfo> GetAjaxMethods(Type type)
        {
            var methods = new Dictionary<string, MethodInfo>();
            foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
            {
                if (method.IsDefined(typeof(AjaxMethodAttribute), true))
                {
                    methods[method.Name] = method;
                }
            }
            return methods;
        }

        public static Type GetRegisteredType(string typeName)
        {
            lock (RegisteredTypes)
            {
                Type type;
                return RegisteredTypes.TryGetValue(typeName, out type) ? type : null;
            }
        }

        public static void RegisterTypeForAjax(Type type)
        {
            lock (RegisteredTypes)
            {
                RegisteredTypes[type.FullName] = type;
            }
            HttpContext context = HttpContext.Current;
            Page page = context == null ? null : context.Handler as Page;
            if (page != null)
            {
                page.ClientScript.RegisterClientScriptInclude(type, "ajaxpro",
                    page.ResolveUrl("~/ajaxpro/" + type.FullName + "," + type.Assembly.GetName().Name + ".ashx"));
            }
        }
    }
}
