// Stand-in for the package Sharpility: comparing, hashing and printing objects by their public properties.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Sharpility.Extensions
{
    public static class ObjectExtensions
    {
        private static PropertyInfo[] Properties(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                .ToArray();
        }

        /// <summary>True when <paramref name="other"/> has the same type and equal values in every public property.</summary>
        public static bool EqualsByProperties(this object self, object other)
        {
            if (ReferenceEquals(self, other))
            {
                return true;
            }
            if (self == null || other == null || self.GetType() != other.GetType())
            {
                return false;
            }
            return Properties(self.GetType()).All(p => ValuesEqual(p.GetValue(self, null), p.GetValue(other, null)));
        }

        private static bool ValuesEqual(object left, object right)
        {
            if (left == null || right == null)
            {
                return left == null && right == null;
            }
            if (left is string || !(left is IEnumerable) || !(right is IEnumerable))
            {
                return left.Equals(right);
            }
            if (left is IDictionary && right is IDictionary)
            {
                var l = (IDictionary)left;
                var r = (IDictionary)right;
                return l.Count == r.Count && l.Keys.Cast<object>().All(k => r.Contains(k) && ValuesEqual(l[k], r[k]));
            }
            var leftItems = ((IEnumerable)left).Cast<object>().ToList();
            var rightItems = ((IEnumerable)right).Cast<object>().ToList();
            return leftItems.Count == rightItems.Count && leftItems.Zip(rightItems, ValuesEqual).All(equal => equal);
        }

        /// <summary>A hash of the public properties' values (items of collections included).</summary>
        public static int PropertiesHash(this object self)
        {
            if (self == null)
            {
                return 0;
            }
            unchecked
            {
                var hash = 17;
                foreach (var property in Properties(self.GetType()))
                {
                    hash = hash * 31 + ValueHash(property.GetValue(self, null));
                }
                return hash;
            }
        }

        private static int ValueHash(object value)
        {
            if (value == null)
            {
                return 0;
            }
            if (value is string || !(value is IEnumerable))
            {
                return value.GetHashCode();
            }
            unchecked
            {
                var hash = 19;
                foreach (var item in (IEnumerable)value)
                {
                    hash = hash * 31 + ValueHash(item is DictionaryEntry ? ((DictionaryEntry)item).Key : item);
                }
                return hash;
            }
        }

        /// <summary>"Type[Name=value, …]"; properties without a value are left out unless <paramref name="includeNulls"/>.</summary>
        public static string PropertiesToString(this object self, bool includeNulls = true)
        {
            if (self == null)
            {
                return "null";
            }
            var text = new StringBuilder(self.GetType().Name).Append('[');
            var first = true;
            foreach (var property in Properties(self.GetType()))
            {
                var value = property.GetValue(self, null);
                if (value == null && !includeNulls)
                {
                    continue;
                }
                if (!first)
                {
                    text.Append(", ");
                }
                first = false;
                text.Append(property.Name).Append('=').Append(ValueText(value));
            }
            return text.Append(']').ToString();
        }

        private static string ValueText(object value)
        {
            if (value == null)
            {
                return "null";
            }
            if (value is string || !(value is IEnumerable))
            {
                return value.ToString();
            }
            return "[" + string.Join(", ", ((IEnumerable)value).Cast<object>().Select(ValueText)) + "]";
        }
    }
}
