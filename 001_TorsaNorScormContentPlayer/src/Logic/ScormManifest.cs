using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Helpers;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Streaming;


namespace TorsaNor.ScormContentPlayer.Logic
{	
	/// <summary>
	/// ScormManifest extends the Manifest confirming the contract of the base class with additional storage
	/// to handle the legacy SCORM Manifest format.
	/// </summary>
	[Serializable]
	public class ScormManifest : Manifest
	{
		internal ArrayList CyclicResources = new ArrayList();
		private string identifier = "";
		private SortedList subManifests = new SortedList();
		private SortedList referencableSequencingData = new SortedList();
		internal SortedList resources = new SortedList();
		private ArrayList organizations = new ArrayList();
		private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(ScormManifest));

		/// <summary>
		/// Constructor
		/// </summary>
		public ScormManifest()
		{			
		}

		/// <summary>
		/// This constructor parses a manifest file at the given path.  The manifest file and
		/// its associated file are then validated to be compatible with the play engine and
		/// brought into a local structure.
		/// </summary>
		/// <param name="manifestPath">The path to the SCORM 2004 Manifest.</param>
		public ScormManifest(ManifestPath manifestPath, LearningStandard manifestType, ExternalConfiguration externalConfig)
			 : base(manifestPath)
		{
			LearningStandard = manifestType;

			BaseLocation = CommonFunctions.RemoveTrailingFilename(ManifestFilePath);
			string filename = Path.GetFileName(ManifestFilePath);
			// Only the text before the first dot is kept, so "imsmanifest.xml" gives "imsmanifest"
			// and "a.b.xml" gives "a".
			string[] tokens = filename.Split(new char[] { '.' });
			ManifestName = tokens[0];

			// Get a hash of the Manifest here.
			CalculateHash(ManifestFilePath); 	

			XmlNode manifest = null;
			XmlDocument document = null;
			try
			{
				// The load failure is rethrown as a ManifestFormatException, so callers only ever
				// see that type, with the file path and the underlying message.
				document = XmlFunctions.LoadPotentiallyDifficultXMLDoc(ManifestFilePath, "manifest");
				manifest = document; 
			}
			catch (Exception e)
			{
				throw new ManifestFormatException("Error opening file. Could not load manifest from-" 
					+ ManifestFilePath + " Possible causes of this problem include a bad file location or an " 
					+ "invalid XML document (check for unencoded special XML characters such as & > <). The " 
					+ "specific error message is: " + e.Message);
			}

			// Check that the node we found is the manifest document. Yes, this is a hack, 
			// but it seems that sometimes the root node could be a 'metadata' node.  We want the manifest,
			// but this odd behavior is a result of schema DTD and XSD signatures.
			if (manifest.LocalName.ToLowerInvariant() != "manifest")
			{
				manifest = manifest.FirstChild;
			}
			while (manifest != null 
				&& (manifest.LocalName.ToLowerInvariant() != "manifest" || !(manifest is XmlElement)))
			{
				manifest = manifest.NextSibling;
			}

			// This is reached when no sibling at that level is a manifest element. A nested
			// manifest deeper down is never searched for.
			if (manifest == null)
			{
				throw new ManifestFormatException("The manifest is malformed, " 
					+ "manifest node not found. Are you sure you selected the 'imsmanifest.xml' file?");
			}

			// A missing trailing slash on xml:base only adds a warning. Parsing continues with the
			// value unchanged.
			CheckXmlBaseForTrailingSlash((XmlElement)manifest);

			// Take into account the top level manifest now or it won't be there.
			ParseManifestElement((XmlElement)manifest);

			// Parse metadata.
			if (MetaData.PackagePropertiesElement != null)
			{
				try
				{
					// A ManifestFormatException here is turned into a warning, and
					// PackageProperties then keeps its earlier value. Any other exception escapes
					// the constructor.
					PackageProperties = new PackageProperties(MetaData.PackagePropertiesElement, LearningStandard,
						IsSingleSco(), externalConfig);
					Rollup(PackageProperties);
				}
				catch (ManifestFormatException e)
				{
					AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.CantReadPackagePropertiesMetadataError), e.Message));
				}
			}
			else
			{
				PackageProperties = new PackageProperties(LearningStandard, IsSingleSco(), externalConfig);
			}

			// The check runs against the collections built by ParseManifestElement, so it sees the
			// default and alternate organizations as well as all resources.
			CheckForDuplicateIdentifiers();	
			
			// Aggregations cannot have an identifierref
			if (manifestType.Value != LearningStandardValue.AICC && manifestType.Value != LearningStandardValue.SCORM_11 
				&& manifestType.Value != LearningStandardValue.SCORM_12)
			{
				CheckForAggregateIdentRef(this.Aggregations);
			}

			// Throw a warning if any resources in the manifest have SSP considerations
			// and SSP is not enabled.
			bool sspEnabled = TorsaNor.ScormContentPlayer.Logic.Configuration.ConfigurationManager.GetSystemSettings().SSPEnabled;
			if(!sspEnabled)
			{
				// Only one SSP warning is added, however many resources declare buckets.
				foreach(Resource resource in this.Resources)
				{
					if(resource.SSPBuckets.Length > 0)
					{
						AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.SSPNotSupportedError)));
						break;
					}
				}
			}

			// Schema validation runs last and only when configured. Its findings are added as
			// warnings and never stop the import.
			if (externalConfig.Settings.ValidateManifestsUsingXsd && document != null)
			{
				ValidateAgainstSchemas(manifestType, externalConfig, document);
			}

		}

		/// <summary>
		/// Constructor to parse a sub-manifest xml node to extract the resources from it.
		/// </summary>
		/// <param name="elManifest">The xml node representation of the FirstChild of the manifest.</param>
		/// <param name="baseLocation">Path to the manifest file.</param>
		private ScormManifest(XmlElement elManifest, string baseLocation)
		{
			// Sub-manifests get no learning standard, hash or package properties of their own.
			// Only their base location and element contents are used.
			BaseLocation = baseLocation;
			ParseManifestElement(elManifest);
		}

        private void ValidateAgainstSchemas(LearningStandard learningStandard, ExternalConfiguration externalConfig, 
                                XmlDocument manifest)
        {
            // Only support 1.2 and 2004 at this point since the schemas are included in the source. 
            if (!learningStandard.Value.Equals(LearningStandardValue.SCORM_12) &&
                !learningStandard.Value.Equals(LearningStandardValue.SCORM_2004_2ND_EDITION) &&
                !learningStandard.Value.Equals(LearningStandardValue.SCORM_2004_3RD_EDITION) &&
                !learningStandard.Value.Equals(LearningStandardValue.SCORM_2004_4TH_EDITION)
               )
            {
                return;
            }

            if (learningStandard.Value.Equals((LearningStandardValue.SCORM_12)))
            {
                // Remove all nodes which somehow mysteriously made it into 1.2 manifests.  Can't
                // be sure what these would really do, so removing before we validate.
                XmlNodeList nodesToRemove = manifest.GetElementsByTagName("lom");
                for (int i = nodesToRemove.Count - 1; i >= 0; i--)
                {
                    XmlNode nodeToRemove = nodesToRemove[i];
                    nodeToRemove.ParentNode.RemoveChild(nodeToRemove);
                }

            }

            string schemaBasePath = "TorsaNor.ScormContentPlayer.Logic.XSDs."
               + learningStandard.Value.ToString();

            string assemblyToBaseOn = "TorsaNor.Engine";

            string infoJsonString = ResourceUtil.GetResourceFileText(assemblyToBaseOn, schemaBasePath + ".info.json");
            
            // This lookup and deserialization sit outside the try below, so a missing or
            // unreadable info.json escapes the method instead of becoming a warning.
            SchemaImportInfo info = (SchemaImportInfo)JsonConverterHelper.DefaultInstance.DeserializeJSON(infoJsonString, typeof(SchemaImportInfo));

            try
            {
                IDictionary<string, string> schemaDocs = new Dictionary<string, string>();

                // The document is taken as a string only after the lom removal above, so the
                // removed nodes are never validated.
                String manifestAsString = manifest.OuterXml;

                // Add all schemas the manifest usages to the set of schemas to load.
                List<string> schemasToLoad = new List<string>();

                foreach (string includedManifestSchema in info.manifestSchemaImport)
                {
                    schemasToLoad.Add(includedManifestSchema);
                }

                foreach (string includedMetadataSchema in info.metadataSchemaImport)
                {
                    schemasToLoad.Add(includedMetadataSchema);
                }

                // Load all the schemas mentioned in the manifest.
                foreach (string schemaFile in schemasToLoad)
                {

					using (InputStream schemaStream = ResourceUtil.GetResourceFileStream(assemblyToBaseOn, schemaBasePath + "." + schemaFile))
					{
						try
						{
							// A schema that fails to load is skipped with a warning. Validation
							// still goes ahead with the schemas that did load.
							XmlDocument curSchemaDoc = XmlSafety.LoadUntrustedXml(schemaStream);
							string curSchemaAsString = curSchemaDoc.OuterXml;
							// Dictionary.Add throws on a repeated file name. The inner catch turns
							// that into a schema-loading warning.
							schemaDocs.Add(schemaFile, curSchemaAsString);
						}
						catch (Exception e)
						{
							string warning = Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.SchemaLoadingError), schemaFile, e.Message);
							ParserWarnings.Add(warning);
							Logger.Warning(warning, e);
						}
					}
                    
                }

                XmlXsdValidator validator = new XmlXsdValidator(schemaDocs);

                validator.IsDocumentValid(manifestAsString);

                ParserWarnings.AddRange(validator.SchemaErrors);
                ParserWarnings.AddRange(validator.XmlErrors);

            }
            catch (Exception e)
            {
                // Any failure while validating becomes a single warning with the exception
                // message. The manifest is still accepted.
                string warning = ImportHelper.GetError(ErrorCodes.XmlLoadingError) + e.Message;
                ParserWarnings.Add(warning);
                Logger.Warning(warning, e);
            }
        }

        /// <summary>
        /// Parse a manifest xml node.
        /// </summary>
        /// <param name="elManifest">The xml node representation of the FirstChild of the manifest.</param>
        private void ParseManifestElement(XmlElement elManifest)
		{	
            // Setup Variables.
            XmlNode resources = null; //The resources in the file
            XmlNode metadata = null; //The metadata node if it exists.
            XmlElement organizations = null;
            ArrayList submanifestlist = new ArrayList();
            XmlNode sequencingCollectionNode = null;
			
			// For 1.2 as for 2004, the identifier is a required attribute but may 
			// not be specified in error. 
			if (elManifest.HasAttribute("identifier"))
			{
				Identifier = XmlFunctions.GetIdentifierStringAttribute(elManifest, 
					"identifier");
			}
			else
			{
				AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.ScormManifestMissingIdentifier)));
			}

            // Parse the elements based on their localname which guarantees to give us the element name-minus any prefix
            // such as 'ims:' or 'imscp:'.
            foreach (XmlNode curNode in elManifest.ChildNodes)
            {
                // LocalName drops any prefix, so "imscp:resources" also matches "resources". If an
                // element appears more than once, the last one wins, except for manifest elements,
                // which are all collected.
                switch (curNode.LocalName.ToLowerInvariant())
                {
                    case "resources":
                        resources = curNode;
                        break;
                    case "metadata":
                        metadata = curNode;
                        break;
                    case "organizations":
                        organizations = (XmlElement)curNode;
                        break;
                    case "manifest":
                        submanifestlist.Add(curNode);
                        break;
                    case "sequencingcollection":
                        sequencingCollectionNode = curNode;
                        break;
                    case "imsss:sequencingcollection":
                        sequencingCollectionNode = curNode;
                        break;
                }
            }

            // Resources are the only required child. A missing organizations or metadata element
            // only adds a warning.
            if (resources == null)
			{
				throw new ManifestFormatException("The manifest is malformed, " 
					+ "resources node not found.");
			}

			if (organizations == null)
			{
				AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.ManifestMalformedError), 
					"organizations"));
			}				
            
            
            if (metadata != null)
			{
                // Package-level metadata is parsed only when that metadata level is enabled. When
                // it is disabled, MetaData is left as it was.
                if (Integration.Implementation.IsManifestMetaDataParsingLevelEnabled(MetaDataLevelValue.PACKAGE))
                {
                    MetaData = new ScormMetaData((XmlElement)metadata, BaseLocation, ManifestUrlParameters);
                    Rollup(MetaData, "Manifest Level Metadata");
                }
            }
            else if (LearningStandard.IsScorm2004())
			{
				AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.ManifestMalformedError), 
					"metadata"));
			}
			
            // Check for sub-manifests
			if (submanifestlist.Count > 0)
			{
				AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.ManifestUsesSubmanifestsError)));
				foreach (XmlElement elSubmanifest in submanifestlist)
				{	
					// A nested manifest is parsed recursively through the private constructor,
					// with the same base location. Its own nested manifests are handled in that
					// nested call.
					ScormManifest subman = new ScormManifest(elSubmanifest, BaseLocation);

					// When two sub-manifests share an identifier, including two that both lack one
					// and so keep the empty default, a warning is added and only the first is listed.
					if (this.subManifests.ContainsKey(subman.Identifier))
					{
						AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.ScormManifestDuplicateIdentifiersError), subman.Identifier));
					}
					else
					{
						this.subManifests.Add(subman.Identifier, subman);
					}
					Rollup(subman, "Submanifest '" + subman.Identifier + "'");

					// Roll up submanifests' resources into this manifest's resources
					foreach (Resource subResource in subman.resources.Values)
					{
						// On an identifier clash, the resource already here wins and a warning is
						// added. Sub-manifest resources are rolled up before this manifest's own
						// resources are read below.
						if (!this.resources.ContainsKey(subResource.Identifier))
						{
							this.resources.Add(subResource.Identifier, subResource);
						}
						else
						{
							AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.ResourcesUseSameIdentifierError), 
								subResource.Identifier));
						}
					}

					// Roll up submanifests' sequencing collections into this manifest's sequencing collections
					foreach (XmlElement resource in XmlFunctions.GetImmediateChildrenByName(resources, "resource"))
					{
						foreach (SequencingData testData in subman.referencableSequencingData.Values)
						{
							if (!this.referencableSequencingData.ContainsKey(testData.Identifier))
							{
								this.referencableSequencingData.Add(testData.Identifier, testData);
							}
							else
							{
                                AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.SequencingCollectionsUseSameIdentifierError)));
							}
						}
					}
				}
			}

            bool resourceApologySet = false;
            // The xml:base check applies to the resources container as well as to each resource
            // inside it.
            CheckXmlBaseForTrailingSlash((XmlElement)resources);
            foreach (XmlElement elResource in XmlFunctions.GetImmediateChildrenByName(resources, "resource"))
			{	
                if (!resourceApologySet)
                {
                    // The attribute checks are case-sensitive. scormType in a 1.2 manifest, or
                    // scormtype in a 2004 manifest, suggests the package was written for the other
                    // version.
                    if (this.LearningStandard.Value == LearningStandardValue.SCORM_12)
                    {
                        if (elResource.HasAttribute("adlcp:scormType") || 
						    elResource.HasAttribute("scormType"))
						{
							AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.ManifestIs12ButMayBeIntendedFor2004Error)));
                            //Only warn this once per manifest file.
                            resourceApologySet = true;
						}
                    }
                    else if (this.LearningStandard.IsScorm2004())
				    {
					    if (elResource.HasAttribute("adlcp:scormtype") || 
						    elResource.HasAttribute("scormtype"))
						{
							AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.ManifestIs2004ButMayBeIntendedFor12Error)));
						    //Only warn this once per manifest file.
                            resourceApologySet = true;
                        }
				    }
                }
				
				CheckXmlBaseForTrailingSlash(elResource);
				Resource res = new Resource(elResource, this);

				// A repeated resource identifier replaces the earlier entry with this later one,
				// then warns.
				if (this.resources.ContainsKey(res.Identifier))
				{
					this.resources[res.Identifier] = res;
                    AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.ScormManifestIdenticalResourcesError), res.Identifier));
				}
				else
				{
					this.resources.Add(res.Identifier, res);
				}
			}
			
            // Check the referenced dependencies before we check the dependencies
            // so that we can catch the referenced file errors
			foreach (Resource r in Resources)
			{
				r.CheckReferencedDependencies();

				ScormFile[] files = r.Files;
				foreach (ScormFile file in files)
				{
					Rollup(file, "Resource '" + r.Identifier + "' File '" + file.Href + "'");
				}

				Rollup(r, "Resource '" + r.Identifier + "'");
				
			}

            // Check for and spew cyclic dependencies
			if (CyclicResources.Count > 0)
			{
				StringBuilder buf = new StringBuilder();
				bool first = true;
				// The cyclic identifiers are sorted so the warning text stays the same whatever
				// order they were found in, for example "a, b, c".
				CyclicResources.Sort();
				foreach (string cyc in CyclicResources)
				{
					if (!first)
					{
						buf.Append(", ");
					}
					buf.Append(cyc);
					first = false;
				}
				AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.ScormManifestCircularResourcesError), buf.ToString()));
			}

			// Sequencing collections must be parsed before the organizations, which are given
			// referencableSequencingData to resolve their references.
			if (sequencingCollectionNode != null)
			{
                foreach (XmlElement elSeq in XmlFunctions.GetImmediateChildrenByName(sequencingCollectionNode, "sequencing"))
                {
                    SequencingData sr  = new SequencingData(elSeq, null, null, SequencingDataOrigin.SEQUENCING_COLLECTION);
                    if (this.referencableSequencingData.ContainsKey(sr.Identifier))
                    {
						// The later sequencing entry replaces the earlier one with the same
						// identifier.
						this.referencableSequencingData[sr.Identifier] = sr;
						AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.ScormManifestIdenticalSequencingCollectionsError)));
                    }
                    else
                    {
                        this.referencableSequencingData.Add(sr.Identifier, sr);
                    }
                    Rollup(sr, "Sequencing Collection '" + sr.Identifier + "'");
                }
            }
            
			if (organizations != null)
			{
				foreach (XmlElement elOrganization in XmlFunctions.GetImmediateChildrenByName(organizations, "organization"))
				{	
					Item organization = new Item(elOrganization, BaseLocation, referencableSequencingData, this);
					Rollup(organization);
					this.organizations.Add(organization);
				}
			}

			Item defaultOrganization = null;

			if (this.organizations.Count > 0)
			{
			
				// When the default attribute names no organization, the first one is used. If
				// several organizations share the identifier, the last match wins.
				if (organizations != null && organizations.HasAttribute("default"))
				{
					string defaultValue = XmlFunctions.GetIdentifierStringAttribute(organizations, 
										"default");
					foreach (Item org in this.organizations)
					{
						if (org.Identifier == defaultValue)
						{
							defaultOrganization = org;
						}
					}
					if (defaultOrganization == null)
					{
						AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.ScormManifestDefaultOrgDoesntExist), defaultValue));
						defaultOrganization = (Item)this.organizations[0];
					}
				
				}
				else
				{
					defaultOrganization = (Item)this.organizations[0];
				}

				// The global-to-system flags come only from the default organization, and only for
				// SCORM 2004.
				if (this.LearningStandard.IsScorm2004())
				{
					ObjectivesGlobalToSystem = defaultOrganization.ObjectivesGlobalToSystem;
					SharedDataGlobalToSystem = defaultOrganization.SharedDataGlobalToSystem;
				}
			
			
				this.DefaultOrganization = new ScormLearningObject(defaultOrganization, this.resources, referencableSequencingData,
					subManifests);

				Rollup(DefaultOrganization);
			}
			else
			{
				// With no organizations, the first SCO becomes the launch point. Failing that, the
				// first asset with a non-empty href does. If there is neither, there is nothing to
				// launch and a warning is added.
				if (Resources.Length > 0)
				{
					bool containsSco = false;
					foreach (Resource resource in Resources)
					{
						if (resource.ScormType.Value == ScormTypeValue.SCO)
						{
							DefaultOrganization = new ScormLearningObject(resource);
							containsSco = true;
							break;
						}
					}

					if (!containsSco)
					{
						bool containsAsset = false;
						foreach (Resource resource in Resources)
						{
							if (resource.ScormType.Value == ScormTypeValue.ASSET && resource.Href != null 
								&& resource.Href.Length > 0)
							{
								DefaultOrganization = new ScormLearningObject(resource);
								containsAsset = true;
								break;
							}
						}
				
						if (!containsAsset)
						{
							AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.ScormManifestNotLaunchableError), BaseLocation));
						}
					}
				}

				if (DefaultOrganization != null)
				{
					Rollup(DefaultOrganization);
				}
			}
			
			foreach (Item curOrg in this.organizations)
			{
				// Organizations are matched by identifier, so one that shares the default's
				// identifier is never added as an alternate.
				if (DefaultOrganization != null && curOrg.Identifier != DefaultOrganization.ItemIdentifier)
				{
					ScormLearningObject org = new ScormLearningObject(curOrg, this.resources, referencableSequencingData,
						subManifests);
					Rollup(org);
					AlternateOrganizations_.Add(org);
				}
			}

			if (DefaultOrganization != null)
			{
				// The collections are filled from the organization trees. Items that appear in
				// several organizations are added once for each appearance.
				AddLearningObjectToCollections((ScormLearningObject)DefaultOrganization);
			}
			
			foreach (ScormLearningObject org in AlternateOrganizations_)
			{				
				AddLearningObjectToCollections(org);
			}
			
			// Each resource also gets a standalone learning object. Assets therefore appear both
			// here and in the tree walk above.
			foreach (Resource resource in this.Resources)
			{	
				ScormLearningObject sco = new ScormLearningObject(resource);
				Rollup(sco);

				if (resource.ScormType.Value == ScormTypeValue.SCO)
				{
					Scos_.Add(sco);
				}
				if (resource.ScormType.Value == ScormTypeValue.ASSET)
				{
					Assets_.Add(sco);
				}
			}

			// A SCO counts as referenced if any item in any organization points to its resource.
			// The rest end up in UnreferencedScos.
			foreach (LearningObject setLO in this.Scos)
			{
				ScormLearningObject set = (ScormLearningObject)setLO;
				bool isRef = false;
				foreach (LearningObject scoWithContextLO in this.ScosWithContext)
				{
					ScormLearningObject sco = (ScormLearningObject)scoWithContextLO;
					if (sco.ResourceIdentifier == set.ResourceIdentifier)
					{
						isRef = true;
					}
				}
				
				if (!isRef)
				{
					UnreferencedScos_.Add(set);
				}
			}		
		}

		/// <summary>
		/// Add a learning object and it's descendants to the to the appropriate array(s)
		/// corresnponding to it's type
		/// </summary>
		/// <param name="obj">the learning object to add to the collection</param>
		private void AddLearningObjectToCollections(ScormLearningObject obj)
		{			
			// Other types are not collected, but their children are still walked.
			if (obj.Type.Value == ScormTypeValue.AGGREGATION)
			{
				Aggregations_.Add(obj);
			}
			else if (obj.Type.Value == ScormTypeValue.SCO)
			{
				ScosWithContext_.Add(obj);
			}
			else if (obj.Type.Value == ScormTypeValue.ASSET)
			{
				Assets_.Add(obj);
			}
			
			foreach (LearningObject childObject in obj.Children)
			{
				ScormLearningObject child = (ScormLearningObject)childObject;
				AddLearningObjectToCollections(child);
			}
		}

		/// <summary>
		/// Check for duplicate LO ids
		/// </summary>
		private void CheckForDuplicateIdentifiers()
		{
			Hashtable orgs = new Hashtable();
			Hashtable orgsIgnoreCase = new Hashtable();
			
			// The manifest identifier is seeded first, so an item that reuses it is reported as a
			// duplicate. A warning is not repeated for a case-only clash when the exact identifier
			// already matched.
			orgs.Add(Identifier, "");
			orgsIgnoreCase.Add(Identifier.ToLowerInvariant(), "");

			foreach (LearningObject org in Aggregations)
			{
				if (orgs.ContainsKey(org.ItemIdentifier))
				{
					AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.ScormManifestDuplicateIdentifiersError), org.ItemIdentifier));
				}
				else
				{
					orgs.Add(org.ItemIdentifier, "");	

					if (orgsIgnoreCase.ContainsKey(org.ItemIdentifier.ToLowerInvariant()))
					{
						AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.ScormManifestDuplicateIdentifiersDifferentCaseError), org.ItemIdentifier));
					}
					else
					{
						orgsIgnoreCase.Add(org.ItemIdentifier.ToLowerInvariant(), "");	
					}
				}
			}
			
			foreach (LearningObject sco in ScosWithContext)
			{
				if (orgs.ContainsKey(sco.ItemIdentifier))
				{
					AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.ScormManifestDuplicateIdentifiersError), sco.ItemIdentifier));
				}
				else
				{
					orgs.Add(sco.ItemIdentifier, "");	

					if (orgsIgnoreCase.ContainsKey(sco.ItemIdentifier.ToLowerInvariant()))
					{
						AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.ScormManifestDuplicateIdentifiersDifferentCaseError), sco.ItemIdentifier));
					}
					else
					{
						orgsIgnoreCase.Add(sco.ItemIdentifier.ToLowerInvariant(), "");	
					}
				}
			}

			foreach (LearningObject asset in Assets)
			{
                // An asset is checked by its resource identifier only when it has no item
                // identifier, which is the case for standalone resource objects.
                if (asset.ItemIdentifier == null || asset.ItemIdentifier.Length == 0)
                {
                    if (orgs.ContainsKey(asset.ResourceIdentifier))
                    {
                        AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.ScormManifestDuplicateIdentifiersError), asset.ResourceIdentifier));
                    }
                    else
                    {
                        orgs.Add(asset.ResourceIdentifier, "");

                        if (orgsIgnoreCase.ContainsKey(asset.ResourceIdentifier.ToLowerInvariant()))
                        {
                            AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.ScormManifestDuplicateIdentifiersDifferentCaseError), asset.ResourceIdentifier));
                        }
                        else
                        {
                            orgsIgnoreCase.Add(asset.ResourceIdentifier.ToLowerInvariant(), "");
                        }
                    }
                }
			}
		}

		/// <summary>
		/// Aggregations cannot have an identifier ref
		/// </summary>
		/// <param name="aggregations">The aggregations to check</param>
		private void CheckForAggregateIdentRef(LearningObject[] aggregations)
		{
			foreach (LearningObject aggregation in aggregations)
			{				
				if (aggregation.Children.Length > 0)
				{	
					// Only aggregations that have children are checked or walked into. A leaf is
					// treated as launchable, so its reference is allowed.
					if (aggregation.ResourceIdentifier.Length > 0)
					{
						AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.AggregationWithIdentifierRefError), aggregation.ItemIdentifier));
					}
					CheckForAggregateIdentRef(aggregation.Children);
				}
			}		
		}

        /// <summary>
        /// Make sure the xml:base value that is about to be used from an xmlElement ends in a trailing slash.  The 
        /// spec dictates that xml:base must be one canonical format - thus this check
        /// </summary>
        /// <param name="xmlElementToCheck">The element containing an xml base.</param>
        private void CheckXmlBaseForTrailingSlash(XmlElement xmlElementToCheck)
        {
            if (xmlElementToCheck.HasAttribute("xml:base"))
            {
                string xmlBase = xmlElementToCheck.GetAttribute("xml:base");
                // Adding a slash changes the length only when the value doesn't already end in
                // one. For example, "res" becomes "res/".
                if (xmlBase.Length != CommonFunctions.EnsureTrailingSlash(xmlBase).Length)
                {
                    string identOrElement = "";
                    if (xmlElementToCheck.HasAttribute("identifier"))
                    {
                        identOrElement = "(Identifier '" + XmlFunctions.GetIdentifierStringAttribute(xmlElementToCheck, "identifier") + "')";
                    }
                    else
                    {
                        identOrElement = "(Element '" + xmlElementToCheck.Name + "')";
                    }
                    AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.XmlBaseDoesNotContainTrailingSlashError), identOrElement));

                }
            }
        }

        /// <summary>
		/// Property getter/setter for Identifier. Refers to the Manifest's ID
		/// </summary>
		public string Identifier
		{
			set{ identifier = value; }
			get{ return identifier; }
		}

		/// <summary>
		/// Property getter for sub-manifests.
		/// </summary>
		public Manifest[] SubManifests
		{
			get
			{
				// Each call builds a new array from the current contents. The arrays come out in
				// the SortedList's identifier order.
				return new ArrayList((ICollection)subManifests.Values).ToArray(typeof(Manifest)) as Manifest[];
			}
		}

		/// <summary>
		/// Property getter for reference-able sequencing data.
		/// </summary>
		public SequencingData[] ReferencableSequencingData
		{
			get
			{
				return new ArrayList((ICollection)referencableSequencingData.Values).ToArray(typeof(SequencingData)) as SequencingData[];
			}
		}

        /// <summary>
		/// Property getter for resources.
		/// </summary>
		public Resource[] Resources
		{
			get
			{
				return new ArrayList((ICollection)resources.Values).ToArray(typeof(Resource)) as Resource[];	
			}
		}

		/// <summary>
		/// Property getter for Organizations
		/// </summary>
		public Item[] Organizations
		{
			get
			{
				// The array keeps document order, so index 0 is the first organization in the
				// file.
				return organizations.ToArray(typeof(Item)) as Item[];
			}
		}
	}

	/// <summary>
	/// The field names must match the keys in the embedded info.json, because JSON deserialization
	/// binds by name.
	/// </summary>
	public class SchemaImportInfo {
		public string[] manifestSchemaImport;
		public string[] metadataSchemaImport;
	}
}
