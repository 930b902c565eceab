using System;
using System.IO;
using System.Collections;
using System.Xml;
using System.Web;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Logic.Helpers;
using System.Text;

namespace TorsaNor.ScormContentPlayer.Logic
{
	#region Documentation
	/// <summary>
	/// Checks that the files listed in a manifest match the files found in the course directory.
	/// </summary>
	#endregion Documentation
	internal class ScormResourceVerifier
	{
        
		private static string[] scormFileList = new string[] {
                                                               "adlcp_rootv1p2.xsd"		   ,
															   "ims_xml.xsd"			   ,
															   "imscp_rootv1p1p2.xsd"	   ,
															   "imsmd_rootv1p2p1.xsd"	   ,

															   //SCORM 2004 files
                                                               "adlcp_rootv1p2.xsd"            ,
                                                               "adlcp_v1p3.xsd"                ,
                                                               "adlnav_v1p3.xsd"               ,
                                                               "adlseq_v1p3.xsd"               ,
                                                               "ims_xml.xsd"                   ,
                                                               "imscp_rootv1p1p2.xsd"          ,
                                                               "imscp_v1p1.xsd"                ,
                                                               "imsmd_rootv1p2p1.xsd"          ,
                                                               "imsss_v1p0.xsd"                ,
                                                               "imsss_v1p0auxresource.xsd"     ,
                                                               "imsss_v1p0control.xsd"         ,
                                                               "imsss_v1p0delivery.xsd"        ,
                                                               "imsss_v1p0limit.xsd"           ,
                                                               "imsss_v1p0objective.xsd"       ,
                                                               "imsss_v1p0random.xsd"          ,
                                                               "imsss_v1p0rollup.xsd"          ,
                                                               "imsss_v1p0seqrule.xsd"         ,
                                                               "imsss_v1p0util.xsd"            ,
                                                               "lom.xsd"                       ,
                                                               "lomcustom.xsd"                 ,
                                                               "lomloose.xsd"                  ,
                                                               "lomstrict.xsd"                 ,
                                                               "xml.xsd"                       ,
                                                               "hstmconfiguration.xsd"         ,
                                                               "scormenginepackageproperties.xsd",
    
                                                               //Common file names that should be allowed
                                                               //for scorm compliant content
															   "imsmanifest.xml"		   ,
															   "copy of imsmanifest.xml"   ,
															   "course_metadata.xml"	   ,
															   "imsmetadata.xml"		   ,
															   "imsmanifest.xml_new"	   ,
															   "imsmanifest_old.xml"
                                                           , "xmlschema.dtd"
                                                       };

		private static ArrayList scormFiles = new ArrayList(scormFileList);

		private const int SCORM_11 = 0;
		private const int SCORM_12 = 1;
		private const int SCORM_2004 = 2;

		#region Documentation
		/// <summary>
		/// Given a IMS manifest, this method will look at the current files in the directory 
		/// structure and check if any of them are missing from the manifest and add them if 
		/// indicated and also checks that all of the file locations indicated in the manifest 
		/// actually exist.
		/// </summary>
		/// <param name="manifestPath">The IMS manifest file that the comparison is going to occur</param>
		/// <param name="makeEdits">Indicates wheteher the value should actually make the edits, or 
		/// simply return a list of erros it encounters.</param>
		/// <returns>
		/// The list of errors found in the verification process.
		/// </returns>
		#endregion Documentation
		public static ArrayList VerifyResourceFileListing(string manifestPath, bool makeEdits)
		{
			ArrayList errors = new ArrayList();

			DirectoryInfo dir = new DirectoryInfo(Path.GetDirectoryName(manifestPath));

			// Paths come back relative to the manifest folder with forward slashes and no leading
			// slash, e.g. "\img\a.png" becomes "img/a.png", so they compare directly with decoded
			// manifest hrefs.
			ArrayList allFiles = ChangeToWebPaths(RemoveScormFiles(GetAllFilesInDirectoryAndSubdirectories(dir, "")));

			//Get handle on the document
			XmlDocument manifest = XmlSafety.LoadUntrustedXml(manifestPath);

			ArrayList resourceFiles = GetAllResourceFilesInManifest(manifest);
			ArrayList metadataFiles = GetAllMetadataFilesInManifest(manifest);

			int scormVersion = GetScormVersion(manifest);

            // Only a version 1.1 manifest whose root has no namespace at all is flagged; the check
            // itself does not stop the run.
            if (scormVersion == SCORM_11 && manifest.DocumentElement.NamespaceURI == "")
            {
                errors.Add(ImportHelper.GetError(ErrorCodes.Scorm11NoRootNamespaceURIError));
            }
            

            //Taking care of the items listed in the metadata list first.			
			allFiles = GetFilesInANotInB(allFiles, metadataFiles);

			// The comparison is case-sensitive, so a file on disk whose name differs only in case
			// from a listed href is reported here as unreferenced.
			ArrayList missingFromManifest = GetFilesInANotInB(allFiles, resourceFiles);


			if(missingFromManifest.Count > 0)
			{
				foreach(string miss in missingFromManifest)
				{
					string e = ImportHelper.GetError(ErrorCodes.FileNotReferencedError) + miss;
					if(!errors.Contains(e)) errors.Add(e);
				}

				// Edits happen only on the loaded document; nothing reaches disk until Save at the
				// end.
				if(makeEdits)
				{
					//Add the element that all of the resourceless files will be put under.
					XmlElement miscResource = AddMiscResourcesElementToManifest(manifest, scormVersion);
					
					//Add all of the files as file elements to that fancy new element
					foreach(string miss in missingFromManifest)
					{
						AddFileElementToResourceElement(miss, miscResource, manifest, scormVersion);
					}

					//Need to audit all of the dependencies
					AddDependencies(manifest, scormVersion);
				}
			}

			string href;

			ArrayList refFilesMissingFromFilesystem = GetFilesInManifestMissingFromFilesystem(Path.GetDirectoryName(manifestPath), resourceFiles);
			foreach(string miss2 in refFilesMissingFromFilesystem)
			{
				// Dropping the missing entry here keeps the case check below from reporting the
				// same href a second time as not found.
				resourceFiles.Remove(miss2);

				href = ImportHelper.GetError(ErrorCodes.ReferencedFileNotFoundError) + miss2;
				if(!errors.Contains(href)) errors.Add(href);

				// Hrefs that climb out of the package with ".." are reported but never removed
				// from the manifest.
				if(makeEdits && !miss2.StartsWith("..")) RemoveFileElement(miss2, manifest);
            }

            foreach(string res in resourceFiles)
            {
                errors.AddRange( checkFileExistenceAndHrefCase(Path.GetDirectoryName(manifestPath),res) );
            }

			// Save copies the current manifest to a backup before writing, replacing a backup
			// from an earlier run.
			if(makeEdits) Save(manifest, manifestPath);

			return errors;
		}

		//Recursive function to get all files, including those in directories and subdirectories.
		private static ArrayList GetAllFilesInDirectoryAndSubdirectories(DirectoryInfo dir, string relativePath)
		{
			ArrayList retList = new ArrayList();

			foreach(FileSystemInfo fi in dir.GetFileSystemInfos())
			{
				if(fi is DirectoryInfo)
				{
					DirectoryInfo sub = (DirectoryInfo)fi;
					// Each level prefixes a backslash, so results look like "\sub\file.txt";
					// ChangeToWebPaths removes the leading one afterwards.
					ArrayList subFilesAndSubSubFiles = GetAllFilesInDirectoryAndSubdirectories(sub, relativePath+"\\"+sub.Name);
					foreach(string subFile in subFilesAndSubSubFiles)
					{
						retList.Add(subFile);
					}
				}
				else if(fi is FileInfo)
				{
					FileInfo file = (FileInfo)fi;

					retList.Add(relativePath + "\\" + file.Name);
				}
			}

			return retList;
		}

		private static ArrayList ChangeToWebPaths(ArrayList a)
		{
			ArrayList retList = new ArrayList();
			foreach(string s in a)
			{
				retList.Add(s.Replace("\\","/").TrimStart("/".ToCharArray()));
			}
			return retList;
		}

		//Get all files that are mentioned in the resource section of the manifest
		private static ArrayList GetAllResourceFilesInManifest(XmlDocument manifest)
		{
			ArrayList ret = new ArrayList();

			XmlNodeList fileList = manifest.GetElementsByTagName("file");

			foreach(XmlElement e in fileList)
			{
				string href = e.GetAttribute("href");
				// The decoded href is what gets compared with disk paths, so "a%20b.htm" matches
				// the file "a b.htm".
				string newHref = Uri.UnescapeDataString(href);
				if(!ret.Contains(newHref)) ret.Add(newHref);
				// This rewrites the href in the loaded document as a side effect; it only persists
				// if the manifest is saved.
				href = href.Replace(" ", "%20");
				// A literal plus sign is rewritten to %2B so it still names a plus sign.
				href = href.Replace("+", "%2B");
				e.SetAttribute("href", href);
			}

			return ret;
		}

		//Just returns all items in a that don't appear in b;
		private static ArrayList GetFilesInANotInB(ArrayList a, ArrayList b)
		{
			ArrayList retList = new ArrayList();

			foreach(string file in a)
			{
				if(!b.Contains(file)) retList.Add(file);
			}

			return retList;
		}

		private static ArrayList RemoveScormFiles(ArrayList list)
		{
			ArrayList retList = new ArrayList();

			foreach(string file in list)
			{
				string fileName = file.Substring(file.LastIndexOf("\\")+1);
				// Matching is on the lower-cased bare file name, so a schema file like "LOM.XSD"
				// in any subfolder is excluded too.
				if(!scormFiles.Contains(fileName.ToLowerInvariant())) retList.Add(file);
			}

			return retList;
		}

		//Get all files that are mentioned in the metadata section of the manifest
		private static ArrayList GetAllMetadataFilesInManifest(XmlDocument manifest)
		{
			ArrayList ret = new ArrayList();

			// The lookup uses the qualified name, so it only finds location elements written with
			// the "adlcp" prefix.
			XmlNodeList fileList = manifest.GetElementsByTagName("adlcp:location");

			foreach(XmlElement e in fileList)
			{

				string newHref = Uri.UnescapeDataString(e.InnerText);
				if(!ret.Contains(newHref)) ret.Add(newHref);
			}

			return ret;
		}


		//In the case of files found in the file directory that are missing from the manifest, we create a 
		//random resource element to put them all under. And we are obviously going to call it "MISC_FILES".
		private static XmlElement AddMiscResourcesElementToManifest(XmlDocument manifest, int scormVersion)
		{
			//Create the new resource element
			XmlElement n;
			if(scormVersion == SCORM_11)
			{
				n = manifest.CreateElement("resource", "http://www.imsglobal.org/xsd/imscp_v1p1");
			}
			else if(scormVersion == SCORM_12)
			{
				n = manifest.CreateElement("resource", "http://www.imsproject.org/xsd/imscp_rootv1p1p2");
			}
			else
			{
				n = manifest.CreateElement("resource", "http://www.imsglobal.org/xsd/imscp_v1p1");
			}
			// The fixed identifier MISC_FILES is what AddDependencies points every other resource
			// at.
			n.SetAttribute("identifier", "MISC_FILES");
			if(scormVersion == SCORM_11)
			{
				n.SetAttribute("scormtype", "http://www.imsglobal.org/xsd/imscp_v1p1", "asset");
			}
			else if(scormVersion == SCORM_12)
			{
                n.SetAttribute("scormtype", "http://www.adlnet.org/xsd/adlcp_rootv1p2", "asset");
			}
			else
			{
				// Version 2004 spells the attribute scormType with a capital T, unlike the earlier
				// versions.
				n.SetAttribute("scormType", "http://www.adlnet.org/xsd/adlcp_v1p3", "asset");
			}
			n.SetAttribute("type", "webcontent");
			

			//Find the resources element in the manifest
			XmlNodeList resourcesNodes = manifest.GetElementsByTagName("resources");

			// With no resources element the new node is still returned and filled but never
			// attached, so its files do not reach the saved manifest.
			if(resourcesNodes.Count > 0)
			{
				//Get the resources element
				XmlElement resources = (XmlElement)resourcesNodes[0];

				//Append the new node
				resources.AppendChild(n);
			}

			//Also add a comment to say that the resource was added by the publishing system
			XmlComment c = manifest.CreateComment("Audited by Example Publisher (www.publisher.example) " + System.DateTime.Now.ToShortDateString() + ". Files found in course directory structure, but not listed as resource files elsewhere in this manifest.");
			n.AppendChild(c);

			return n;
		}

		private static void AddFileElementToResourceElement(string href, XmlElement miscResource, XmlDocument manifest, int scormVersion)
		{
			XmlElement e;

			if(scormVersion == SCORM_11)
			{
				e = manifest.CreateElement("file", "http://www.imsglobal.org/xsd/imscp_v1p1");
			}
			else if(scormVersion == SCORM_12)
			{
				e = manifest.CreateElement("file", "http://www.imsproject.org/xsd/imscp_rootv1p1p2");
			}
			else
			{
				e = manifest.CreateElement("file", "http://www.imsglobal.org/xsd/imscp_v1p1");
			}
			href = href.Replace(" ", "%20");
			href = href.Replace("+", "%2B");
			e.SetAttribute("href", href);
			miscResource.AppendChild(e);
		}

		private static int GetScormVersion(XmlDocument manifest)
		{
			string ns = manifest.DocumentElement.NamespaceURI;

			//Since the document can only have one root element, we can check to see if's not the 1.2 version
			//by seeing if the root element namespace is not the 1.2 namespace
			if(ns == "http://www.imsproject.org/xsd/imscp_rootv1p1p2")
			{
				return SCORM_12;
			}
			else if(manifest.DocumentElement.Name == "content")
			{
				return SCORM_11;
			}

			else if(ns == "http://www.imsglobal.org/xsd/imscp_v1p1")
			{
				return SCORM_2004;
			}
            else
            {
                // Any unrecognised root namespace aborts the whole verification with an exception
                // instead of adding an error.
                throw new ApplicationException("Root Namespace in manifest not recognized: " + ns);
            }
		}

		//Ensure all resource elements will have the folled
		//<dependency identifierref="MISC_FILES">
		private static void AddDependencies(XmlDocument manifest, int scormVersion)
		{
			XmlNodeList resources = manifest.GetElementsByTagName("resource");
			ArrayList haveMiscResource = new ArrayList();
			// MISC_FILES is seeded so the new resource never gets a dependency on itself.
			haveMiscResource.Add("MISC_FILES");
			//First create an arraylist of all folks that already have the problem
			foreach(XmlElement res in resources)
			{

				XmlNodeList dependencies = res.GetElementsByTagName("dependency");

				foreach(XmlElement d in dependencies)
				{
					// The attribute name read here is "indentifierref", which differs from the
					// "identifierref" written below.
					string identifierref = d.GetAttribute("indentifierref");
					if(!haveMiscResource.Contains(identifierref)) haveMiscResource.Add(identifierref);
				}
			}

			//Now go through the resource list, and append any resource that didn't already have
			//a misc_files resource
			foreach(XmlElement res in resources)
			{
				string id = res.GetAttribute("identifier");
				// A resource is skipped when its own identifier is already in the list, either
				// MISC_FILES or an identifier some dependency already refers to.
				if(!haveMiscResource.Contains(id))
				{
					//Create the new resource element
					XmlElement n;
					if(scormVersion == SCORM_11)
					{
						n = manifest.CreateElement("dependency", "http://www.imsglobal.org/xsd/imscp_v1p1");
					}
					else if(scormVersion == SCORM_12)
					{
						n = manifest.CreateElement("dependency", "http://www.imsproject.org/xsd/imscp_rootv1p1p2");
					}
					else
					{
						n = manifest.CreateElement("dependency", "http://www.imsglobal.org/xsd/imscp_v1p1");
					}
					n.SetAttribute("identifierref", "MISC_FILES");
					res.AppendChild(n);
				}
			}
		}

		//Pass in the base directory and a list of files listed in the manifest to check if they are missing from
		//the file system
		private static ArrayList GetFilesInManifestMissingFromFilesystem(string baseDir, ArrayList resourceFiles)
		{
			ArrayList missingFiles = new ArrayList();

			foreach(String resourceFile in resourceFiles)
			{
				bool missingFlag = false;
				string resourceFileFullPath = Path.Combine(baseDir, resourceFile);
				if (! File.Exists(resourceFileFullPath))
				{
					//possible it is querystringed
					if (resourceFileFullPath.IndexOf("?") > -1)
					{
						//remove the querystring and check if it exists
						resourceFileFullPath = resourceFileFullPath.Substring(0,resourceFileFullPath.IndexOf("?"));
						if (! File.Exists(resourceFileFullPath))
						{
							missingFlag = true;
						}
					}
					else
					{
						missingFlag =true;
					}
				}

				if(missingFlag)
				{
					missingFiles.Add(resourceFile);
				}
			}

			return missingFiles;
		}

		//Removes the file element from the resource that uses this as a reference. If a resource ends up with 
		//no files we may need to do more, but we'll deal with that when we get to it.
		private static void RemoveFileElement(string missingFile, XmlDocument manifest)
		{
			XmlNodeList files = manifest.GetElementsByTagName("file");

			ArrayList fileList = new ArrayList();

			foreach(XmlElement file in files)
			{
				string href = file.GetAttribute("href");

				if(Uri.UnescapeDataString(href) == missingFile)
				{
					fileList.Add(file);
				}
			}

			//Cycle through again, needed so during the first round we don't alter what
			//we are in the middle of looking at
			foreach(XmlElement file in fileList)
			{
				file.ParentNode.RemoveChild(file);
			}
		}

		//Saves the new manifest file and backs up the old manifest with the addendum .bak
		private static void Save(XmlDocument manifest, string manifestPath)
		{
			string path = Path.GetFullPath(manifestPath);
			string directory = Path.GetDirectoryName(path);
			File.Copy(path,directory+@"\imsmanifest.bak", true);
			manifest.Save(path);
		}

		/// <summary>
		/// The first parameter is the manifest directory, not the manifest file itself.
		/// </summary>
		public static ArrayList checkFileExistenceAndHrefCase(string manifestFilePath, string href)
		{
		    ArrayList retList = new ArrayList();
		        
		    string hrefWithoutQueryOrLocationString = href;
			int hrefParamIndex = hrefWithoutQueryOrLocationString.IndexOf('?');
			if(hrefParamIndex != -1)
			{
			     hrefWithoutQueryOrLocationString = hrefWithoutQueryOrLocationString.Substring( 0, hrefParamIndex );
			}
			hrefParamIndex = hrefWithoutQueryOrLocationString.IndexOf('#');
			if(hrefParamIndex != -1)
			{
			     hrefWithoutQueryOrLocationString = hrefWithoutQueryOrLocationString.Substring( 0, hrefParamIndex );
			}

			string[] refPaths = hrefWithoutQueryOrLocationString.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			ArrayList refPathAr = new ArrayList();
			foreach( string refPath in refPaths )
			{
			    // ".." undoes the previous segment; a leading ".." has nothing to undo and is
			    // kept, e.g. "a/../b.htm" becomes "b.htm" but "../b.htm" stays as it is.
			    if(refPath.Equals("..") && refPathAr.Count > 0)
                    refPathAr.RemoveAt(refPathAr.Count-1);
                else
			        refPathAr.Add( refPath );
			}

			// An href that is empty or only slashes, "?" or "#" has no file name left to check.
			if(refPathAr.Count == 0)
			{
			    retList.Add(
			                Integration.Implementation.GetString(
			                                                     ImportHelper.GetError(ErrorCodes.ResourceHrefNoFileNameError)
			                                                     )
			                );
			    
			    return retList;

			}

			StringBuilder manifestFilePathToUse = new StringBuilder();
			foreach( string refPath in refPathAr )
			{
			    manifestFilePathToUse.Append( refPath );
                manifestFilePathToUse.Append(Path.DirectorySeparatorChar);
			}
			// The trailing separator added by the loop is cut off, e.g. segments a and b.htm give
			// "a\b.htm".
			hrefWithoutQueryOrLocationString = manifestFilePathToUse.ToString(0, manifestFilePathToUse.Length-1);
		    
		    string directoryPath = Path.Combine(manifestFilePath, hrefWithoutQueryOrLocationString);
		    // On a case-insensitive file system this succeeds whatever the letter case; the
		    // enumeration below recovers the real spelling.
		    if (File.Exists( directoryPath ) )
		    {
		        foreach (string file in Directory.GetFiles(manifestFilePath, hrefWithoutQueryOrLocationString))
		        {
		            // This ordinal comparison is what detects the case mismatch: the found name
		            // has the on-disk spelling.
		            if (directoryPath.Equals(file))
		            {
                        return retList;
                    }
		        }

		        retList.Add(
		                    Integration.Implementation.GetString(
		                                                     ImportHelper.GetError(ErrorCodes.ResourceHrefCaseMismatchError)+href
		                                                     )
		                    );
            }
            else
            {
                retList.Add(
		                    Integration.Implementation.GetString(
		                                                         ImportHelper.GetError(ErrorCodes.ResourceHrefFileNotFoundError)+href
		                                                         )
		                    );
            }

            return retList;
        }
	}
}
