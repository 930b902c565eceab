/*
 * Holds one PENS command as string-keyed parameters and round-trips it through a URL-encoded query
 * string. Create builds a fresh command from request parameters and puts the internal processing
 * fields in their starting state. Serialize writes GetState out as key=value pairs, and Load
 * parses such a string back, this time also reading the internal fields that Create skipped.
 * Problems with the package expiry are recorded in Error rather than thrown, except a missing
 * expiry, which stops construction. GetMessageTarget picks which client-supplied target a message
 * goes to.
 */
using System;
using System.Collections;
using System.Text;
using System.Web;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic
{
    public class PensCommand
    {
        /// <summary>
        /// Backing field for SystemPassword, whose getter throws while this is null.
        /// </summary>
        private string _systemPassword;

        /// <summary>
        /// ignoreInternal is true for new requests from Create and false for Load, which also
        /// restores the CommandID, step, retry and scheduling fields.
        /// </summary>
        protected PensCommand(IDictionary parameters, bool ignoreInternal)
        {
            Id = "";
            PensManager = null;
            // Starts with no error; the expiry checks below may replace it.
            Error = PensError.GetInstance(PensError.Error.NONE);

            //
            // Required parameters
            //

            PensVersion = GetParameterValue(parameters, "pens-version", "");
            Command = GetParameterValue(parameters, "command", "");
            PackageType = GetParameterValue(parameters, "package-type", "");
            PackageTypeVersion = GetParameterValue(parameters, "package-type-version", "");
            PackageFormat = GetParameterValue(parameters, "package-format", "");
            PackageId = GetParameterValue(parameters, "package-id", "");
            PackageUrl = GetParameterValue(parameters, "package-url", "");
            PackageUrlUserId = GetParameterValue(parameters, "package-url-user-id", "");
            PackageUrlAccount = GetParameterValue(parameters, "package-url-account", "");
            PackageUrlPassword = GetParameterValue(parameters, "package-url-password", "");
            // Package type is cut to its first 10 characters, so "abcdefghijkl" is kept as
            // "abcdefghij".
            if(PackageType.Length > 10)
            {
                PackageType = PackageType.Substring(0, 10);
            }

            // Stays at Constants.NullDateTime when the expiry text cannot be parsed.
            PackageUrlExpiry = Constants.NullDateTime;
            string packageUrlExpiry = GetParameterValue(parameters, "package-url-expiry", "");
            bool expiryParsed = false;
            if (String.IsNullOrEmpty(packageUrlExpiry))
            {
                // An absent or empty expiry is the only check here that throws, so no object is
                // built.
                throw new PensException(PensError.Error.PARAMETER_PACKAGE_URL_EXPIRY);
            }
            else
            {
                // A parse failure is swallowed here and reported through expiryParsed instead.
                try
                {
                    PackageUrlExpiry = DateTime.Parse(packageUrlExpiry);
                    expiryParsed = true;
                }
                catch
                {
                }
            }

            if (expiryParsed)
            {
                // Compared with local time, so an expiry earlier than now marks the command as
                // expired while it is still being built.
                if (PackageUrlExpiry < DateTime.Now)
                {
                    Error = new PensError(PensError.Error.PACKAGE_EXPIRED, " exipred at " + packageUrlExpiry);
                }
            }
            else
            {
                Error = new PensError(PensError.Error.INVALID_EXPIRY, "'" + packageUrlExpiry + "' is not a valid package expiry.");
            }
                
            Client = GetParameterValue(parameters, "client", "");
            SystemUserId = GetParameterValue(parameters, "system-user-id", "");
            SystemPassword = GetParameterValue(parameters, "system-password", "");

            Receipt = GetParameterValue(parameters, "receipt", "");
            Alerts = GetParameterValue(parameters, "alerts", "");
            VendorData = GetParameterValue(parameters, "vendor-data", "");
            SerializedExternalConfiguration = GetParameterValue(parameters, "configuration", "");
            // Without a request-time parameter the null date's own text is parsed back; a present
            // but unparsable value makes DateTime.Parse throw FormatException.
            RequestTime = DateTime.Parse(GetParameterValue(parameters, "request-time", Constants.NullDateTime.ToString()));

            if (ignoreInternal)
            {
                // A new command is ready at once: it starts at the download step, is marked for
                // processing and has no failures.
                ProcessAfter = DateTime.Now;
                InternalStep = PensInternalStep.DOWNLOAD;
                Step = InternalStep.ToString();
                ShouldProcess = true;
                Title = "";
                FailedCount = 0;
                // Returning here leaves Id as the empty string set at the top.
                return;
            }

            //
            // Parameters used only for internal operations (not coming in from client)
            //
            Id = GetParameterValue(parameters, "CommandID", "");
            // GetState stores the enum itself, which Serialize writes as its name, so it parses
            // back here; a name that is not a member makes Enum.Parse throw.
            InternalStep = (PensInternalStep)Enum.Parse(typeof(PensInternalStep), GetParameterValue(parameters, "InternalStep", PensInternalStep.DOWNLOAD.ToString()));
            Step = GetParameterValue(parameters, "Step", InternalStep.ToString());
            ShouldProcess = bool.Parse(GetParameterValue(parameters, "ShouldProcess", "true"));
            Title = GetParameterValue(parameters, "title", "");
            FailedCount = int.Parse(GetParameterValue(parameters, "failedCount", "0"));
            // A missing processAfter means the command can be processed now.
            ProcessAfter = DateTime.Parse(GetParameterValue(parameters, "processAfter", DateTime.Now.ToString()));
        }

        #region Serialization

        public IDictionary GetState()
        {
            return GetState(false);
        }

        /// <summary>
        /// excludeSensitive leaves out the package URL password and the configuration. The system
        /// password is never included, so a command rebuilt by Load gets the empty default for it.
        /// </summary>
        public IDictionary GetState(bool excludeSensitive)
        {
            IDictionary retVal = new Hashtable();

            retVal.Add("alerts", Alerts);
            retVal.Add("client", Client);
            retVal.Add("command", Command);
            retVal.Add("package-url-account", PackageUrlAccount);
            // DateTime values are turned into text by Serialize with ToString and read back by
            // DateTime.Parse, both in the current culture's format.
            retVal.Add("package-url-expiry", PackageUrlExpiry);
            retVal.Add("package-format", PackageFormat);
            retVal.Add("package-id", PackageId);
            retVal.Add("package-type", PackageType);
            retVal.Add("package-type-version", PackageTypeVersion);
            retVal.Add("package-url", PackageUrl);
            retVal.Add("package-url-user-id", PackageUrlUserId);
            retVal.Add("receipt", Receipt);
            retVal.Add("system-user-id", SystemUserId);
            retVal.Add("vendor-data", VendorData);
            retVal.Add("pens-version", PensVersion);
            retVal.Add("title", Title);
            retVal.Add("request-time", RequestTime);

            retVal.Add("CommandID", Id);
            retVal.Add("InternalStep", InternalStep);
            retVal.Add("ShouldProcess", ShouldProcess);
            retVal.Add("Step", Step);
            retVal.Add("processAfter", ProcessAfter);
            retVal.Add("failedCount", FailedCount);

            if (!excludeSensitive)
            {
                retVal.Add("package-url-password", PackageUrlPassword);
                retVal.Add("configuration", SerializedExternalConfiguration);
            }

            return retVal;
        }

        /// <summary>
        /// Serializes the full state, sensitive values included.
        /// </summary>
        public string Serialize()
        {
            return Serialize(GetState());
        }

        private string Serialize(IDictionary state)
        {
            StringBuilder retVal = new StringBuilder();
            // Hashtable key order is not fixed, so the order of pairs can vary; the constructor
            // looks every value up by key.
            foreach(string key in state.Keys)
            {
                object value = state[key];
                // Null values are left out entirely, so Load falls back to the constructor's
                // defaults for them.
                if(value != null)
                {
                    if(retVal.Length > 0)
                    {
                        retVal.Append("&");
                    }
                    retVal.Append(key);
                    retVal.Append("=");
                    // Only values are URL-encoded; the keys are fixed names made of letters and
                    // hyphens.
                    retVal.Append(HttpUtility.UrlEncode(value.ToString()));
                }
            }
            return retVal.ToString();
        }

        public static PensCommand Create(IDictionary parameters)
        {
            return new PensCommand(parameters, true);
        }

        public static PensCommand Load(string serializedCommand)
        {
            return new PensCommand(HttpUtil.ParseQueryString(serializedCommand), false);
        }

        protected string GetParameterValue(IDictionary parameters, string key, string defaultValue)
        {
            // A missing key and a null value both give defaultValue; any other value is turned
            // into text with ToString.
            if (parameters.Contains(key) && (null != parameters[key]))
            {
                return parameters[key].ToString();
            }
            return defaultValue;
        }

        #endregion

        #region post conditions

        public string GetMessageTarget(PensMessageType msgType)
        {
            // Both alert types go to the Alerts target and receipts go to Receipt; any other type
            // throws.
            switch (msgType)
            {
                case PensMessageType.ALERT:
                case PensMessageType.ALERT_ERROR:
                    return Alerts;

                case PensMessageType.RECEIPT:
                    return Receipt;

                default:
                    throw new ArgumentException(
                        "PensCommand.GetMessageTarget: unexpected message type '" + msgType.ToString() + "'");
            }
        }

        #endregion
        
        #region Properties

        public string Id
        {
            get;
            set;
        }

        public PensInternalStep InternalStep
        {
            get;
            set;
        }

        public string Step
        {
            get;
            set;
        }

        public bool ShouldProcess
        {
            get;
            set;
        }

        public string PensVersion
        {
            get; 
            set;
        }

        public string Command
        {
            get; 
            set;
        }

        public string PackageType
        {
            get;
            set;
        }

        public string PackageTypeVersion
        {
            get; 
            set; 
        }

        public string PackageFormat
        {
            get; 
            set; 
        }

        public string PackageId
        {
            get; 
            set; 
        }

        public string PackageUrl
        {
            get; 
            set; 
        }

        public string PackageUrlUserId
        {
            get; 
            set; 
        }

        public string PackageUrlAccount
        {
            get; 
            set; 
        }

        public string PackageUrlPassword
        {
            get; 
            set; 
        }

        public DateTime PackageUrlExpiry
        {
            get; 
            set; 
        }

        public string Client
        {
            get; 
            set; 
        }

        public string SystemUserId
        {
            get; 
            set; 
        }

        public string SystemPassword
        {
            // Throws only while the field is null; the constructor sets it from system-password,
            // with an empty default.
            get { 
                if (null == _systemPassword)
                {
                    throw new System.Exception("PENS system password only available on initial request (ShouldAcceptPensCommand)");
                }
                return _systemPassword;
            }
            set
            {
                _systemPassword = value;
            }
        }

        public string Receipt
        {
            get; 
            set; 
        }

        public string Alerts
        {
            get; 
            set;
        }

        public string VendorData
        {
            get; 
            set; 
        }

        public string SerializedExternalConfiguration
        {
            get; 
            set; 
        }

        public string Title
        {
            get;
            set;
        }

        public DateTime RequestTime
        {
            get;
            set;
        }

        public DateTime ProcessAfter
        {
            get;
            set;
        }

        public int FailedCount
        {
            get;
            set;
        }

        /// <summary>
        /// Holds the outcome of the expiry checks; it is NONE when they passed.
        /// </summary>
        public PensError Error
        {
            get;
            set;
        }

        public IPensManager PensManager
        {
            get;
            set;
        }

        #endregion
    }
}
