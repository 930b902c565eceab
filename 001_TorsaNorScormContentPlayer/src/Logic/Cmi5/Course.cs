using System.Collections.Generic;
using System.Xml;
using TorsaNor.ScormContentPlayer.Logic.Cmi5;

namespace TorsaNor.ScormContentPlayer.Logic.Cmi5
{
    /// <summary>
    /// The root aggregator, typed by the cmi5 course IRI. It holds plain objectives rather than
    /// objective wrappers.
    /// </summary>
    public class Course : Cmi5Aggregator
    {
        private List<Cmi5Objective> objectives = new List<Cmi5Objective>();

        public Course(XmlNode node, ExternalConfiguration cfg) : base(node, cfg) { }
        
        // For use when auto-generating a course, allowing us to non-authoritatively
        // create LearningObjects without the server-side factory
        public Course(string publisherId, ExternalConfiguration cfg) : base(publisherId, cfg) { }

        public override string ActivityType => "https://w3id.org/xapi/cmi5/activitytype/course";

        public List<Cmi5Objective> Objectives
        {
            get
            {
                return objectives;
            }
        }
    }
}
