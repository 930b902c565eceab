/*
 * Models a cmi5 block as an aggregator built from XML by the base constructor. It reports the
 * fixed cmi5 block activity type and carries an initially empty objective-wrapper list that
 * callers fill.
 */
using System.Collections.Generic;
using System.Xml;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Cmi5;

namespace TorsaNor.ScormContentPlayer.Logic.Cmi5
{
    public class Block : Cmi5Aggregator, ICmi5ObjectiveHolder
    {
        private List<Cmi5ObjectiveWrapper> objectiveWrappers = new List<Cmi5ObjectiveWrapper>();

        public Block(XmlNode node, ExternalConfiguration cfg) : base(node, cfg)
        {
        }

        public override string ActivityType => "https://w3id.org/xapi/cmi5/activitytype/block";

        public List<Cmi5ObjectiveWrapper> ObjectiveWrappers
        {
            get { return objectiveWrappers; }
        }
    }
}
