// Stand-in for the package Nancy (1.x): the dynamic bags that carry route captures, query and form values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.Globalization;

namespace Nancy
{
    /// <summary>
    /// Case-insensitive name/value bag read with member access (<c>bag.name</c>) or an indexer (<c>bag["name"]</c>).
    /// A missing name gives a value whose HasValue is false, never an error.
    /// </summary>
    public class DynamicDictionary : DynamicObject, IEnumerable<string>
    {
        private readonly Dictionary<string, DynamicDictionaryValue> values =
            new Dictionary<string, DynamicDictionaryValue>(StringComparer.OrdinalIgnoreCase);

        public static DynamicDictionary Empty { get { return new DynamicDictionary(); } }

        public dynamic this[string name]
        {
            get
            {
                DynamicDictionaryValue value;
                return values.TryGetValue(name ?? "", out value) ? value : new DynamicDictionaryValue(null);
            }
            set
            {
                values[name] = value is DynamicDictionaryValue ? (DynamicDictionaryValue)value : new DynamicDictionaryValue((object)value);
            }
        }

        public IEnumerable<string> Keys { get { return values.Keys; } }

        public int Count { get { return values.Count; } }

        public bool ContainsKey(string name)
        {
            return values.ContainsKey(name);
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            result = this[binder.Name];
            return true;
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            this[binder.Name] = value;
            return true;
        }

        public override bool TryGetIndex(GetIndexBinder binder, object[] indexes, out object result)
        {
            result = this[Convert.ToString(indexes[0], CultureInfo.InvariantCulture)];
            return true;
        }

        public override bool TrySetIndex(SetIndexBinder binder, object[] indexes, object value)
        {
            this[Convert.ToString(indexes[0], CultureInfo.InvariantCulture)] = value;
            return true;
        }

        public override IEnumerable<string> GetDynamicMemberNames()
        {
            return values.Keys;
        }

        /// <summary>Plain copy of the bag: name to raw value.</summary>
        public IDictionary<string, object> ToDictionary()
        {
            var copy = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (var pair in values)
            {
                copy[pair.Key] = pair.Value.Value;
            }
            return copy;
        }

        public IEnumerator<string> GetEnumerator()
        {
            return values.Keys.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// One value of a <see cref="DynamicDictionary"/>; converts to the type it is cast or assigned to.
    /// </summary>
    public class DynamicDictionaryValue : DynamicObject
    {
        private readonly object value;

        public DynamicDictionaryValue(object value)
        {
            this.value = value;
        }

        public bool HasValue { get { return value != null; } }

        public object Value { get { return value; } }

        public T TryParse<T>(T defaultValue)
        {
            object converted;
            return HasValue && TryConvertTo(typeof(T), out converted) && converted != null ? (T)converted : defaultValue;
        }

        public T Default<T>(T defaultValue = default(T))
        {
            return TryParse(defaultValue);
        }

        public override bool TryConvert(ConvertBinder binder, out object result)
        {
            if (TryConvertTo(binder.Type, out result))
            {
                return true;
            }
            throw new InvalidCastException("Cannot convert value '" + value + "' to type " + binder.Type.Name);
        }

        private bool TryConvertTo(Type type, out object result)
        {
            result = null;
            var nullable = Nullable.GetUnderlyingType(type);
            if (value == null)
            {
                return !type.IsValueType || nullable != null;
            }
            var target = nullable ?? type;
            if (target.IsInstanceOfType(value))
            {
                result = value;
                return true;
            }
            if (target == typeof(object))
            {
                result = value;
                return true;
            }
            var text = Convert.ToString(value, CultureInfo.InvariantCulture);
            try
            {
                if (target == typeof(string))
                {
                    result = text;
                }
                else if (target.IsEnum)
                {
                    result = Enum.Parse(target, text, true);
                }
                else if (target == typeof(Guid))
                {
                    result = Guid.Parse(text);
                }
                else if (target == typeof(bool))
                {
                    result = text == "1" || (text != "0" && bool.Parse(text));
                }
                else if (target == typeof(DateTime))
                {
                    result = DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                }
                else if (typeof(IConvertible).IsAssignableFrom(target))
                {
                    result = Convert.ChangeType(text, target, CultureInfo.InvariantCulture);
                }
                else
                {
                    var converter = TypeDescriptor.GetConverter(target);
                    if (!converter.CanConvertFrom(typeof(string)))
                    {
                        return false;
                    }
                    result = converter.ConvertFromInvariantString(text);
                }
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (OverflowException)
            {
                return false;
            }
        }

        private T As<T>()
        {
            object converted;
            if (TryConvertTo(typeof(T), out converted))
            {
                return (T)converted;
            }
            throw new InvalidCastException("Cannot convert value '" + value + "' to type " + typeof(T).Name);
        }

        public static implicit operator string(DynamicDictionaryValue v) { return v == null ? null : v.As<string>(); }
        public static implicit operator bool(DynamicDictionaryValue v) { return v.As<bool>(); }
        public static implicit operator bool?(DynamicDictionaryValue v) { return v.As<bool?>(); }
        public static implicit operator int(DynamicDictionaryValue v) { return v.As<int>(); }
        public static implicit operator int?(DynamicDictionaryValue v) { return v.As<int?>(); }
        public static implicit operator long(DynamicDictionaryValue v) { return v.As<long>(); }
        public static implicit operator long?(DynamicDictionaryValue v) { return v.As<long?>(); }
        public static implicit operator double(DynamicDictionaryValue v) { return v.As<double>(); }
        public static implicit operator decimal(DynamicDictionaryValue v) { return v.As<decimal>(); }
        public static implicit operator Guid(DynamicDictionaryValue v) { return v.As<Guid>(); }
        public static implicit operator DateTime(DynamicDictionaryValue v) { return v.As<DateTime>(); }

        public override string ToString()
        {
            return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public override bool Equals(object obj)
        {
            var other = obj as DynamicDictionaryValue;
            return other != null ? Equals(value, other.value) : Equals(value, obj);
        }

        public override int GetHashCode()
        {
            return value == null ? 0 : value.GetHashCode();
        }
    }
}
