/*
 * Holds a named, owned preset of package properties, built either empty or from an XML string. The
 * XML constructor loads the string through XmlSafety and accepts it only when the root element's
 * local name matches one of three names. It then parses that root into a PackageProperties.
 */
using System;
using System.Xml;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic {
    //class defining a package_preset containing information on how to capture, display and inject properties used by a preset
    public class PackagePropertiesPreset {
        private String id;
        public String Id {
            get { return id; }
            set { id = value; }
        }
        private String title;
        public String Title {
            get { return title; }
            set { title = value; }
        }
        private String owner;
        public String Owner {
            get { return owner; }
            set { owner = value; }
        }
        private PackageProperties props;
        public PackageProperties Props {
            get { return props; }
            set { props = value; }
        }
        /// <summary>
        /// Leaves every field null, so callers must set them through the properties.
        /// </summary>
        public PackagePropertiesPreset() {}

        public PackagePropertiesPreset( String preset_id, String title, String created_by, String property_xml, ExternalConfiguration externalConfig )
        {
            var xmldoc = XmlSafety.LoadUntrustedXmlFromString(property_xml);
            // The name is lowercased before each comparison, so a root named "PackageProperties"
            // passes, and LocalName ignores any namespace prefix.
            if ( xmldoc.DocumentElement.LocalName.ToLowerInvariant() == "hstmconfiguration"
                || xmldoc.DocumentElement.LocalName.ToLowerInvariant() == "scormenginepackageproperties"
                || xmldoc.DocumentElement.LocalName.ToLowerInvariant() == "packageproperties")
            {
                XmlElement prop_xml_el = xmldoc.DocumentElement;
                PackageProperties props = new PackageProperties( prop_xml_el, default(LearningStandard), false, externalConfig );
                // Fields are set only when the root name matched, and any other root throws
                // instead.
                this.Id = preset_id;
                this.Title = title;
                this.Owner = created_by;
                this.Props = props;
            } else
                throw new ScormContentPlayerApplicationException("Could not construct PackagePropertiesPreset because the package properties xml is invalid");
        }
    }
}
