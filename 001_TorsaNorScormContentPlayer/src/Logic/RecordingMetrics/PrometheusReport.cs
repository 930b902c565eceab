/*
 * Accumulates a text report in the Prometheus exposition format. Each Add method normalizes the
 * metric name and its "key=value" labels. It then writes a "# TYPE" line the first time that name
 * appears, followed by one sample line. Because the text and the set of seen names are instance
 * state, one instance corresponds to one report, read through ReportText.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Metrics;
using Metrics.MetricData;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Util.Metrics;

namespace TorsaNor.ScormContentPlayer.Logic.RecordingMetrics
{
    public class PrometheusReport
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(PrometheusReport));
        /// <summary>
        /// Matches any character outside ASCII letters, digits, colon and underscore.
        /// </summary>
        private static readonly Regex nonAlphaNumeric = new Regex("[^a-z0-9A-Z:_]");

        private readonly StringBuilder _reportText;
        /// <summary>
        /// Holds the names whose TYPE line has already been written, so each name gets one TYPE
        /// line per report.
        /// </summary>
        private readonly HashSet<string> alreadySeenMetrics = new HashSet<string>();

        public PrometheusReport()
        {
            _reportText = new StringBuilder();
        }

        /// <summary>
        /// All arguments are evaluated before anything is appended. As a result, a gauge whose
        /// value or labels throw is logged and skipped, and the report stays unchanged.
        /// </summary>
        public void AddGauge<T>(string name, MetricValueSource<T> gauge, string[] labels)
        {
            try
            {
                WriteStringMetric("gauge", NormalizeName(name), Convert.ToString(gauge.Value, CultureInfo.InvariantCulture), NormalizeLabel(labels));
            }
            catch(Exception e)
            {
                Logger.Warning("Encountered warning adding gauge " + name + " to report:", e);
            }
        }

        /// <summary>
        /// Counter values are reported under the Prometheus type "gauge", and exceptions are not
        /// caught here.
        /// </summary>
        public void AddCounter(string name, CounterValue counter, string[] labels)
        {
            WriteLongMetric("gauge", NormalizeName(name), counter.Count, NormalizeLabel(labels));
        }

        /// <summary>
        /// Only the meter's total count is written, under the type "counter". Its rates are not
        /// written.
        /// </summary>
        public void AddMeter(string name, MeterValue meter, string[] labels)
        {
            WriteLongMetric("counter", NormalizeName(name), meter.Count, NormalizeLabel(labels));
        }

        public string ReportText()
        {
            return _reportText.ToString();
        }

        /// <summary>
        /// After CamelCaseToUnderscores, each illegal character such as a dot or hyphen becomes
        /// "_", and the whole name is lowercased.
        /// </summary>
        private string NormalizeName(string input)
        {
            string withUnderscores = CommonFunctions.CamelCaseToUnderscores(input);
            string strippedOfIllegalChars = nonAlphaNumeric.Replace(withUnderscores, "_");

            return strippedOfIllegalChars.ToLowerInvariant();
        }

        /// <summary>
        /// Turns ["tenant=acme","method=GET"] into tenant="acme", method="GET". Label keys are
        /// normalized, but values are copied as they are.
        /// </summary>
        private string NormalizeLabel(string[] labels)
        {
            string labelString = string.Empty;
            foreach(string label in labels)
            {
                if(labelString.Length > 0)
                {
                    labelString += ", ";
                }

                string[] keyValue = label.Split('=');
                if(keyValue.Length == 2)
                {
                    labelString += $"{NormalizeName(keyValue[0])}=\"{keyValue[1]}\"";
                }
            }

            return labelString;
        }

        /// <summary>
        /// Writes the sample line as the name, the labels in braces when any exist, a space, the
        /// value and a newline.
        /// </summary>
        private void WriteStringMetric(string type, string name, string value, string label)
        {
            WriteTypeLineMetric(name, type);
            _reportText.Append(name.ToLowerInvariant());
            _reportText.Append(FormatLabel(label, true));
            _reportText.Append(' ');
            _reportText.Append(value + "\n");
        }

        private void WriteLongMetric(string type, string name, long value, string label)
        {
            WriteStringMetric(type, name, value.ToString(), label);
        }

        /// <summary>
        /// Scale factor of 1e-9, used to convert nanosecond readings to seconds.
        /// </summary>
        private static double translateToSeconds = 0.000000001;

        /// <summary>
        /// Labels are appended verbatim, so the caller supplies them already wrapped in braces.
        /// </summary>
        private void AppendNanosecondMetric(string metricName, string labels, double percentileValue)
        {
            _reportText.Append(metricName + labels + " " + FormatDouble(percentileValue * translateToSeconds) + "\n");
        }

        /// <summary>
        /// Adds a blank line before each new metric block, except when the report is still empty.
        /// </summary>
        private void WriteTypeLineMetric(string name, string type)
        {
            if(!alreadySeenMetrics.Contains(name))
            {
                if(_reportText.Length > 0)
                {
                    _reportText.Append("\n");
                }

                _reportText.Append("# TYPE " + name + " " + type + "\n");
                alreadySeenMetrics.Add(name);
            }
        }

        /// <summary>
        /// Wraps the text in braces when it is the whole label set. Otherwise it adds a ", " prefix
        /// so the text can be appended to an existing list.
        /// </summary>
        private static string FormatLabel(string labelText, bool isTheOnlyLabel)
        {
            if(string.IsNullOrEmpty(labelText))
            {
                return string.Empty;
            }
            if(isTheOnlyLabel)
            {
                return $"{{{labelText}}}";
            }
            return $", {labelText}";
        }

        /// <summary>
        /// Spells NaN and the infinities the way the Prometheus text format expects them.
        /// </summary>
        private static string FormatDouble(double value)
        {
            if(double.IsNaN(value))
            {
                return "NaN";
            }
            if(double.IsPositiveInfinity(value))
            {
                return "Inf";
            }
            if(double.IsNegativeInfinity(value))
            {
                return "-Inf";
            }
            // Uses the invariant culture, so the decimal separator is always a dot.
            return value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
