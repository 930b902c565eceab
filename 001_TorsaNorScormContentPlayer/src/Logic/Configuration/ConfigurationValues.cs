using System;
using TorsaNor.Engine.api.util;
using TorsaNor.ScormContentPlayer.Logic.Json;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
    /// <summary>
    /// Defines the JSON structure of the language schema definition in the LangaugeDefinition config setting.
    /// </summary>
    public class ContentLanguageDefinition
    {
        /// <summary>
        /// Property indicates the human-readable label to be attributed to the caption or subtitle.
        /// </summary>
        public string Label { get; set; }

        /// <summary>
        /// Property specifies a language code.
        /// </summary>
        public string Srclang { get; set; }

        /// <summary>
        /// Property specifies a URL to a resource to use as a text track file.
        /// </summary>
        public string Src { get; set; }

        /// <summary>
        /// Property indicates that the entry should be enabled by default.
        /// </summary>
        public bool Default { get; set; }

        /// <summary>
        /// Property indicates the textual annotations/transcriptions/descriptions to be added via this entry.
        /// If omitted, value defaults to "subtitles".
        /// </summary>
        public string Kind { get; set; }

        public ContentLanguageDefinition()
        {
            Label = "";
            Srclang = "";
            Src = null;
            Default = false;
            Kind = "";
        }

        /// <summary>
        /// Parses & validates a serialized ContentLanguageDefinition array.
        /// </summary>
        public static ContentLanguageDefinition[] ParseDefinition(string serialized)
        {
            // Both null and empty input are reported as a missing argument.
            if (string.IsNullOrEmpty(serialized))
            {
                throw new ArgumentNullException("serialized");
            }
            // The JSON must be an array; a JSON null would leave info null and the loop would
            // throw.
            ContentLanguageDefinition[] info = (ContentLanguageDefinition[])new JsonConverter().DeserializeJSON(serialized, typeof(ContentLanguageDefinition[]));

            // The first invalid entry aborts the whole parse; no partial array is returned.
            for (var i = 0; i < info.Length; i++)
            {
                info[i].Validate();
            }

            return info;
        }

        /// <summary>
        /// Verify that this definition is legal.
        /// </summary>
        private void Validate()
        {
            // Src and Label must be non-empty; the constructor leaves Src null so an omitted src
            // always fails.
            if (string.IsNullOrEmpty(Src))
            {
                throw new ArgumentException("Configuration contains a schema with a missing or null 'src' property.");
            }

            if (string.IsNullOrEmpty(Label))
            {
                throw new ArgumentException("Configuration contains a schema with a missing or null 'label' property.");
            }

            //as well as a check for some reasonable values...
            string normalizedKind = Kind.ToLowerInvariant();
            // Matching ignores case, so "Captions" passes; empty stands for subtitles.
            if (!string.IsNullOrEmpty(normalizedKind) && normalizedKind != "subtitles" && normalizedKind != "captions")
            {
                throw new ArgumentException("Unexpected value for 'Kind' property. Expected a value of \"subtitles\" or \"captions\".");
            }
        }
    }

    /// <summary>
    /// Defines the JSON structure of the MultiQualitySources schema definition in the LangaugeDefinition config setting.
    /// </summary>
    public class MultiQualitySource
    {
        /// <summary>
        /// Property indicates the human-readable label to be attributed to the Video
        /// </summary>
        public string Label { get; set; }

        /// <summary>
        /// Property specifies a URL to a resource to use as a video file.
        /// </summary>
        public string Src { get; set; }

        /// <summary>
        /// Property indicates the file type that will be provided to the Video Player on initialization.
        /// </summary>
        public string Type { get; set; }

        public MultiQualitySource()
        {
            Label = "";
            Src = null;
            Type = "";
        }

        /// <summary>
        /// Parses & validates a serialized MultiQualitySource array.
        /// </summary>
        public static MultiQualitySource[] ParseDefinition(string serialized)
        {
            if (string.IsNullOrEmpty(serialized))
            {
                throw new ArgumentNullException("serialized");
            }
            // Each entry must have Src, Label and Type, all checked by Validate below.
            MultiQualitySource[] info = (MultiQualitySource[])new JsonConverter().DeserializeJSON(serialized, typeof(MultiQualitySource[]));

            for (var i = 0; i < info.Length; i++)
            {
                info[i].Validate();
            }

            return info;
        }

        /// <summary>
        /// Verify that this definition is legal.
        /// </summary>
        private void Validate()
        {
            // Unlike the language definition, Type has no default meaning, so an empty Type is
            // rejected too.
            if (string.IsNullOrEmpty(Src))
            {
                throw new ArgumentException("Configuration contains a schema with a missing or null 'src' property.");
            }

            if (string.IsNullOrEmpty(Label))
            {
                throw new ArgumentException("Configuration contains a schema with a missing or null 'label' property.");
            }

            if (string.IsNullOrEmpty(Type))
            {
                throw new ArgumentException("Configuration contains a schema with a missing or null 'Type' property.");
            }
        }
    }

    /// <summary>
    /// Encapsulates a config setting value, its source, and the raw value prior to applying any transforms
    /// </summary>
    public class SettingValueInfo
    {
        private string value;

        public string Value {
            get { return value; }
            set {
                // Each property refuses null, so an instance never holds a null value, source or
                // raw value.
                if (value == null)
                    throw new ArgumentNullException(value, "Must supply a non-null value for Value");
                this.value = value;
            }
        }

        private string valueSource;

        public string ValueSource {
            get { return valueSource; }
            set {
                if (value == null)
                    throw new ArgumentNullException(value, "Must supply a non-null value for ValueSource");
                valueSource = value; }
        }

        private string rawValue;

        public string RawValue {
            get { return rawValue; }
            set {
                if (value == null)
                    throw new ArgumentNullException(value, "Must supply a non-null value for RawValue");
                rawValue = value;
            }
        }

        public SettingValueInfo(string Value, string ValueSource, string RawValue)
        {
            if (Value == null)
                throw new ArgumentNullException(Value, "Value is required");
            if (ValueSource == null)
                throw new ArgumentNullException(ValueSource, "ValueSource is required");
            if (RawValue == null)
                throw new ArgumentNullException(RawValue, "RawValue is required");

            this.Value = Value;
            this.ValueSource = ValueSource;
            this.RawValue = RawValue;
        }

        /// <summary>
        /// Lets callers read a value from a possibly missing setting without a null check.
        /// </summary>
        public static string GetValueIfNotNull(SettingValueInfo settingValueInfo)
        {
            if (settingValueInfo != null)
            {
                return settingValueInfo.Value;
            }
            return null;
        }
    }
}
