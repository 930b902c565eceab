/*
 * Wraps a nullable string so it can pass through XML serialization and back. The constructor
 * undoes the prefixed Base64 form that ToXmlSafeString produces for text containing XML-restricted
 * characters. WriteXml and ReadXml carry the text URL-encoded inside a child element, and its
 * isNull attribute tells null apart from empty. Implicit and explicit conversions let the type
 * stand in for string in either direction.
 */
using TorsaNor.ScormContentPlayer.Util;
using System;

namespace TorsaNor.ScormContentPlayer.Logic
{
    [Serializable]
    public class BinaryString : System.Xml.Serialization.IXmlSerializable
    {
        /// <summary>
        /// Marker placed in front of Base64 text; the constructor decodes only strings that start
        /// with it.
        /// </summary>
        static string BASE64_PREFIX = "__base64:";

        private string innerString;
        public static BinaryString NULL = new BinaryString(null);

        private string xmlElement = "BinaryString";
		
		public BinaryString()
        {
        }

        public BinaryString(string thisStr)
        {
            innerString = thisStr;
            // Example: the marker followed by encoded text stores the decoded text, while null or
            // any string without the marker is stored unchanged.
            if(thisStr != null && thisStr.StartsWith(BASE64_PREFIX))
            {
                string base64Str = thisStr.Substring(BASE64_PREFIX.Length);
                innerString = HttpUtil.Base64Decode(base64Str);
            }
        }

        #region Implementation of IXmlSerializable

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml( System.Xml.XmlReader reader )
        {
            reader.ReadStartElement();
            reader.MoveToContent();
            
            // Boolean.FalseString is "False", so content is read only when isNull is exactly
            // "False"; a missing attribute or "True" skips the element and leaves innerString as
            // it was.
            string attrVal = reader.GetAttribute("isNull");
            if(attrVal == Boolean.FalseString)
            {
                string elContent = reader.ReadElementString();
                innerString = System.Web.HttpUtility.UrlDecode(elContent);
            } 
            else 
            {
                reader.Skip();
            }
            reader.ReadEndElement();
        }

        public void WriteXml( System.Xml.XmlWriter writer )
        {
            writer.WriteStartElement(xmlElement);
            if(innerString != null)
            {
                writer.WriteAttributeString("isNull", Boolean.FalseString);
                // ReadXml reverses this URL-encoding with UrlDecode.
                writer.WriteString(System.Web.HttpUtility.UrlEncode(innerString));
            }
            else
            {
				writer.WriteAttributeString("isNull", Boolean.TrueString);
            }
            writer.WriteEndElement();
        }

        #endregion

        #region Conversion

        public static implicit operator string(BinaryString toConvert) {
            // A null wrapper converts to a null string instead of throwing.
            if(toConvert == null)
            {
                return null;
            }

            return toConvert.InnerString;
        }

		public static explicit operator BinaryString(string toConvert)
        {
            return new BinaryString(toConvert);
        }

        #endregion

        #region ToString

        public override string ToString()
        {
            return InnerString;
        }

        public string InnerString
        {
            get
            {
                return innerString;
            }
            set
            {
                innerString = value;
            }
        }

        public string ToXmlSafeString()
        {
            string outStr = ToString();
			
            // Strings that pass the check come back as they are; the rest come back in the
            // prefixed Base64 form that the constructor decodes.
            if(XmlFunctions.ContainsXmlRestrictedCharacters(outStr))
            {
				return BASE64_PREFIX + HttpUtil.Base64Encode(outStr);
            }
            return outStr;
        }

        #endregion
    }
}
