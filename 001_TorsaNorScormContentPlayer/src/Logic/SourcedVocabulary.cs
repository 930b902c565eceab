using System;
using System.Xml;

namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// Holds a source and value pair read from manifest XML; both start as empty LangStrings, so
    /// Source and Vocabulary are never null unless set so.
    /// </summary>
    [Serializable]
    public class SourcedVocabulary
    {
        /// <summary>
        /// This is the "source" -- that is, the schema or specification that 
        /// is the source of the vocabulary value -- to be used by the Translator.
        /// </summary>
        private LangString source = new LangString();

        /// <summary>
        /// This is the "value" of the vocabulary found in the manifest.
        /// </summary>
        private LangString vocabulary = new LangString();

        public SourcedVocabulary() { }

        /// <summary>
        /// Only the first matching child is read at each step; missing source or value elements
        /// leave the empty defaults in place rather than failing.
        /// </summary>
        public SourcedVocabulary(XmlElement elParent)
        {
            //If it's in an "element" rather than a "type", drill one level down
            if (XmlFunctions.GetImmediateChildrenByName(elParent, "vocabulary").Count > 0)
            {
                elParent = (XmlElement)XmlFunctions.GetImmediateChildrenByName(elParent, "vocabulary")[0];
            }

            //Process source
            if (XmlFunctions.GetImmediateChildrenByName(elParent, "source").Count > 0)
            {
                XmlElement elSource = (XmlElement)XmlFunctions.GetImmediateChildrenByName(elParent, "source")[0];
                source = new LangString(elSource);
            }

            //Process value
            if (XmlFunctions.GetImmediateChildrenByName(elParent, "value").Count > 0)
            {
                XmlElement elValue = (XmlElement)XmlFunctions.GetImmediateChildrenByName(elParent, "value")[0];
                vocabulary = new LangString(elValue);
            }
        }

        public LangString Source
        {
            get { return this.source; }
            set { this.source = value; }
        }

        public LangString Vocabulary
        {
            get { return this.vocabulary; }
            set { this.vocabulary = value; }
        }


        /// <summary>
        /// True only when both source and value text are empty, which is the state a
        /// default-constructed instance has.
        /// </summary>
        public bool IsNull
        {
            get { return (source.Text.Length == 0 && vocabulary.Text.Length == 0); }
        }
    }
}
