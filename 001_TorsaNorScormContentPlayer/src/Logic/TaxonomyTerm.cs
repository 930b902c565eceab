/*
 * Builds a taxonomy term from a metadata taxon element: its id text, its entry as a LangString,
 * and its nested taxon elements as child terms. The constructor calls itself for each child, so
 * the whole tree is read in one pass, and its depth follows the XML nesting.
 */
using System;
using System.CodeDom;
using System.Collections;
using System.Xml;
using TorsaNor.ScormContentPlayer.Logic;

namespace TorsaNor.ScormContentPlayer.Logic{
	/// <summary>
	/// A TaxonomyTerm holds metadata about an 'Taxonomy-Term' found in the 
	/// IMS Metadata or LOM
	/// </summary>
	[Serializable]
	public class TaxonomyTerm {
		private string id="";
		private LangString entry=default(LangString);
		private TaxonomyTerm[] childTaxonomyTerms=new TaxonomyTerm[0];

		public TaxonomyTerm() {
		}

		public TaxonomyTerm(XmlElement elTaxon) {

			#region Id Value
			// Only the first id child is read; without one, id stays empty.
			if(XmlFunctions.GetImmediateChildrenByName(elTaxon,"id").Count>0) {
				XmlElement elID=(XmlElement)XmlFunctions.GetImmediateChildrenByName(elTaxon,"id")[0];
				id=XmlFunctions.GetElementText(elID);
			}
			#endregion
			#region Entry Value
			if(XmlFunctions.GetImmediateChildrenByName(elTaxon,"entry").Count>0) {
				XmlElement elEntry=(XmlElement)XmlFunctions.GetImmediateChildrenByName(elTaxon,"entry")[0];
				Entry=new LangString(elEntry);
			}
			#endregion

			#region TaxonomyTerms -- This must be done last
			// Only immediate taxon children are taken, and deeper ones come in through the
			// recursive call. If there are none, the result is an empty array.
			ArrayList lstTaxons=XmlFunctions.GetImmediateChildrenByName(elTaxon,"taxon");
			ArrayList lstTaxonomyTerms=new ArrayList();

			foreach(XmlElement elTaxonomyTerm in lstTaxons) {
				lstTaxonomyTerms.Add(new TaxonomyTerm(elTaxonomyTerm));
			}

			ChildTaxonomyTerms=(lstTaxonomyTerms.ToArray(typeof(TaxonomyTerm)) as TaxonomyTerm[]);
			#endregion
		}

		#region Public Properties
		public string Id {
			get { return id;}
			set {id=value;}
		}

		public LangString Entry {
			get {return entry;}
			set {entry=value;}
		}

		public TaxonomyTerm [] ChildTaxonomyTerms {
			get {return childTaxonomyTerms;}
			set {childTaxonomyTerms=value;}
		}

		#endregion
	}
}
