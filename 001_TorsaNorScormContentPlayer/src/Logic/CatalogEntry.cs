/*
 * Builds a catalog/entry pair from an XML element by reading the text of its first "catalog" and
 * first "entry" immediate children; afterwards both values are plain get/set properties.
 */
#region

using System;
using System.Xml;

#endregion

namespace TorsaNor.ScormContentPlayer.Logic
{
    [Serializable]
    public class CatalogEntry
    {
        /// <summary>
        /// Both fields start empty rather than null, so the Length checks in IsNull work even when
        /// a child is absent.
        /// </summary>
        private string catalog = "";
        private string entry = "";

        public CatalogEntry()
        {
        }

        /// <summary>
        /// A missing child leaves its field empty, and any further children with the same name are
        /// ignored.
        /// </summary>
        public CatalogEntry(XmlElement elCatalogEntry)
        {
            //Get the Catalog
            if (XmlFunctions.GetImmediateChildrenByName((XmlNode) elCatalogEntry, "catalog").Count > 0)
            {
                var elCatalog = (XmlElement) XmlFunctions.GetImmediateChildrenByName((XmlNode) elCatalogEntry, "catalog")[0];
                catalog = XmlFunctions.GetElementText(elCatalog);
            }

            //Get the Entry
            if (XmlFunctions.GetImmediateChildrenByName((XmlNode) elCatalogEntry, "entry").Count > 0)
            {
                var elEntry = (XmlElement) XmlFunctions.GetImmediateChildrenByName((XmlNode) elCatalogEntry, "entry")[0];
                entry = XmlFunctions.GetElementText(elEntry);
            }
        }

        public string Catalog
        {
            get { return catalog; }
            set { catalog = value; }
        }

        public string Entry
        {
            get { return entry; }
            set { entry = value; }
        }

        /// <summary>
        /// True only when both values are empty, e.g. an element with neither child, or with two
        /// empty ones.
        /// </summary>
        public bool IsNull
        {
            get { return catalog.Length == 0 && entry.Length == 0; }
        }
    }
}
