using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using Newtonsoft.Json;
using TorsaNor.ScormContentPlayer.Logic.Json;
using JsonIgnoreAttribute = Newtonsoft.Json.JsonIgnoreAttribute;
using PropertyAttribute = TorsaNor.ScormContentPlayer.Logic.Json.PropertyAttribute;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.V10
{
    /// <summary>
    /// An xAPI 1.0.x statement: the base statement plus the version property, attachments and
    /// the cmi5 category check.
    /// </summary>
    public class V10_Statement : Statement
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(V10_Statement));

        private string version;

        public V10_Statement() { }

        public V10_Statement(Actor actor, Verb verb, StatementTarget _object) : base(actor, verb, _object) { }

        /// <summary>
        /// The xAPI version the statement was made under, as sent ("1.0.3"); the LRS sets it on
        /// store when the client sent none.
        /// </summary>
        public virtual string Version
        {
            get { return version; }
            set { version = value; }
        }

        public List<Attachment> Attachments { get; set; }

        /// <summary>
        /// A 1.0 statement is of the 1.0 family whatever was stored; an unknown version reads as
        /// the latest.
        /// </summary>
        public override TinCanVersion __Version
        {
            get
            {
                var v = base.__Version;
                return v == TinCanVersion.UNKNOWN || TinCanVersionHelper.GetVersionFamily(v) != TinCanVersionFamily.V1_0_x
                    ? TinCanVersionHelper.GetLatestVersion() : v;
            }
            set { base.__Version = value; }
        }

        /// <summary>
        /// True when the statement carries the cmi5 category activity in its context.
        /// </summary>
        public bool IsCmi5Defined()
        {
            if (Context == null)
            {
                return false;
            }
            var contextActivities = Context.ContextActivities as V10_ContextActivities;
            if (contextActivities == null)
            {
                return false;
            }
            var category = contextActivities.GetCategoryActivities();
            if (category == null)
            {
                return false;
            }
            foreach (var activity in category)
            {
                if (activity != null && Cmi5.Constants.URI_CATEGORY_ACTIVITY_CMI5.Equals(activity.Id))
                {
                    return true;
                }
            }
            return false;
        }

        public override void Validate()
        {
            base.Validate();
            if (version != null && !version.StartsWith("1.0"))
            {
                throw new ValidationException("Statement " + Id + " has version '" + version + "', where 1.0.x was expected");
            }
            if (Attachments != null)
            {
                foreach (var attachment in Attachments)
                {
                    if (attachment == null)
                    {
                        throw new ValidationException("Statement " + Id + " has a null attachment");
                    }
                    attachment.Validate();
                }
            }
        }
    }
}

