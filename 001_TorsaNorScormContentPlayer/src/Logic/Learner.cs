/*
 * Carries a learner's id and first and last names, and converts them to and from a "learner" XML
 * element. ToXmlElement writes the id, first_name and last_name attributes, and the XmlElement
 * constructor reads them back.
 */
using System;
using System.Xml;

namespace TorsaNor.ScormContentPlayer.Logic
{
    [Serializable]
    public class Learner
    {
        public string FirstName;
        public string LastName;
        public string Id;


        #region constructors

        public Learner()
        {

        }

        public Learner(string id, string firstName, string lastName)
        {
            Id = id;
            FirstName = firstName;
            LastName = lastName;
        }

        public Learner(System.Xml.XmlElement elLearner)
        {
            // Every field starts at "" and only the attributes present overwrite it, so a null
            // element or a bare tag yields three empty strings. The parameterless constructor
            // instead leaves them null.
            Id = "";
            FirstName = "";
            LastName = "";
            if (elLearner != null)
            {
                if (elLearner.HasAttribute("id"))
                {
                    Id = elLearner.GetAttribute("id");
                }
                if (elLearner.HasAttribute("first_name"))
                {
                    FirstName = elLearner.GetAttribute("first_name");
                }
                if (elLearner.HasAttribute("last_name"))
                {
                    LastName = elLearner.GetAttribute("last_name");
                }
            }
        }

        #endregion

        public string LastFirst()
        {
            // There is no trimming or null check: LastName "B" and FirstName "A" give "B, A".
            return LastName + ", " + FirstName;
        }

        public XmlElement ToXmlElement(XmlDocument doc)
        {
            var elLearner = doc.CreateElement("learner");
            elLearner.SetAttribute("id", Id);
            elLearner.SetAttribute("first_name", FirstName);
            elLearner.SetAttribute("last_name", LastName);
            return elLearner;
        }

        public override bool Equals(object obj)
        {
            var learner = obj as Learner;
            if (learner == null)
            {
                return false;
            }

            // Ordinal, case-sensitive comparison of all three fields. Any object that is not a
            // Learner gives false.
            return String.Equals(Id, learner.Id) && String.Equals(FirstName, learner.FirstName) && String.Equals(LastName, learner.LastName);
        }
        public override int GetHashCode()
        {
            return CommonFunctions.GenerateHashCode(Id, FirstName, LastName);
        }
    }
}
