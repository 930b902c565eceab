/*
 * Holds a content package's settings and its tree of learning objects, and converts it between
 * forms. It is built from a parsed manifest, or rebuilt from a package XML element. It writes
 * itself back as that XML element or as a JavaScript constructor call. Two caches index the tree:
 * one by item identifier, and one by database identifier that is filled from the first. Both are
 * built lazily under one shared lock. Files walks the same tree for a deduplicated file list, and
 * IsSingleSco depends on the first root, so the XML constructor parses package properties only
 * after the learning objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Web;


namespace TorsaNor.ScormContentPlayer.Logic
{
	[Serializable]
	public class Package
	{

		#region Fields

		private string							id;
		private string							webPath = "";
		private bool							objectivesGlobalToSystem;
		private bool							sharedDataGlobalToSystem = true;
		/// <summary>
		/// Starts as UNKNOWN until a constructor or caller assigns a standard.
		/// </summary>
		private LearningStandard				learningStandard = new LearningStandard ( LearningStandardValue.UNKNOWN );
		private MetaData						metaData = new MetaData ();
		/// <summary>
		/// Null until AllLearningObjects is first read; then it maps the item identifier of every
		/// object in the tree to that object.
		/// </summary>
		private Hashtable						allLearningObjects;
		/// <summary>
		/// One lock guards both caches. GetLearningObjectByDbId holds it while reading
		/// AllLearningObjects, which takes it again; that nested entry works because C# lock is
		/// re-entrant.
		/// </summary>
		private object							loCacheLock = new Object ();

		#region package properties
		public string ConnectorId { get; set; }
		public string ConnectorContentId { get; set; }
		#endregion

		/// <summary>
		/// Second lazy index, keyed by database identifier and filled from the values of
		/// AllLearningObjects.
		/// </summary>
		private IDictionary<string, LearningObject> learningObjectsByDbId;


		public PackageProperties Properties;
		/// <summary>
		/// Roots of the learning-object tree; empty by default, so IsSingleSco, Files and the
		/// caches see no objects rather than null.
		/// </summary>
		public LearningObject[] LearningObjects = new LearningObject[0];
		#endregion //fields

		#region constructor

		public Package ()
			:
			base ()
		{
		}



		public Package ( Manifest manifest )
		{
			// The manifest's default organization becomes the single root learning object.
			this.LearningObjects = new LearningObject[] { manifest.DefaultOrganization };

			this.LearningStandard = manifest.LearningStandard;

			this.MetaData = manifest.MetaData;
			this.ObjectivesGlobalToSystem = manifest.ObjectivesGlobalToSystem;
			this.sharedDataGlobalToSystem = manifest.SharedDataGlobalToSystem;
			this.Properties = manifest.PackageProperties;
		}

		public Package ( Manifest manifest, LearningObject rootLearningObject )
		{
			// Same as the manifest constructor, except the caller supplies the root instead of the
			// manifest's default organization.
			this.LearningObjects = new LearningObject[] { rootLearningObject };

			this.LearningStandard = manifest.LearningStandard;

			this.MetaData = manifest.MetaData;
			this.ObjectivesGlobalToSystem = manifest.ObjectivesGlobalToSystem;
			this.sharedDataGlobalToSystem = manifest.SharedDataGlobalToSystem;
			this.Properties = manifest.PackageProperties;
		}


		/// <summary>
		/// Hydrates domain object from xml element
		/// </summary>
		/// <param name="elPackage"></param>
		public Package ( XmlElement elPackage, ExternalConfiguration externalConfig )
		{
			if ( elPackage != null )
			{
				if ( elPackage.HasAttribute ( "scorm_package_id" ) )
				{
					this.Id = elPackage.GetAttribute ( "scorm_package_id" );
				}
				if ( elPackage.HasAttribute ( "objectivesGlobalToSystem" ) )
				{
					this.ObjectivesGlobalToSystem = CommonFunctions.ConvertStringToBoolean ( elPackage.GetAttribute ( "objectivesGlobalToSystem" ) );
				}
				if ( elPackage.HasAttribute ( "sharedDataGlobalToSystem" ) )
				{
					this.SharedDataGlobalToSystem = CommonFunctions.ConvertStringToBoolean ( elPackage.GetAttribute ( "sharedDataGlobalToSystem" ) );
				}
				if ( elPackage.HasAttribute ( "learningStandard" ) )
				{
					// The attribute holds the standard's integer value, as ToXmlElement writes it;
					// Int32.Parse throws on a non-numeric string.
					this.LearningStandard = new LearningStandard ( Int32.Parse ( elPackage.GetAttribute ( "learningStandard" ) ) );
				}
				if ( elPackage.HasAttribute ( "webPath" ) )
				{
					WebPath = CommonFunctions.NormalizeWebPath ( elPackage.GetAttribute ( "webPath" ), externalConfig);
				}

				XmlElement elLearningObjects = XmlFunctions.GetImmediateChildByName ( elPackage, "learningObjects" );
				if ( elLearningObjects != null )
				{
					ArrayList loArray = new ArrayList ();
					LearningObject lo;
					foreach ( XmlElement elLearningObject in XmlFunctions.GetImmediateChildrenByName ( elLearningObjects, "learningObject" ) )
					{
						lo = new LearningObject ( elLearningObject, externalConfig );
						loArray.Add ( lo );
					}
					// Replaces the empty default only when a learningObjects element exists; with
					// no learningObject children the result is still an empty array.
					this.LearningObjects = ( LearningObject[] )loArray.ToArray ( typeof ( LearningObject ) );
				}
				{
					XmlElement elPkgProperties = XmlFunctions.GetImmediateChildByName ( elPackage, "packageProperties" );
					if ( elPkgProperties != null )
					{
						// Built after the standard and learning objects are read because
						// IsSingleSco reads both; running it earlier would see the empty default
						// array.
						this.Properties = new PackageProperties ( elPkgProperties, learningStandard, IsSingleSco (), externalConfig );
					}
				}
			}
		}

		#endregion //constructor
		#region methods
		/// <summary>
		/// Tin Can packages count as single SCO outright. Otherwise only the first root is checked,
		/// and its SCO-and-asset count must be exactly one; a package with no roots returns false.
		/// </summary>
		public bool IsSingleSco ()
		{
			// for new LMS models (e.g. tincan), we don't need to do any standard-specific differentiation for single sco
			if ( this.LearningStandard.IsTinCan() )
			{
				return true;
			}
			// for scorm 1.2 & 2004 packages, we definitively know single sco / multi sco based on the number of SCOs in the content
			else if ( this.LearningObjects.Length > 0 )
			{
				return this.LearningObjects[ 0 ].GetScoAndAssetCount () == 1;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// This method formats itself up in a way good for placing in a .js file,
		/// which the flash player will then use at runtime.
		/// </summary>
		/// <param name="tabPrefix"></param>
		/// <returns></returns>


		public string ToJavaScriptObject ( string tabPrefix )
		{
			System.Text.StringBuilder sbReturnCode = new System.Text.StringBuilder ();

			sbReturnCode.Append ( "new Package (\r\n" );

			// Every argument line gets one tab more than the caller's prefix, and the closing
			// parenthesis uses that deeper prefix as well.
			tabPrefix += "\t";

			// Arguments are positional: id, objectives flag, standard name, properties,
			// shared-data flag, then the learning-object array. Reordering these appends changes
			// which value fills which parameter.
			sbReturnCode.Append ( tabPrefix + JavaScript.Write ( this.Id ) + ", \r\n" );
			sbReturnCode.Append ( tabPrefix + JavaScript.Write ( this.ObjectivesGlobalToSystem ) + ", \r\n" );
			// The standard is emitted as its string form here, while ToXmlElement writes its
			// integer value.
			sbReturnCode.Append ( tabPrefix + JavaScript.Write ( this.LearningStandard.ToString () ) + ", \r\n" );
			// Properties is dereferenced, so it must be set first; the parameterless and XML
			// constructors can leave it null.
			sbReturnCode.Append ( tabPrefix + this.Properties.ToJavaScriptObject ( tabPrefix ) + ", \r\n" );
			sbReturnCode.Append ( tabPrefix + JavaScript.Write ( this.SharedDataGlobalToSystem ) + ", \r\n");
			sbReturnCode.Append ( JavaScript.WriteCollectionAsArray ( this.LearningObjects, tabPrefix ) + "\r\n" );
			sbReturnCode.Append ( tabPrefix + ")" );

			return sbReturnCode.ToString ();
		}

		public XmlElement ToXmlElement ( XmlDocument doc, ExternalPackageId extPkgId, ExternalConfiguration externalConfig )
		{

			ScormContentPlayer.Logic.Configuration.ITenantSettings settings = externalConfig.Settings;

			// Passes the configured content root to the other overload, which uses it to derive
			// content_location.
			XmlElement xml = this.ToXmlElement ( doc, settings.WebPathToContentRoot );

			if ( extPkgId != null )
			{
				xml.SetAttribute ( "external_package_id", extPkgId.PersistToString ( false ) );
			}

			return xml;
		}

		public XmlElement ToXmlElement ( XmlDocument doc, string WebPathRoot )
		{
			// Only one trailing slash is removed. Example: root "/courses/" becomes "/courses",
			// and WebPath "/courses/pkg1" then yields content_location "/pkg1".
			if ( WebPathRoot.EndsWith("/") )
			{
				WebPathRoot = WebPathRoot.Substring(0, WebPathRoot.Length - 1);
			}
			// An empty root keeps the full WebPath and skips string.Replace, which throws on an
			// empty search string. Replace removes every occurrence of the root, not only a
			// leading one.
			string strippedWebPath = WebPathRoot.Length == 0 ? this.WebPath : this.WebPath.Replace ( WebPathRoot, "" );

			XmlElement outputPackageXml = doc.CreateElement ( "package" );

			outputPackageXml.SetAttribute ( "scorm_package_id", this.Id );
			outputPackageXml.SetAttribute ( "objectivesGlobalToSystem", this.ObjectivesGlobalToSystem.ToString () );
			outputPackageXml.SetAttribute ( "sharedDataGlobalToSystem", this.SharedDataGlobalToSystem.ToString ());
			// Written as an integer so the XML constructor's Int32.Parse can read it back.
			outputPackageXml.SetAttribute ( "learningStandard", ( ( int )( LearningStandardValue )this.LearningStandard.Value ).ToString ( "D" ) );
			// Both the full path and the stripped content_location are stored; the XML constructor
			// reads back only webPath.
			outputPackageXml.SetAttribute ( "webPath", this.WebPath );
			outputPackageXml.SetAttribute ( "content_location", strippedWebPath );

			outputPackageXml.AppendChild ( this.Properties.ToXmlElement ( doc ) );

			XmlElement outputLearningObjectsXml = doc.CreateElement ( "learningObjects" );

			foreach ( LearningObject lo in this.LearningObjects )
			{
				outputLearningObjectsXml.AppendChild ( lo.ToXmlElement ( doc ) );
			}

			outputPackageXml.AppendChild ( outputLearningObjectsXml );
			return outputPackageXml;
		}

		#endregion // methods

		#region properties
		public string Id
		{
			get { return id; }
			set { id = value; }
		}



		/// <summary>
		/// If true, this variable indicates that any objectives reported are global to the whole system,
		/// regardless of the learner.
		/// </summary>
		/// <code>
		///  if ( pkg.ObjectivesGlobalToSystem == true ) {
		///    //objectives are global - all learners can see them
		///  }
		/// </code>
		public bool ObjectivesGlobalToSystem
		{
			get { return objectivesGlobalToSystem; }
			set { objectivesGlobalToSystem = value; }
		}

		/// <summary>
		///  If true, this variable indicates that any shared data reported is global to the whole system,
		///  regardless of the learner.
		/// </summary>
		public bool SharedDataGlobalToSystem
		{
			get { return sharedDataGlobalToSystem; }
			set { sharedDataGlobalToSystem = value; }
		}

		public LearningStandard LearningStandard
		{
			get { return learningStandard; }
			set { learningStandard = value; }
		}

		/// <summary>
		/// Path to package content.  The player is located in this base path.
		/// </summary>
		public string WebPath
		{
			get
			{
				return webPath;
			}

			set
			{
				// Null becomes empty and all trailing slashes are removed: "/content/pkg1//"
				// becomes "/content/pkg1".
				webPath = value == null ? "" : value.TrimEnd ( '/' );
			}
		}

		public ScormFile[] Files
		{
			get
			{
				// The list is rebuilt on every read, so each access walks the whole tree again.
				ArrayList fileList = new ArrayList ();
				foreach ( LearningObject lo in this.LearningObjects )
				{
					this.AddLearningObjectFilesToList ( lo, fileList );
				}
				ScormFile[] outputFiles = ( fileList.ToArray ( typeof ( ScormFile ) ) as ScormFile[] );
				return outputFiles;
			}
		}

		public MetaData MetaData
		{
			get { return metaData; }
			set { metaData = value; }
		}
		#endregion //properties

		private void AddLearningObjectsToMap ( LearningObject lo, Hashtable lom )
		{
			// Hashtable.Add throws ArgumentException if two learning objects share an item
			// identifier.
			lom.Add ( lo.ItemIdentifier, lo );

			foreach ( LearningObject loChild in lo.Children )
			{
				AddLearningObjectsToMap ( loChild, lom );
			}
		}

		/// <summary>
		/// Map of all learning objects in the package against their item ids.
		/// </summary>
		public Hashtable AllLearningObjects
		{
			get
			{
				// Double-checked: the outer test skips the lock once the map exists, and the inner
				// test keeps a second waiting thread from building it again.
				if ( allLearningObjects == null )
				{
					lock ( loCacheLock )
					{
						if ( allLearningObjects == null )
						{
							allLearningObjects = new Hashtable ();
							foreach ( LearningObject lo in this.LearningObjects )
							{
								AddLearningObjectsToMap ( lo, allLearningObjects );
							}
						}
					}
				}

				return allLearningObjects;
			}
		}

		public LearningObject GetLearningObjectByDbId ( string dbId )
		{
			if ( learningObjectsByDbId == null )
			{
				lock ( loCacheLock )
				{
					if ( learningObjectsByDbId == null )
					{
						learningObjectsByDbId = new Dictionary<string, LearningObject> ();
						// Reading AllLearningObjects indexes the whole tree, not just the roots.
						// Dictionary.Add throws on a duplicate database identifier.
						foreach ( LearningObject learningObject in AllLearningObjects.Values )
						{
							learningObjectsByDbId.Add ( learningObject.DatabaseIdentifier, learningObject );
						}
					}
				}
			}

			// An unknown id raises InvalidOperationException naming the package and the id.
			if ( !learningObjectsByDbId.ContainsKey ( dbId ) )
			{
				throw new InvalidOperationException ( string.Format ( "Package {0} does not contain learning object {1}", this.Id, dbId ) );
			}

			return learningObjectsByDbId[ dbId ];
		}

		/// <summary>
		/// Helper method for Files which iterates through learning objects and their children
		/// and collects file information from all of them.
		/// </summary>
		/// <param name="lo"></param>
		/// <param name="fileList"></param>
		private void AddLearningObjectFilesToList ( LearningObject lo, ArrayList fileList )
		{
			// Only descendants of lo contribute, so a root's own Files never enter the list.
			// ArrayList.Contains compares with Equals, which drops duplicates, and each check
			// scans the whole list built so far.
			foreach ( LearningObject loChild in lo.Children )
			{
				foreach ( ScormFile childFile in loChild.Files )
				{
					if ( !fileList.Contains ( childFile ) )
					{
						fileList.Add ( childFile );
					}
				}
				// recurse through the children and add their files
				AddLearningObjectFilesToList ( loChild, fileList );
			}
		}
	}
}
