/*
 * Reads a LOM technical requirement from XML into a type, a name and a version range. An element
 * holding orComposite children becomes a list of alternatives, one per child, and the first
 * alternative's values are also copied onto this object. Otherwise the element itself is parsed.
 * In both cases BuildRequirement parses into a fresh object, and the constructor copies its fields
 * across.
 */
using System;
using System.CodeDom;
using System.Collections;
using System.Xml;
using TorsaNor.ScormContentPlayer.Logic;

namespace TorsaNor.ScormContentPlayer.Logic{
	/// <summary>
	/// Represents a LOM requirement.
	/// </summary>
	[Serializable]
	public class TechnicalRequirement {
		private SourcedVocabulary type=new SourcedVocabulary();
		private SourcedVocabulary name=new SourcedVocabulary();
		private string minimumVersion="";
		private string maximumVersion="";
		/// <summary>
		/// Stays an empty array unless orComposite children were found.
		/// </summary>
		private TechnicalRequirement [] orRequirements = new TechnicalRequirement[0];
		public TechnicalRequirement() {
		}

		public TechnicalRequirement(XmlElement elTechnicalRequirement) {
			
			// For example, two orComposite children with minimum versions 6 and 7 give an
			// OrRequirements of length 2 and a MinimumVersion of 6. Index 0 always exists here
			// because the count was checked first.
			if(XmlFunctions.GetImmediateChildrenByName(elTechnicalRequirement,"orComposite").Count > 0) {
				ArrayList lstOrRequirements=XmlFunctions.GetImmediateChildrenByName(elTechnicalRequirement,"orComposite");
				ArrayList lstReqs = new ArrayList();
				foreach(XmlElement elRequirement in lstOrRequirements) {
					TechnicalRequirement req = BuildRequirement(elRequirement);
					lstReqs.Add(req);
				}
				OrRequirements = (lstReqs.ToArray(typeof(TechnicalRequirement)) as TechnicalRequirement[]);
				TechnicalRequirement first = OrRequirements[0];
				Type = first.Type;
				Name = first.Name;
				MinimumVersion = first.MinimumVersion;
				MaximumVersion = first.MaximumVersion;
				// Returns so that the outer element is not also parsed as a single requirement.
				return;
			}
			TechnicalRequirement this_req = BuildRequirement(elTechnicalRequirement);
			Type = this_req.Type;
			Name = this_req.Name;
			MinimumVersion = this_req.MinimumVersion;
			MaximumVersion = this_req.MaximumVersion;
		}

		/// <summary>
		/// Uses no state of this object. Parts missing from the XML keep the defaults of a new
		/// instance: new vocabularies and empty version strings.
		/// </summary>
		private TechnicalRequirement BuildRequirement(XmlElement elTechnicalRequirement) {
			TechnicalRequirement ret = new TechnicalRequirement();
			#region Type Value
			if(XmlFunctions.GetImmediateChildrenByName(elTechnicalRequirement,"type").Count>0) {
				XmlElement elType=(XmlElement)XmlFunctions.GetImmediateChildrenByName(elTechnicalRequirement,"type")[0];
				//its nested in another vocabulary (vocabulary is incorrect in my opinion, but we'll take it)
				if(XmlFunctions.GetImmediateChildrenByName(elType,"vocabulary").Count>0) {
					// A type wrapped in a vocabulary child is read from that child, while a bare
					// type element is read directly; name below works the same way.
					ret.Type=new SourcedVocabulary((XmlElement)XmlFunctions.GetImmediateChildrenByName(elType,"vocabulary")[0]);
				}
				else {
					ret.Type=new SourcedVocabulary(elType);
				}
			}
			#endregion

			#region Name value
			if(XmlFunctions.GetImmediateChildrenByName(elTechnicalRequirement,"name").Count>0) {
				XmlElement elName=(XmlElement)XmlFunctions.GetImmediateChildrenByName(elTechnicalRequirement,"name")[0];
				//its nested in another vocabulary (vocabulary is incorrect in my opinion, but we'll take it)
				if(XmlFunctions.GetImmediateChildrenByName(elName,"vocabulary").Count>0) {
					ret.Name=new SourcedVocabulary((XmlElement)XmlFunctions.GetImmediateChildrenByName(elName,"vocabulary")[0]);
				}
				else {
					ret.Name=new SourcedVocabulary(elName);
				}
			}
			#endregion

			#region MinimumVersion value
			// Either spelling of the tag is accepted, and only the first match is used; maximum
			// version below works the same way.
			ArrayList lstMinVers=XmlFunctions.GetElementsByTagNameList(elTechnicalRequirement,"minimumversion,minimumVersion");

			if(lstMinVers.Count>0) {
				XmlElement elMinVer=(XmlElement)lstMinVers[0];
				ret.MinimumVersion=XmlFunctions.GetElementText(elMinVer);
			}
			#endregion

			#region MaximumVersion value
			ArrayList lstMaxVers=XmlFunctions.GetElementsByTagNameList(elTechnicalRequirement,"maximumversion,maximumVersion");

			if(lstMaxVers.Count>0) {
				XmlElement elMaxVer=(XmlElement)lstMaxVers[0];
				ret.MaximumVersion=XmlFunctions.GetElementText(elMaxVer);
			}
			#endregion
			return ret;
		}
		#region Public Properties

		public SourcedVocabulary Type {
			get { return type;}
			set {type=value;}
		}

		public SourcedVocabulary Name {
			get { return name;}
			set {name=value;}
		}

		public string MinimumVersion {
			get { return minimumVersion;}
			set {minimumVersion=value;}
		}

		public string MaximumVersion {
			get { return maximumVersion;}
			set {maximumVersion=value;}
		}
        public TechnicalRequirement[] OrRequirements {
            get {return orRequirements;}
            set {orRequirements=value;}
        }

        #endregion
	}
}
