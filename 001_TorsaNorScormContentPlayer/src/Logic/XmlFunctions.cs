using System;
using System.IO;
using System.Collections;
using System.Xml;
using System.Globalization;
using TorsaNor.ScormContentPlayer.Util;
using System.Web;
using System.Text;
using System.Text.RegularExpressions;

namespace TorsaNor.ScormContentPlayer.Logic 
{
    public class XmlFunctions
    {

        #region site specific functions
        /// <summary>
        /// The parent must occur at most once in the document; if it is absent, parent is null and
        /// the loop throws.
        /// </summary>
        public static string GetFirstNonEmptyChildNodeName(XmlDocument xDoc, string parentNodeName)
        {
            XmlNode parent = GetAtMostOneElementByName(xDoc, parentNodeName);
            
            foreach (XmlNode child in parent.ChildNodes)
            {
                if (! XmlUtils.IsEmptyElement(child))
                    return child.LocalName;
            }
            return null;
        }

        public static string GetChildTextIfNodeExists(XmlDocument xDoc, string parentNodeName, string childNodeName)
        {
            string retString = null;
            
            XmlNode parent = GetAtMostOneElementByName(xDoc, parentNodeName);
            
            if (parent != null &&  HasChildNodeByName(parent, childNodeName))
            {
                retString = GetImmediateChildTextByName(parent,childNodeName);
            }

            return retString;
        }

        //Finds all xml:base attributes
        // of element and parents and prepends
        // each one found to the result
        public static string GetXmlBase(XmlElement elStart)
        {
            StringBuilder sb = new StringBuilder();

            // The walk goes from the element upwards and inserts at the front, so the outermost
            // base ends up first, e.g. "a/" on the parent and "b/" on the child give "a/b/".
            for(XmlElement el = elStart; el != null; el=el.ParentNode as XmlElement)
            {
                if(el.HasAttribute("xml:base" ))
                {
                    string baseUri = el.GetAttribute("xml:base");
                    // Each part gets a trailing slash, so the parts join cleanly.
                    baseUri = CommonFunctions.EnsureTrailingSlash(baseUri);

                    sb.Insert(0, baseUri);
                }
            }
            return sb.ToString();
        }


        public static string GetElementText(XmlElement elParent)
        {
            return elParent.InnerText.Trim();
        }

        /// <summary>
        /// Method is designed to retrieve a node off of any xmlDocument that has a particular name and a particular attribute as well 
        /// as have that attribute with a value of a desired name. An example would be wanting to find a particular category node on a 
        /// category.xml file that has an "id" attribute that has the value ducks: <category id="ducks" /> would be found with this method
        /// provided you passed it the root node of the xml file you are looking for the sub node in along with the node name of the node
        /// you are wanting to find (category) and the attribute you're getting a value off of (id), and the value of that attribute that you're wanting (ducks)
        /// returns an XmlElement after looking through the root node passed in identified by the nodeName(category),attributeName(id) and attribute value(ducks) passed in
        /// this function assumes a uniqueness of categories can be inaccurate, but not right for multiple categories of the same name
        /// </summary>
        /// <param name="rootToSearch">Root node of document type you are searching through this node must have .ChildNodes and .GetElementByTagName defined</param>
        /// <param name="nodeName">Name of node type you are searching for when searching for <category id="ducks" /> *ex would be category passed in</param>
        /// <param name="attributeName">Name of attribute of node you are wanting to look at <category id="ducks" /> *ex would be id passed in</param>
        /// <param name="attributeValue">Value desired of the attribute of the node(category.id) <category id="ducks" /> *ex would be ducks passed in </param>
        /// <returns>returns first node found in passed in root node document to match the attributes and values you passed in, null if not found</returns>
        public static XmlElement FindNodeWithSpecificNameAndAttribute(XmlDocument rootToSearch, string nodeName, string attributeName, string attributeValue)
        {
            XmlNodeList nl = rootToSearch.GetElementsByTagName(nodeName);
            // The search runs backwards, so when several elements match, the last one in document
            // order is returned.
            for (int i = nl.Count - 1; i >= 0; i--)
            {
                //grab next category node child
                XmlElement node = (XmlElement)nl.Item(i);

                //verify node has an id attribute - if so [id="some desired id here"], continue on
                if (node.HasAttribute(attributeName))
                {
                    //get uniqueIdentifier of category node
                    string uniqueIdentifier = node.GetAttribute(attributeName);
                    if (uniqueIdentifier == attributeValue) //uniqueIdentifier == category.ID, return node we found via this id attribute
                        return node;
                }
            }
            return null;
        }
        #endregion


        public static ArrayList GetAllDecendentsByName(XmlNode nd, string name)
        {
            ArrayList decedents = new ArrayList();

            foreach(XmlNode imChild in nd.ChildNodes)
            {
                if(imChild.LocalName == name && !XmlUtils.IsEmptyElement(imChild))
                {
                    decedents.Add(imChild);
                }
                // The recursion continues under a matching node too, so nested matches are all
                // collected in document order.
                decedents.AddRange(GetAllDecendentsByName(imChild, name));
            }
            return decedents;
        }

        public static XmlNode GetAtMostOneImmediateChildByName(XmlNode node, string name)
        {
            // Empty elements are counted here, so an empty duplicate still triggers the exception.
            ArrayList al = GetImmediateChildrenByName(node, name, true);
            if(al.Count == 0)
                return null;
            if(al.Count > 1)
                throw new System.IO.InvalidDataException("Expected one child; found " + al.Count);
            return (XmlNode)al[0];
        }

        public static XmlNode GetExactlyOneImmediateChildByName(XmlNode node, string name)
        {
            XmlNode child = GetAtMostOneImmediateChildByName(node, name);
            if(child == null)
                throw new System.IO.InvalidDataException("Expected one child, found 0");
            return child;
        }
        public static ArrayList GetImmediateChildrenByName(XmlNode nd, string name)
        {
            return GetImmediateChildrenByName(nd, name, false);
        }
        /// <summary>
        /// Matching is on LocalName, so any namespace prefix is ignored.
        /// </summary>
        public static ArrayList GetImmediateChildrenByName(XmlNode nd, string name, bool returnEmptyElements)
        {
            ArrayList childList = new ArrayList();

            foreach(XmlNode imChild in nd.ChildNodes)
            {
                if(imChild.LocalName == name)
                {
                    if(!XmlUtils.IsEmptyElement(imChild) || returnEmptyElements)
                    {
                        childList.Add(imChild);
                    }
                }
            }
            return childList;
        }

      
        public static XmlElement GetImmediateChildByName(XmlNode nd, string name, bool returnEmptyElements)
        {
            foreach(XmlNode imChild in nd.ChildNodes)
            {
                if (imChild.LocalName == name)
                {
                    if (returnEmptyElements ||
                        !XmlUtils.IsEmptyElement(imChild))
                    {
                        return (XmlElement) imChild;
                    }
                }
            }
            return null;
        }

        public static XmlElement GetImmediateChildByName( XmlNode nd, string name, string namespacePrefix,bool returnEmptyElements)
        {
            foreach(XmlNode imChild in nd.ChildNodes)
            {
                // Unlike the other overloads, this one matches the prefixed name exactly, so the
                // same element under another prefix is not found.
                if(imChild.Name == namespacePrefix + ":" + name)
                {
                    if(returnEmptyElements ||
                        !XmlUtils.IsEmptyElement(imChild))
                    {
                        return (XmlElement)imChild;
                    }
                }
            }
            return null;
        }

        public static XmlElement GetImmediateChildByName(XmlNode nd, string name)
        {
            return GetImmediateChildByName(nd, name, false);
        }

        public static string GetImmediateChildTextByName(XmlNode nd, string name)
        {
            XmlElement child = GetImmediateChildByName(nd, name);
            if (child != null)
            {
                return GetElementText(child);
            }
            return null;
        }

        /// <summary>
        /// This method will take in a file system path for an xml document (with XML having a root node named firstNodeTag) 
        /// and try to do two things to load it into an xml doc...(1) if the file path is off, this will attempt to extract the 
        /// xml document from the base directory listed in the xmlDocumentFilePath to load it (2) when one or the other happens, 
        /// this will look in the file for an xml document with node firstNodeTag being the name of the root node and load that 
        /// doc from it's content...throws an error if it can't find this document in any of these ways :
        /// </summary>
        /// <param name="xmlDocumentFilePath">path to physical file location of the xml document mentioned in manifest for metadata</param>
        /// <param name="firstNodeTag">name of Xml Document Node that is root in document to be returned</param>
        /// <returns></returns>
        public static XmlDocument LoadPotentiallyDifficultXMLDoc(string xmlDocumentFilePath, string firstNodeTag)
        {
            ArrayList tagsToMatch = new ArrayList();
            tagsToMatch.Add(firstNodeTag);
            return(LoadPotentiallyDifficultXMLDoc(xmlDocumentFilePath,tagsToMatch));
        }

        public static XmlDocument LoadPotentiallyDifficultXMLDoc(string xmlDocumentFilePath, ArrayList possibleFirstNodeTags)
        {
            //strip file:/// prefix
            if(xmlDocumentFilePath.ToLowerInvariant().StartsWith("file:///")){
                xmlDocumentFilePath = xmlDocumentFilePath.Substring("file:///".Length,xmlDocumentFilePath.Length-"file:///".Length);
            }

            //check for alternate slashes
            xmlDocumentFilePath = xmlDocumentFilePath.Replace("\\","/");

            //try contained in Zip
            XmlDocument doc = LoadIfWithinZip(xmlDocumentFilePath);
            // Paths that reach into a zip archive are tried first, before any plain file load.
            if (doc != null)
            {
                return doc;
            }

            //load as file
            try
            {
                doc = XmlSafety.LoadUntrustedXml(xmlDocumentFilePath);
                return doc;
            }
            catch (Exception e)
            {

                //Couldnt load as file, try to load as xml in string
                string potentialXMLString = "";

                //Get File
                try
                {
                    if (xmlDocumentFilePath.ToLowerInvariant().StartsWith("http"))
                    {
						potentialXMLString = HttpUtilities.GetFileContentsViaHttp( xmlDocumentFilePath );
                    }
                    else
                    {
                        using (StreamReader sr = new StreamReader(xmlDocumentFilePath))
                        {
                            potentialXMLString = sr.ReadToEnd();
                            sr.Close();
                        }
                    }
                }
                catch (Exception tryToReadMetadataFileAsFileError)
                {
                    throw new System.IO.FileNotFoundException(
                        "XMLDoc at following location could not be found: "+HttpUtilities.GetRedactedPath(xmlDocumentFilePath),
                        tryToReadMetadataFileAsFileError
                        );
                }
                
                int metaDataNodeIndex = -1;

                for(int i = 0; (metaDataNodeIndex < 0) && i<possibleFirstNodeTags.Count; i++)
                {
                    //Find first node to match tagName to something
                    Regex r = new Regex("<\\w*"+possibleFirstNodeTags[i]);
                    Match m = r.Match(potentialXMLString);
                    if (m.Success)
                    {
                        metaDataNodeIndex = m.Index;
                    }
                }

                if (metaDataNodeIndex < 0)
                {
                    throw new ManifestFormatException("No matching opening tag was found in the XML document");
                }

                //cut off anything before the metadataNode
                potentialXMLString = potentialXMLString.Substring(metaDataNodeIndex);

                //now we have the correct node, hopefully, so we should be set for parsing as doc
                try
                {
                    doc = XmlSafety.LoadUntrustedXmlFromString(potentialXMLString);
                }
                catch(Exception)
                {
                    // If the trimmed text also fails to parse, the first load exception is
                    // rethrown so the caller sees the original cause.
                    throw(e);
                }

                return doc;

            }
        }//end of try load as xml as file as xml in string catch sequence

        
        private static XmlDocument LoadIfWithinZip(string zipFileAndContentPath)
        {
            //root URIs are not zip files
            if (zipFileAndContentPath.ToLowerInvariant().StartsWith("http"))
            {
                return null;
            }

            //probably not within a zip
            if (File.Exists(zipFileAndContentPath))
                return null;

            //work backwards to find containing zip file
            string curPath = zipFileAndContentPath;
            
            // The loop drops the last path segment on each pass until it reaches an existing file,
            // which is taken to be the zip.
            while (! String.IsNullOrEmpty(curPath))
            {
                if (File.Exists(curPath))
                {
                    break;
                }

                curPath = ZipFunctions.GetParentPath(curPath);
                
            }

            if (File.Exists(curPath))
            {
                // The "+1" skips the separator between the zip path and the entry path.
                return LoadFromWithinZip(curPath, zipFileAndContentPath.Substring(curPath.Length+1));
            }

            //couldt find containing zip file
            return null;
        }

        /// <summary>
        /// Loads xml from within a zip file, assuming / file in path
        /// </summary>
        /// <param name="zipPath"></param>
        /// <param name="xmlPath"></param>
        /// <returns></returns>
        private static XmlDocument LoadFromWithinZip(string zipPath, string xmlPath)
        {

            //try to ensure / file path as opposed to \ file path
            if (xmlPath.Contains("\\") && !(xmlPath.Contains("/")))
            {
                xmlPath = xmlPath.Replace('\\', '/');
            }

            using(Stream content = ZipFunctions.GetZipEntryStream(zipPath, xmlPath))
            {
                return XmlSafety.LoadUntrustedXml(content);
            }
        }

        public static ArrayList GetElementsByTagNameList(XmlElement el, string possibleTagNames)
        {
            string[] tagArray = possibleTagNames.Split(',');
            ArrayList childrenNodes = null;
            for(int i = 0; i < tagArray.Length; ++i)
            {
                childrenNodes = GetImmediateChildrenByName(el, tagArray[i].Trim());
                // The names are tried in order, and the first one with non-empty children wins. If
                // none match, the empty list from the last try is returned.
                if(childrenNodes.Count > 0)
                    break;
            }

            return childrenNodes;
        }
        public static bool HasChildNodeByName(XmlNode nd, string name)
        {
            {
                foreach(XmlNode imChild in nd.ChildNodes)
                {
                    if(imChild.LocalName == name)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public static bool ContainsXmlRestrictedCharacters(string test)
        {
            if (test == null || test.Length == 0)
                return false;
            else
            {
                for (int i = 0; i < test.Length; i++)
                {
                    char c = test[i];
                    int num = (int)c;

                    // These are the control characters other than tab, line feed and carriage
                    // return, plus 0x7F to 0x9F except 0x85.
                    if ((num >= 0 && num <= 0x8) ||
                        (num == 0x0b || num == 0x0c) ||
                        (num >= 0x0e && num <= 0x1F) ||
                        (num >= 0x7f && num <= 0x84) ||
                        (num >= 0x86 && num <= 0x9f)
                    )
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public static XmlNode GetAtMostOneElementByName(XmlDocument doc, string name)
        {
            // This searches the whole document, not just the children, and more than one match
            // throws.
            XmlNodeList nodes = doc.GetElementsByTagName(name);
            if(nodes.Count == 0)
                return null;
            else if(nodes.Count == 1)
                return nodes.Item(0);
            else
                throw new InvalidDataException("Expected at most 1 child; found " + nodes.Count);
        }

        public static int GetIntAttribute(XmlElement el, string attr)
        {
            if(el.HasAttribute(attr))
            {
                return int.Parse(CommonFunctions.CollapseWhitespace(el.GetAttribute(attr)));
            }
            // MinValue marks an absent attribute; a present but malformed value throws from Parse
            // instead.
            return int.MinValue;
        }

        public static long GetLongAttribute(XmlElement el, string attr)
        {
            if(el.HasAttribute(attr))
            {
                return long.Parse(CommonFunctions.CollapseWhitespace(el.GetAttribute(attr)));
            }
            return long.MinValue;
        }

        public static Double GetDoubleAttribute(XmlElement el, string attr)
        {
            if(el.HasAttribute(attr))
            {
                // The invariant culture makes "1.5" parse the same way on every server locale.
                return double.Parse(CommonFunctions.CollapseWhitespace(el.GetAttribute(attr)), NumberFormatInfo.InvariantInfo);
            }
            return Double.MinValue;
        }

        public static string GetStringAttribute(XmlElement el, string attr)
        {
            if(el.HasAttribute(attr))
            {
                return el.GetAttribute(attr);
            }
            return null;
        }

        public static string GetCollapsableStringAttribute(XmlElement el, string attr)
        {
            return CommonFunctions.CollapseWhitespace(XmlFunctions.GetStringAttribute(el, attr));
        }

        public static string GetIdentifierStringAttribute(XmlElement el, string attr)
        {
            return CommonFunctions.CollapseWhitespace(HttpUtility.UrlDecode(XmlFunctions.GetStringAttribute(el, attr)));
        }

        public static DateTime GetDateTimeAttribute(XmlElement el, string attr)
        {
            DateTime dt = NullConstants.NullDateTime;
            if(el.HasAttribute(attr))
            {
                string temp = CommonFunctions.CollapseWhitespace(el.GetAttribute(attr));

                // An attribute that is blank after collapsing keeps the null date instead of
                // failing to parse.
                if (temp.Length > 0)
                {
                    dt = ParserUtil.GetDateTimeFromString(temp, false);
                }   

            }
            return dt;
        }

        public static bool GetBooleanAttribute(XmlElement el, string attr)
        {
            string str = CommonFunctions.CollapseWhitespace(el.GetAttribute(attr));
            // Anything starting with "t" counts as true, e.g. "True" or "test", and so does "1". A
            // missing attribute reads as false.
            return str.ToLowerInvariant().StartsWith("t") || str == "1";
        }

        public static XmlElement CreateElementWithChild(XmlDocument doc, string name, object value)
        {
            XmlElement el = doc.CreateElement(name);
            if(value == null)
                return el;
            else if(value.GetType() == typeof(System.String))
                el.InnerText = (string)value;
            else if(value.GetType() == typeof(System.Xml.XmlElement))
                el.AppendChild((XmlElement)value);
            return el;
        }
    }
}
