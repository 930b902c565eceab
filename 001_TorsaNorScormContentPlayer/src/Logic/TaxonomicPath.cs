using System;
using System.Xml;
using System.Collections;
using TorsaNor.ScormContentPlayer.Logic;

namespace TorsaNor.ScormContentPlayer.Logic
{
	[Serializable]
	public class TaxonomicPath
	{
		/// <summary>The Source for this Taxonomy</summary>
		private LangString source = new LangString();
		
		/// <summary>The terms contained in this taxonomy</summary>
		private TaxonomyTerm[] taxonomyTerms = new TaxonomyTerm[0];

		/// <summary>
		/// Default Constructor
		/// </summary>
		public TaxonomicPath() {}

		/// <summary>
		/// Constructor to initialize from an XML node
		/// </summary>
		/// <param name="elTaxonPath">The XML node from which to initialize</param>
		public TaxonomicPath(XmlElement elTaxonPath) 
		{
			XmlElement sourceEl;
			// Only the first source element is used. Without one, source stays an empty
			// LangString.
			if (XmlFunctions.GetImmediateChildrenByName(elTaxonPath, "source").Count > 0)
			{
				sourceEl = (XmlElement)XmlFunctions.GetImmediateChildrenByName(elTaxonPath, "source")[0];
				this.source = new LangString(sourceEl);
			}

			ArrayList taxons = XmlFunctions.GetImmediateChildrenByName(elTaxonPath, "taxon");
			ArrayList tax = new ArrayList();
			foreach (XmlElement taxon in taxons) 
			{
				TaxonomyTerm taxonTerm =  new TaxonomyTerm(taxon);
				tax.Add(taxonTerm);
			}
			// Terms keep their document order. With no taxon elements this is an empty array,
			// never null.
			this.TaxonomyTerms = tax.ToArray(typeof(TaxonomyTerm)) as TaxonomyTerm[];
		}

		public LangString Source 
		{
			get{ return this.source; }
			set{ this.source = value; }
		}

		public TaxonomyTerm[] TaxonomyTerms
		{
			get{ return this.taxonomyTerms; }
			set{ this.taxonomyTerms = value; }
		}
	}
}
