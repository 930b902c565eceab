/*
 * Reads one contributor record from XML: its role as a sourced vocabulary, the names of the
 * entities involved, and an optional date. The constructor scans the element's immediate children
 * once for each kind. Anything absent keeps its default: an empty role, an empty entity array or a
 * null date. The date-format strictness flag is passed straight through to ScormTime.
 */
#region

using System;
using System.Collections;
using System.Xml;

#endregion

namespace TorsaNor.ScormContentPlayer.Logic
{
    [Serializable]
    public class Contributor
    {
        private ScormTime date;
        private SourcedVocabulary role = new SourcedVocabulary();

        private string[] entities = new string[] {};

        public Contributor()
        {
        }

        public Contributor(XmlElement elContributor, bool useStrictDateTimeFormat)
        {
            XmlElement elVocabulary;
            // The role may wrap its value in a "vocabulary" child or carry it directly. The
            // wrapped form is tried first, and otherwise the role element itself is parsed.
            if (XmlFunctions.GetImmediateChildrenByName(elContributor, "role").Count > 0)
            {
                elVocabulary = (XmlElement) XmlFunctions.GetImmediateChildrenByName(elContributor, "role")[0];

                if (XmlFunctions.GetImmediateChildrenByName(elVocabulary, "vocabulary").Count > 0)
                {
                    role = new SourcedVocabulary(
                        (XmlElement) XmlFunctions.GetImmediateChildrenByName(elVocabulary, "vocabulary")[0]);
                }
                else
                {
                    role = new SourcedVocabulary(elVocabulary);
                }
            }

            // Entity texts are collected here. First comes the vcard text of each "centity" child,
            // in document order, then the text of each "entity" child. A centity without a vcard
            // adds nothing.
            var alDummy = new ArrayList();

            //Grab All entity and vcard elements from this Contributor
            ArrayList cEntityElements = XmlFunctions.GetImmediateChildrenByName(elContributor, "centity");

            XmlElement elVcard;
            foreach (XmlElement el in cEntityElements)
            {
                if (XmlFunctions.GetImmediateChildrenByName(el, "vcard").Count > 0)
                {
                    elVcard = (XmlElement) XmlFunctions.GetImmediateChildrenByName(el, "vcard")[0];
                    alDummy.Add(XmlFunctions.GetElementText(elVcard));
                }
            }

            ArrayList eEntityElements = XmlFunctions.GetImmediateChildrenByName(elContributor,
                "entity");

            foreach (XmlElement el in eEntityElements)
            {
                alDummy.Add(XmlFunctions.GetElementText(el));
            }

            // With no entities found, this yields an empty array, not null.
            Entities = (alDummy.ToArray(typeof (string)) as string[]);

            XmlElement elTempDate;

            // Without a date child, Date stays null.
            if (XmlFunctions.GetImmediateChildrenByName(elContributor, "date").Count > 0)
            {
                elTempDate = (XmlElement) XmlFunctions.GetImmediateChildrenByName(elContributor, "date")[0];
                date = new ScormTime(elTempDate, useStrictDateTimeFormat);
            }
        }

        public SourcedVocabulary Role
        {
            get { return role; }
            set { role = value; }
        }

        public string[] Entities
        {
            get { return entities; }
            set { entities = value; }
        }

        public ScormTime Date
        {
            get { return date; }
            set { date = value; }
        }
    }
}
