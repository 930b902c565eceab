/*
 * Builds a course manifest from the four AICC files of one course (AU, CRS, CST, DES) found next
 * to the given manifest path, and turns their lines into a tree of AiccLearningObject nodes rooted
 * at the CRS file. A URL, or a local path that is not an existing file, is read into memory
 * through GetFileContentStreamWithHashing with one shared hasher. An existing local file leads to
 * a directory scan and to CalculateHash over the four local paths. DES lines create the nodes, AU
 * lines add launch data, and CST lines link parents to children. Problems in CST lines become
 * parser warnings, while an AU line with no DES entry stops construction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Xml.Serialization;

using TorsaNor.ScormContentPlayer.Logic.Helpers;
using TorsaNor.ScormContentPlayer.Logic.Streaming;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Encryption;
using TorsaNor.ScormContentPlayer.Util.Streaming;

namespace TorsaNor.ScormContentPlayer.Logic
{
	[Serializable()]
	public class AiccManifest : Manifest
	{
		/// <summary>
		/// The four parsed AICC files; only the three-argument constructor sets them, so they are
		/// null after the parameterless one.
		/// </summary>
		private AuFile auFile;
		private CstFile cstFile;
		private CrsFile crsFile;
		private DesFile desFile;
		private ExternalConfiguration cfg;
		
		/// <summary>
		/// Public parameterless constructor, which XmlSerializer requires; it reads no files and
		/// leaves every field null.
		/// </summary>
		public AiccManifest()
		{
		}

		public AiccManifest(ManifestPath manifestPath, LearningStandard manifestType, ExternalConfiguration externalConfig) : base(manifestPath)
		{
			cfg = externalConfig;
			this.LearningStandard = manifestType;
			string baseLocation = null;
			string manifestFilePath = ManifestFilePath;
			if( ManifestFilePathIsHttp ) {
				// For a URL the query string is removed first, so "…/course.CRS?id=7" gives the
				// extension ".CRS" and not text after a dot in the query.
				manifestFilePath = manifestFilePath.Split( new[]{ '?' } )[ 0 ];
			}
			// Everything from the last dot is the extension; a path with no dot makes LastIndexOf
			// return -1, and Substring then throws.
			string extension = manifestFilePath.Substring( manifestFilePath.LastIndexOf( "." ) );
			// Sibling extensions follow the manifest's case: "course.CRS" gives ".AU", ".CRS",
			// ".CST" and ".DES", while "course.crs" or "course.Crs" gives the lowercase set, since
			// only an all-upper extension equals its ToUpperInvariant form.
			bool isUpperCase = extension == extension.ToUpperInvariant();
			
			string auExtension = isUpperCase ? ".AU" : ".au";
			string crsExtension = isUpperCase ? ".CRS" : ".crs";
			string cstExtension = isUpperCase ? ".CST" : ".cst";
			string desExtension = isUpperCase ? ".DES" : ".des";
			
			if( ManifestFilePathIsHttp || !File.Exists( manifestFilePath ) ) {
				baseLocation = manifestFilePath.Substring( 0, Math.Max( manifestFilePath.LastIndexOf( '/' ), manifestFilePath.LastIndexOf( '\\' ) ) );

				string filePathBase = manifestFilePath.Substring( 0, manifestFilePath.LastIndexOf( "." ) );
				// One hasher receives all four files in the order AU, CRS, CST, DES, so Sha1
				// covers their combined bytes and depends on that order.
				Hasher hasher = new Hasher(HasherAlgorithm.SHA1);

				auFile = new AuFile(GetFileContentStreamWithHashing(filePathBase + auExtension + ManifestUrlParameters, hasher));
				crsFile = new CrsFile(GetFileContentStreamWithHashing(filePathBase + crsExtension + ManifestUrlParameters, hasher));
				cstFile = new CstFile(GetFileContentStreamWithHashing(filePathBase + cstExtension + ManifestUrlParameters, hasher));
				desFile = new DesFile(GetFileContentStreamWithHashing(filePathBase + desExtension + ManifestUrlParameters, hasher));

				Sha1 = hasher.GetHash();
			} else {

				FileInfo fi = new FileInfo( Path.GetFullPath( manifestFilePath ) );

				baseLocation = fi.DirectoryName;
				
				string manifestSimpleName = fi.Name;

				//Manifest name is simply the base file name without the extension
				string[] s = manifestSimpleName.Split('.');

				string crsPath = baseLocation + Path.DirectorySeparatorChar + s[0] + crsExtension;
				string desPath = baseLocation + Path.DirectorySeparatorChar + s[0] + desExtension;
				string auPath = baseLocation + Path.DirectorySeparatorChar + s[0] + auExtension;
				string cstPath = baseLocation + Path.DirectorySeparatorChar + s[0] + cstExtension;

				ManifestName = s[0];

				// don't reply on the calling code to pass in the correct filenames; search
				// for the correct file based on the extension
				var manifestFilePathsForHash = new List<string>();

				// The scan replaces the guessed paths with any file ending in .au, .des, .crs or
				// .cst, in any case; if several files share an extension, the last one GetFiles
				// returns wins.
				foreach( string filename in Directory.GetFiles(baseLocation) ) {
					if( filename.ToLowerInvariant().EndsWith( ".au" ) ) {
						auPath = filename;
					} else if( filename.ToLowerInvariant().EndsWith( ".des" ) ) {
						desPath = filename;
					} else if( filename.ToLowerInvariant().EndsWith( ".crs" ) ) {
						crsPath = filename;
					} else if( filename.ToLowerInvariant().EndsWith( ".cst" ) ) {
						cstPath = filename;
					}
				}

				manifestFilePathsForHash.Add(crsPath);
				manifestFilePathsForHash.Add(desPath);
				manifestFilePathsForHash.Add(auPath);
				manifestFilePathsForHash.Add(cstPath);

				CalculateHash(manifestFilePathsForHash);

				auFile = new AuFile(auPath);
				cstFile = new CstFile(cstPath);
				crsFile = new CrsFile(crsPath);
				desFile = new DesFile(desPath);
			}
			
			Rollup(auFile);
			Rollup(cstFile);
			Rollup(crsFile);
			Rollup(desFile);

			// Keys are lowercased system ids so that DES, AU and CST references match in any case.
			// SortedList.Add throws ArgumentException on a repeated key, so two DES lines with one
			// id, or a DES id of "root", stop construction.
			SortedList learningObjects = new SortedList();

			// Create Scorm LearningObjects for the root and each activity
			foreach( DesLine desLine in desFile.DesLines ) {
				string dictionarykey = desLine.SystemId.ToLowerInvariant();

				AiccLearningObject lo;

				if (auFile.ContainsLineKey(dictionarykey))
				{
					AuLine auLine = auFile.GetAuLine(dictionarykey);
					lo = new AiccLearningObject(desLine, auLine);
				}
				else
				{
					lo = new AiccLearningObject(desLine);
				}
				learningObjects.Add( dictionarykey, lo );
			}

			// The CRS file gives the root node, stored under "root" so that CST lines can name it
			// as a parent.
			AiccLearningObject loRoot = new AiccLearningObject(crsFile);
			learningObjects.Add( "root", loRoot );

			// Runs after every node exists; the first AU line whose id is missing from the DES
			// file throws, and no manifest is produced.
			foreach( AuLine auLine in auFile.AuLines )
			{
				if( !desFile.ContainsLineKey( auLine.SystemId.ToLowerInvariant() ) )
				{
					throw new ScormContentPlayerApplicationException( Integration.Implementation.GetString("The line in the AU file with system id {0} was not included in the DES file and will not be imported.", auLine.SystemId));
				}
			}

			// Parse structure of cst file to build up hierarchy of Scorm Learning Objects
			foreach( CstLine cstLine in cstFile.CstLines )
			{
				string parent = cstLine.Parent.ToLowerInvariant();

				if( learningObjects.ContainsKey( parent ) )
				{
					AiccLearningObject parentLo = (AiccLearningObject)learningObjects[ parent ];

					// The existing children are copied and new ones appended, so several CST lines
					// with the same parent build one child list.
					var loList = new ArrayList(parentLo.Children);

					foreach( string child in cstLine.Children )
					{
						if( learningObjects.ContainsKey( child.ToLowerInvariant() ) )
						{
							var childLo = (AiccLearningObject)learningObjects[ child.ToLowerInvariant() ];

							loList.Add(childLo);
						}
						else
						{
							// An unknown child id adds a warning and is skipped; the other
							// children on the same line are still linked.
							AddParserWarning( Integration.Implementation.GetString( 
								ImportHelper.GetError(ErrorCodes.ChildAUDoesntExistInDESError),
								child ) );
							continue;
						}
					}

					parentLo.Children = (AiccLearningObject[])loList.ToArray(typeof(AiccLearningObject));
				}
				else
				{
					// An unknown parent id skips the whole CST line with a warning.
					AddParserWarning( 
						Integration.Implementation.GetString( 
							ImportHelper.GetError(ErrorCodes.ParentAUDoenstExistInDESError),
							parent ) );
					continue;
				}
			}

			this.MetaData = new AiccMetaData( crsFile );
			DefaultOrganization = loRoot;
			Scos_ = GetAllScos( loRoot );
			ScosWithContext_ = Scos_;
			Aggregations_ = GetAllAggregations( loRoot );
			BaseLocation = baseLocation;
			PackageProperties = new PackageProperties( LearningStandard, IsSingleSco(), externalConfig );

			// Copy any ParserWarnings from any LearningObjects
			foreach( LearningObject lo in learningObjects.Values )
			{
				AddParserWarningCollection( lo.ParserWarnings );
			}
		}

		/// <summary>
		/// Expects a List&lt;string&gt;. Each path must be an existing local file or a valid
		/// absolute URL starting with "http" ("https" also matches); any other path throws with
		/// that path in the message.
		/// </summary>
		protected override void CalculateHash(Object manifestFilePaths)
		{
			var filePaths = (List<string>) manifestFilePaths;

			var urls = new List<Uri>();

			bool isAtLeastOneLocalFileFound = false;
			bool isAtLeastOneWebResourceFound = false;

			foreach( string path in filePaths ) {
                
				if( File.Exists( path ) ) {
					isAtLeastOneLocalFileFound = true;
					continue;
				} 
				
				if( AbsoluteUri.IsValid(path) && path.ToLowerInvariant().StartsWith("http") ) {
					isAtLeastOneWebResourceFound = true;
					urls.Add( new Uri(path) );
					continue;
				}

				throw new Exception( "After attempts to open as local file or web resource, the file could not be found: " + path );
			}

			// It's not valid for some files to be local files, and others to be on the web.
			if( isAtLeastOneWebResourceFound && isAtLeastOneLocalFileFound ) {
				throw new Exception( "Paths to AICC manifest files were specified in 2 formats.  The paths must be either local file system paths, or urls." );
			}

			// If there are local files, use those.
			if( isAtLeastOneLocalFileFound ) {
				Sha1 = EncryptUtils.GetSha1HashOfListOfLocalFiles( filePaths );
				return;
			}

			// Otherwise, we're using web files.
			Sha1 = EncryptUtils.GetSha1HashOfHttpResources( urls );
		}

        private MemoryInputStream GetFileContentStreamWithHashing(string url, Hasher hasher)
        {
            // Without a hasher from the caller a private one is made, so the bytes are still read
            // but their hash is lost.
            if (hasher == null)
            {
                hasher = new Hasher(HasherAlgorithm.SHA1);
            }

            // The whole file is buffered in memory while the hashing stream adds each copied byte
            // to the hasher.
            MemoryOutputStream outputStream = new MemoryOutputStream();
            
            try
            {
                if (url.ToLowerInvariant().StartsWith("http"))
                {
                    // A URL is recognised by an "http" prefix in any case and fetched with a
                    // timeout argument of 5000.
                    Copier.Copy(new HashingInputStream(hasher, HttpUtilities.MakeWebRequest(url, 5000)), outputStream);
                }
                else
                {
                    // Other paths are split into a parent path and the rest after one separator
                    // character, then read through ZipFunctions.GetZipEntryStream.
                    string parentPath = ZipFunctions.GetParentPath(url);
                    string filePath = url.Substring(parentPath.Length + 1);
                    using (Stream streamFromFileOnDisk = ZipFunctions.GetZipEntryStream(parentPath, filePath))
                    {
                        var inputStream = new InputStream(streamFromFileOnDisk);
                        Copier.Copy(new HashingInputStream(hasher, inputStream), outputStream);
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure in the request, the zip lookup or the copy is rethrown as
                // ManifestFormatException, with the URL and the original exception.
                throw new ManifestFormatException(
                    "Error retrieving AiccManifest file. Could not load file from '" + url + "'. " +
                    "Possible causes of this problem include a bad url, a missing file, or lack of MIME mappings on the web server for this file's extension. " +
                    "The specific error message is: " + e.Message,
                    e);
            }

            return new MemoryInputStream(outputStream.GetAsArray());
        }

		/// <summary>
		/// Excluded from XML serialization; returns the CRS file's own name/value list, and throws
		/// NullReferenceException when no CRS file was parsed.
		/// </summary>
		[XmlIgnore]
		public SortedList CrsFileAttributes
		{
			get
			{
				return crsFile.NameValuePairs;
			}
		}
	}
}
