/*
 * Provides the shared base for cmi5 activities: the XML constructor reads the title and
 * description children into language dictionaries and takes Title from the best language match.
 * The two dictionary properties can be set only while they are unset or empty. Equality and
 * validation both rest on the Id that each subclass supplies.
 */
using System;
using System.Xml;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic.Cmi5
{
    public abstract class Cmi5Activity : LearningObject, IValidatable
    {

        private LangDictionary titleByLang;
        private LangDictionary descriptionByLang;

        public abstract string Id { get; set; }

        public abstract string ActivityType { get; }

        protected Cmi5Activity() { }

        /// <summary>
        /// Both dictionaries are filled before Title because Title is read from TitleByLang. Both
        /// fields are still null here, so the guarded setters accept the values.
        /// </summary>
        protected Cmi5Activity(XmlNode node) : base()
        {
            TitleByLang = new LangDictionary(XmlFunctions.GetImmediateChildByName(node, "title"));
            DescriptionByLang = new LangDictionary(XmlFunctions.GetImmediateChildByName(node, "description"));

            Title = (string)TitleByLang.GetBestLanguageMatch();
        }

        public LangDictionary TitleByLang {
            get { return titleByLang; }
            set {
                // Write-once rule: a null or empty dictionary may be replaced, assigning the same
                // instance again does nothing, and any other value throws.
                if (titleByLang == null || titleByLang.Count == 0) 
                { 
                    titleByLang = value; 
                }
                else if ((object)titleByLang == (object)value)
                { 
                    return; 
                }
                else 
                { 
                    throw new InvalidOperationException("Can't overwrite populated title by language list."); 
                }
            } 
        }

        public LangDictionary DescriptionByLang { 
            get { return descriptionByLang;  }
            set
            {
                if (descriptionByLang == null || descriptionByLang.Count == 0) 
                { 
                    descriptionByLang = value; 
                }
                else if ((object)descriptionByLang == (object)value)
                { 
                    return; 
                }
                else 
                { 
                    throw new InvalidOperationException("Can't overwrite populated description by language list."); 
                }
            }
        }

        /// <summary>
        /// Two activities are equal when their Id strings match, whatever their other fields hold.
        /// GetHashCode hashes the same Id, so hashed collections agree with Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            Cmi5Activity other = obj as Cmi5Activity;
            return other != null && Id.Equals(other.Id);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public void Validate()
        {
            // The Id is checked first, so a bad Id throws before either dictionary is validated.
            // Null dictionaries are skipped.
            if(Id == null || !AbsoluteUri.IsValid(Id)) throw new ValidationException("Activity ID '" + Id + "' is not an absolute URI");
            if(TitleByLang != null) ((IValidatable)(object)TitleByLang).Validate();
            if(DescriptionByLang != null) ((IValidatable)(object)DescriptionByLang).Validate();
        }
    }
}
