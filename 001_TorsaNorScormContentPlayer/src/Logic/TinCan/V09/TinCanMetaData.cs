/*
 * Loads a TinCan metadata document from a local file or a remote location and turns each activity
 * element into activity metadata and an activity, exposed through the properties at the end. Local
 * files are checked against an XSD read from an embedded resource. The constructors pass a loaded
 * XmlDocument to parseDocument, which hands every "activities" element to parseActivities. There,
 * the first activity with a launch or resource link becomes the default organization, which
 * PersistToTinCanStorage later reads, so it must run after parsing. The schema text and the remote
 * loader are static, built once under one shared lock, and reused by all instances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Mime;
using System.Xml;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Util;
using System.Linq;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V09;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.Helpers;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.V09 {
	public class TinCanMetaData : Manifest {

		private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(TinCanMetaData));
		/// <summary>
		/// Built lazily by the XmlLoader property and shared by every instance.
		/// </summary>
		private static ValidatingXmlLoader xmlLoader;
		private ExternalConfiguration cfg;
		private string location;

		private static string tincanXsdPackage = "TorsaNor.ScormContentPlayer.Logic.TinCan.xsd.";
		private static string tincanXsd        = "TinCan.xsd";
		/// <summary>
		/// Null until getXsdString first reads the schema; after that, the same text serves both
		/// the local validator and the remote loader.
		/// </summary>
		private static string xsdString = null;
		/// <summary>
		/// Guards both lazy static fields, the loader and the schema text.
		/// </summary>
		private static object lockTarget = new object();

		private IList<ActivityProvider> providers = new List<ActivityProvider>();
		private IList<ActivityMetaData> activitiesMetaData = new List<ActivityMetaData>();
		private IList<TinCanActivity> activities = new List<TinCanActivity>();

		public TinCanMetaData(string location, bool local, ExternalConfiguration cfg) {

			const int timeoutMs = 2000;
			XmlDocument doc = null;
			LearningStandard = new LearningStandard(LearningStandardValue.TINCAN);
			this.cfg = cfg;
			this.location = location;
			try {
				// With an empty location, or one containing either listed host string, nothing is
				// loaded or parsed. LearningStandard and location are already set by then.
				if (string.IsNullOrEmpty(this.location) || this.location.Contains("://example.com") ||
					this.location.Contains("://example.org")) {
					return;
				}
				BaseLocation = CommonFunctions.RemoveTrailingFilename(location);

				// Local files are validated against the schema before parsing. Remote ones go
				// through the shared validating loader with the 2000 ms timeout.
				if (local) {
					PackageProperties = new PackageProperties(LearningStandard, true, cfg);

					doc = XmlFunctions.LoadPotentiallyDifficultXMLDoc(location, "tincan");
					IDictionary<string, string> schemas = new Dictionary<string, string>();
					schemas.Add(tincanXsd, getXsdString());
					XmlXsdValidator validator = new XmlXsdValidator(schemas);
					bool isValid = validator.IsDocumentValid(doc.OuterXml);
					// On a failed check, ParseFailed is set and the first XML error is thrown, or
					// else the first schema error. With neither listed, the constructor returns
					// without parsing.
					if (!isValid) {
						ParseFailed = true;
						if (validator.XmlErrors.Count > 0) {
							throw new ManifestFormatException("Manifest did not validate against schema. Cause: " +
							                                  validator.XmlErrors[0]);
						} else if (validator.SchemaErrors.Count > 0) {
							throw new ManifestFormatException("Manifest did not validate against schema. Cause: " +
							                                  validator.SchemaErrors[0]);
						}
						return;
					}
				} else {
					doc = XmlLoader.Load(location, timeoutMs, local);
				}
			} catch (InvalidOperationException e) {
				//I know this is a silly thing to do I just think its better to be expliict in the fact that I'm doing something.
				if (e.GetType() == typeof(InvalidOperationException)) {
					// Only an exception of exactly this type is rethrown. A subclass is still
					// caught by this clause and swallowed, whatever local is, and never reaches
					// the general clause below.
					throw;
				}
			} catch (Exception) {
				// A remote load that fails ends quietly with doc still null, so nothing is parsed.
				// For a local file, the failure propagates.
				if (local) {
					throw;
				}
			}
			if (doc != null) {
				parseDocument(doc);
			};
		}

		public TinCanMetaData(string location, ExternalConfiguration cfg) : this(location, false, cfg) {}

		/// <summary>
		/// Parses an already loaded document with no schema check. Location stays null, so scrub
		/// throws for such an instance.
		/// </summary>
		public TinCanMetaData(XmlDocument metadataDocument, ExternalConfiguration cfg) {
			parseDocument(metadataDocument);
		}

		public void PersistToTinCanStorage(ExternalConfiguration externalConfig, Package pkg) {
			ActivityMetaData apexActivity = ((LearningObjectWrapper)DefaultOrganization).ActivityMD;

			// Do one validating store to see if launch configuration is valid
			TCAPIContext ctx = new TCAPIContext(Integration.Implementation.TinCanBuildContext(externalConfig, true));
			apexActivity.StoreLaunchInfo(ctx, pkg);

			// Store the activities
			TinCanActivity[] acts = new TinCanActivity[Activities.Count];
			int x = 0;
			foreach(TinCanActivity act in Activities) {
				acts[x++] = act;
			}

			ctx.TinCanImplementation.StoreActivities(ctx, acts);
		}

		private void parseDocument(XmlDocument doc) {
			// Every "activities" element anywhere in the document is parsed, so several groups all
			// add to the same lists.
			var allDecendentsByName = XmlFunctions.GetAllDecendentsByName(doc, "activities");
			foreach (object docEntry in allDecendentsByName) {
				parseActivities((XmlNode)docEntry);
			}
		}

		private void parseActivities(XmlNode activitiesNode) {
			Logger.Debug("parseActivities");
			ActivityProvider actProvider = null;

			ArrayList activityNodes = XmlFunctions.GetImmediateChildrenByName(activitiesNode, "activity");
			XmlElement providerElement = XmlFunctions.GetImmediateChildByName(activitiesNode, "provider");
			// The provider, when present, is shared by every activity child of this group;
			// otherwise each activity gets null.
			if(providerElement != null) {
				actProvider = new ActivityProvider(providerElement);
			}
			foreach (object actEntry in activityNodes) {
				ActivityMetaData theMD = new ActivityMetaData((XmlNode)actEntry, actProvider);

				MetaData.AddMetadataInstance(theMD);

				activitiesMetaData.Add(theMD);
				// Both lists are only added to here, one entry each per activity, so the same
				// index refers to the same activity in Activities and ActivitiesMetaData.
				activities.Add(theMD.Activity);

				// Check to see if this is the only one - if so, attach to the CAM structure
				if (theMD.LaunchLink.Count > 0 || theMD.ResourceLink.Count > 0) {
					if (DefaultOrganization == null) {
						DefaultOrganization = new LearningObjectWrapper(theMD);
					} else {
						AddParserWarning(ImportHelper.GetError(ErrorCodes.AdditionalLaunchableActivityError) + theMD.Title);
					}
				}
			}
		}

		/// <summary>
		/// Blanks the text of every "secret" element in the file and saves it back to the same
		/// path. Location must name an existing file.
		/// </summary>
		public void scrub() {
			// throw exceptions if scrub is called improperly
			if(string.IsNullOrEmpty(location)) {
				throw new InvalidOperationException("Can't scrub TinCan metadata, location of 'tincan.xml' was not saved.");
			} else if(!File.Exists(location)) {
				throw new InvalidOperationException("Can't scrub TinCan metadata, '" + location + "' does not exist.");
			} else {
				XmlDocument doc = XmlFunctions.LoadPotentiallyDifficultXMLDoc(location, "tincan");
				var allSecretsList = XmlFunctions.GetAllDecendentsByName(doc.DocumentElement, "secret");

				foreach(object secretEntry in allSecretsList) {
					((XmlElement)secretEntry).InnerText = "";
				}
				// write the scrubbed version out to the same file we loaded it from
				doc.Save(location);
			}
		}

		private ValidatingXmlLoader XmlLoader {
			get {
				// Checked again inside the lock so that threads racing past the first test still
				// build only one loader.
				if (xmlLoader == null) {
					string tcXsdString = getXsdString();
					lock (lockTarget) {
						if (xmlLoader == null) {
							
							IDictionary<string, string> schemas = new Dictionary<string, string>();
							schemas.Add(tincanXsd, tcXsdString);
							xmlLoader = new ValidatingXmlLoader(schemas);
						}
					}
				}
				return xmlLoader;
			}
		}

		private string getXsdString() {
			if (xsdString == null) {
				lock (lockTarget) {
					if(xsdString == null) {
						// The resource name joins the package prefix and the XSD file name.
						xsdString = ResourceUtil.GetResourceFileText("TorsaNor.Engine", tincanXsdPackage + tincanXsd);
					}
				}
			}
			return xsdString;
		}

		public IList<ActivityProvider> Providers {
			get { return providers; }
		}

		public IList<TinCanActivity> Activities {
			get { return activities; }

		}

		public IList<ActivityMetaData> ActivitiesMetaData {
			get { return activitiesMetaData; }
		}

	}
}
