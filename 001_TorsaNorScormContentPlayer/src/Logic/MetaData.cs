/*
 * Holds a list of metadata instances and exposes the first one, the default, through read-only
 * forwarding properties. Instances come in through Parse or AddMetadataInstance, which mark each
 * one initialized, store it at the end or, on request, at the front, and pass it to Rollup. With
 * no stored instance the properties read one shared placeholder instead of failing.
 * GetPersistFailures gathers the failures of all stored instances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Encryption;
using TorsaNor.ScormContentPlayer.Util.Streaming;


namespace TorsaNor.ScormContentPlayer.Logic
{
	/// <summary>
	/// Lets XmlSerializer write and read the three listed subclasses where a MetaData is expected.
	/// </summary>
	[Serializable()]
	[XmlInclude(typeof(ScormMetaData))]
	[XmlInclude(typeof(Scorm11MetaData))]
	[XmlInclude(typeof(AiccMetaData))]
	public class MetaData : ScormContentPlayerObject
	{

		/// <summary>
		/// One placeholder shared by all MetaData objects; this class never stores it or marks it
		/// initialized.
		/// </summary>
		private static readonly MetaDataInstance _uninitializedMetadata;
		static MetaData(){
			_uninitializedMetadata = new MetaDataInstance();
		}

		/// <summary>
		/// Parse will add the parsed metadata instance to the default position (index zero) of allMetadata
		/// </summary>
		public void Parse( XmlElement elRoot )
		{
			// The new instance is appended, so it becomes the default only if the list was empty.
			MetaDataInstance analyzedMD = new MetaDataInstance();
			analyzedMD.Parse( elRoot );
			AddMetadataInstance( analyzedMD );
		}

		public void AddMetadataInstance(MetaDataInstance md)
		{
			AddMetadataInstance(md, false);
		}

		/// <summary>
		/// Insertion at the front happens only on request and only when the list already holds an
		/// instance. Example: with [A], AddMetadataInstance(B, true) gives [B, A] and B becomes the
		/// default, while AddMetadataInstance(B) gives [A, B].
		/// </summary>
		public void AddMetadataInstance(MetaDataInstance md, bool setAsDefaultMetadata)
		{
			md.HasBeenInitialized = true;
			if (setAsDefaultMetadata && allMetaData.Count > 0)
			{
				allMetaData.Insert(0, md);
			}
			else
			{
				allMetaData.Add(md);
			}
			Rollup(md);
		}

		/// <summary>
		/// Returns the metaData element that should be accessed for default metadata values on the Meta Data type.
		/// If there is no metadata at this level, returns a placeholder metadata element that will return null values
		/// for all properties, despite the attempt to set one. 
		/// </summary>
		private MetaDataInstance defaultMetadata
		{
			get
			{
				// Falls back to the placeholder when the list is null or empty, so property reads
				// never index an empty list.
				return (allMetaData == null || allMetaData.Count == 0) ? _uninitializedMetadata : allMetaData[0] as MetaDataInstance;
			}
		}

		/// <summary>
		/// This property and those below read index 0 only; later instances are reachable only
		/// through AllMetaData.
		/// </summary>
		public string MetadataXml
		{
			get { return defaultMetadata.MetadataXml; }
		}

		public LangString Title
		{
			get { return defaultMetadata.Title; }
		}

		public LangString Description
		{
			get { return defaultMetadata.Description; }
		}

		public LangString Version
		{
			get { return defaultMetadata.Version; }
		}

		public CatalogEntry[] CatalogEntries
		{
			get { return defaultMetadata.CatalogEntries; }
		}

		public ScormTimeSpan Duration
		{
			get { return defaultMetadata.Duration; }
		}

		public string[] Languages
		{
			get { return defaultMetadata.Languages; }
		}

		public LangString[] Keywords
		{
			get { return defaultMetadata.Keywords; }
		}

		public LangString[] Coverages
		{
			get { return defaultMetadata.Coverages; }
		}

		public SourcedVocabulary Structure
		{
			get { return defaultMetadata.Structure; }
		}

		public SourcedVocabulary AggregationLevel
		{
			get { return defaultMetadata.AggregationLevel; }
		}

		public SourcedVocabulary Status
		{
			get { return defaultMetadata.Status; }
		}

		public Contributor[] Contributors
		{
			get { return defaultMetadata.Contributors; }
		}

		public CatalogEntry[] MetadataCatalogEntries
		{
			get { return defaultMetadata.MetadataCatalogEntries; }
		}

		public Contributor[] MetadataContributors
		{
			get { return defaultMetadata.MetadataContributors; }
		}

		public string[] MetadataSchemas
		{
			get { return defaultMetadata.MetadataSchemas; }
		}

		public string MetadataLanguage
		{
			get { return defaultMetadata.MetadataLanguage; }
		}
		
		public string[] Formats
		{
			get { return defaultMetadata.Formats; }
		}

		public string TechnicalSize
		{
			get { return defaultMetadata.TechnicalSize; }
		}

		public string[] TechnicalLocations
		{
			get { return defaultMetadata.TechnicalLocations; }
		}

		public TechnicalRequirement[] TechnicalRequirements
		{
			get { return defaultMetadata.TechnicalRequirements; }
		}

		public LangString InstallationRemarks
		{
			get { return defaultMetadata.InstallationRemarks; }
		}

		public LangString OtherPlatformRequirements
		{
			get { return defaultMetadata.OtherPlatformRequirements; }
		}

		public SourcedVocabulary[] LearningResourceTypes
		{
			get { return defaultMetadata.LearningResourceTypes; }
		}

		public SourcedVocabulary InteractivityType
		{
			get { return defaultMetadata.InteractivityType; }
		}

		public SourcedVocabulary InteractivityLevel
		{
			get { return defaultMetadata.InteractivityLevel; }
		}

		public SourcedVocabulary SemanticDensity
		{
			get { return defaultMetadata.SemanticDensity; }
		}

		public SourcedVocabulary Difficulty
		{
			get { return defaultMetadata.Difficulty; }
		}

		public SourcedVocabulary[] IntendedEndUserRoles
		{
			get { return defaultMetadata.IntendedEndUserRoles; }
		}

		public SourcedVocabulary[] EducationalContexts
		{
			get { return defaultMetadata.EducationalContexts; }
		}

		public string[] TypicalAgeRanges
		{
			get { return defaultMetadata.TypicalAgeRanges; }
		}

		public string[] EducationalDescriptions
		{
			get { return defaultMetadata.EducationalDescriptions; }
		}

		public string[] EducationalLanguages
		{
			get { return defaultMetadata.EducationalLanguages; }
		}

		public string RightsDescription
		{
			get { return defaultMetadata.RightsDescription; }
		}
		
		public ScormTimeSpan TypicalLearningTime
		{
			get { return defaultMetadata.TypicalLearningTime; }
		}

		public SourcedVocabulary Cost
		{
			get { return defaultMetadata.Cost; }
		}

		public SourcedVocabulary CopyrightAndOtherRestrictions
		{
			get { return defaultMetadata.CopyrightAndOtherRestrictions; }
		}

		public SourcedVocabulary ClassificationPurpose
		{
			get { return defaultMetadata.ClassificationPurpose; }
		}

		public SourcedVocabulary RelationKind
		{
			get { return defaultMetadata.RelationKind; }
		}

		public RelationResource[] RelationResources
		{
			get { return defaultMetadata.RelationResources; }
		}

		public string AnnotationPersonVcard
		{
			get { return defaultMetadata.AnnotationPersonVcard; }
		}

		public ScormTime AnnotationDate
		{
			get { return defaultMetadata.AnnotationDate; }
		}

		public string AnnotationDescription
		{
			get { return defaultMetadata.AnnotationDescription; }
		}

		public LangString ClassificationDescription
		{
			get { return defaultMetadata.ClassificationDescription; }
		}
		
		public LangString[] ClassificationKeywords
		{
			get { return defaultMetadata.ClassificationKeywords; }
		}

		public TaxonomicPath[] TaxonomicPaths
		{
			get { return defaultMetadata.TaxonomicPaths; }
		}
		/// <summary>
		/// With no stored instance this returns the placeholder's flag, which this class never
		/// sets; after any add it returns the default instance's flag.
		/// </summary>
		public bool HasBeenInitialized
		{
			get { return defaultMetadata.HasBeenInitialized; }
		}
		
		
		public XmlElement PackagePropertiesElement
		{
			get { return defaultMetadata.PackagePropertiesElement; }
		}

		public MetaDataInstance[] AllMetaData
		{
			// Returns a new array in list order, default first, or an empty array when the list is
			// null; changing the array does not change the stored list.
			get { return allMetaData == null ? new MetaDataInstance[0] : allMetaData.ToArray(typeof(MetaDataInstance)) as MetaDataInstance[]; }
		}

		/// <summary>
		/// Trims whitespace, then keeps at most length characters; a LangString whose IsNull is
		/// true is left unchanged. Example: "  Introduction  " with length 5 becomes "Intro".
		/// </summary>
		protected static void TrimLangStringToLength(LangString langString, int length, String elementDesc) {
			if( !langString.IsNull ) {
				string trimmed = langString.Text.Trim();
				if( trimmed.Length > length ) {
					trimmed = trimmed.Substring( 0, length );
				}
				langString.Text = trimmed;
			}
		}

		/// <summary>
		/// Joins each instance's failures in list order; the instance count is only a starting
		/// capacity, not a limit.
		/// </summary>
		public override ArrayList GetPersistFailures()
		{
			var failures = new ArrayList(AllMetaData.Length);
			foreach (MetaDataInstance t in AllMetaData)
			{
				failures.AddRange(t.GetPersistFailures());
			}
			return failures;
		}

		/// <summary>
		/// Index 0 is the default instance that every forwarding property reads.
		/// </summary>
		private ArrayList allMetaData = new ArrayList();
	}
}
