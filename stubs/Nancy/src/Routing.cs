// Stand-in for the package Nancy (1.x): matching a request path against route patterns with {captures}.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Nancy
{
    /// <summary>
    /// A route path such as <c>/v1/{tenant}/courses/{courseId}</c>. <c>{name}</c> takes one path segment,
    /// <c>{name?}</c> may be missing, <c>{name*}</c> takes the rest of the path; literal text matches without regard to case.
    /// </summary>
    internal class RoutePattern
    {
        private static readonly Regex Capture = new Regex(@"^\{(?<name>[A-Za-z0-9_]+)(:[^}]*)?(?<kind>[?*]?)\}$");
        private readonly Regex regex;
        private readonly List<string> names = new List<string>();

        public RoutePattern(string path)
        {
            var segments = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            var text = new StringBuilder("^");
            foreach (var segment in segments)
            {
                var match = Capture.Match(segment);
                if (!match.Success)
                {
                    text.Append('/').Append(Regex.Escape(segment));
                    LiteralCount++;
                    continue;
                }
                var name = match.Groups["name"].Value;
                names.Add(name);
                switch (match.Groups["kind"].Value)
                {
                    case "?":
                        text.Append("(?:/(?<").Append(name).Append(">[^/]+))?");
                        break;
                    case "*":
                        text.Append("/(?<").Append(name).Append(">.+)");
                        break;
                    default:
                        text.Append("/(?<").Append(name).Append(">[^/]+)");
                        break;
                }
            }
            text.Append("/?$");
            regex = new Regex(text.ToString(), RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            SegmentCount = segments.Length;
        }

        /// <summary>Literal segments; a route with more of them wins over one with captures in their place.</summary>
        public int LiteralCount { get; private set; }

        public int SegmentCount { get; private set; }

        public DynamicDictionary Match(string path)
        {
            var match = regex.Match(string.IsNullOrEmpty(path) ? "/" : path);
            if (!match.Success)
            {
                return null;
            }
            var captures = new DynamicDictionary();
            foreach (var name in names)
            {
                var group = match.Groups[name];
                if (group.Success)
                {
                    captures[name] = group.Value;
                }
            }
            return captures;
        }

        /// <summary>Joins a module path and a route path with one slash between them.</summary>
        public static string Combine(string modulePath, string path)
        {
            var left = (modulePath ?? "").Trim().TrimEnd('/');
            var right = (path ?? "").Trim().TrimStart('/');
            var combined = left + "/" + right;
            return combined.StartsWith("/") ? combined : "/" + combined;
        }
    }
}
