/*
 * Gathers metadata records from a manifest metadata element and parses each one. The constructor
 * asks fetchLOMs for every lom element (external files named by location children, inline lom
 * children, and the element itself when its name contains "lom") and hands each to Parse in that
 * order. Failures while loading an external file become parser warnings rather than exceptions, so
 * one bad location does not stop the rest.
 */
using TorsaNor.ScormContentPlayer.Util;
using System;
using System.Collections;
using System.IO;
using System.Xml;

namespace TorsaNor.ScormContentPlayer.Logic
{
	[Serializable]
	public class ScormMetaData : MetaData
	{
		public ScormMetaData()
		{}

		public ScormMetaData(XmlElement elMetaData, string manifestFilePath, string manifestUrlParameters)
		{			
			// The order follows the child nodes of elMetaData, with the element itself appended
			// last.
			XmlElement[] loms = fetchLOMs(elMetaData, manifestFilePath, manifestUrlParameters);
			foreach (XmlElement lom in loms)
			{
				Parse(lom);
			}
		}

		/// <summary>
		/// Consolidates the external lom files and the local lom element, then returns them.
		/// </summary>
		/// <param name="elMetaData">The metadata element of interest.</param>
		/// <param name="manifestFilePath">The file path to the manifest file.</param>
		/// <returns>the list of lom elements</returns>
		public XmlElement[] fetchLOMs(XmlElement elMetaData, string manifestFilePath, string manifestUrlParameters)
		{
			ArrayList loms = new ArrayList();
			// This xml:base value is prefixed to every location text, both for the containment
			// check and for the load path.
			string baseLocation = XmlFunctions.GetXmlBase(elMetaData);
			foreach (XmlNode curNode in elMetaData.ChildNodes)
			{
				if (curNode.LocalName == "location" && !XmlUtils.IsEmptyElement(curNode))
				{					
					try 
					{
						// The check runs on the combined base and location text before the URL
						// parameters are added, so a rejected location is skipped with a warning
						// and never opened.
						if (!StaysWithinBase(baseLocation + curNode.InnerText.Trim()))
						{
							this.AddParserWarning(Integration.Implementation.GetString(Logic.Helpers.ImportHelper.GetError(ErrorCodes.CouldNotOpenExternalMetadataError),
								manifestFilePath + @"\" + baseLocation + curNode.InnerText.Trim(),
								"The external metadata location " + curNode.InnerText.Trim() + " refers to a file outside of the package."));
							continue;
						}
						// Forward slashes become backslashes to match the backslash-joined load
						// path; manifestUrlParameters is appended after the containment check and
						// is not inspected by it.
						string relMetaDataPath = curNode.InnerText.Trim().Replace("/", @"\") + manifestUrlParameters;
						XmlDocument doc = XmlFunctions.LoadPotentiallyDifficultXMLDoc(manifestFilePath + @"\" + baseLocation + relMetaDataPath, "lom");
						XmlElement lom = XmlFunctions.GetImmediateChildByName(doc, "lom");
						if (lom == null)
						{
							this.AddParserWarning(Integration.Implementation.GetString(Logic.Helpers.ImportHelper.GetError(ErrorCodes.CouldNotOpenExternalMetadataError),
								manifestFilePath + @"\" + baseLocation + relMetaDataPath,
								"The external metadata file " + curNode.InnerText.Trim() + " was found, but did not contain a lom element at the root of the document."));
						}
						else
						{
							loms.Add(lom);
						}
					}
					catch (FileNotFoundException e)
					{
						// A missing file reports only the exception message, while any other
						// failure reports the full exception text.
						this.AddParserWarning(Integration.Implementation.GetString(Logic.Helpers.ImportHelper.GetError(ErrorCodes.CouldNotOpenExternalMetadataError),
							manifestFilePath + @"\" + baseLocation + curNode.InnerText.Trim(), e.Message));
					}
					catch (Exception e)
					{
						this.AddParserWarning(Integration.Implementation.GetString(Logic.Helpers.ImportHelper.GetError(ErrorCodes.CouldNotOpenExternalMetadataError),
							manifestFilePath + @"\" + baseLocation + curNode.InnerText.Trim(), e.ToString()));
					}
				}
				else if (curNode.LocalName == "lom" && !XmlUtils.IsEmptyElement(curNode))
				{
					loms.Add(curNode);
				}
			}
			if (elMetaData.Name.IndexOf("lom") > -1)
			{
				loms.Add(elMetaData);
			}
			XmlElement[] retval = new XmlElement[loms.Count];
			for (int i = 0; i < retval.Length; i++)
				retval[i] = (XmlElement)loms[i];
			return retval;
		}

		/// <summary>
		/// Checks that a relative location does not leave the folder it is resolved against.
		/// </summary>
		private static bool StaysWithinBase(string relativePath)
		{
			// depth counts folders entered below the base. Dropping below zero means the path
			// climbed above it: "meta/../../x.xml" goes 1, 0, -1 and returns false, while
			// "a/../b.xml" ends at 1 and passes.
			int depth = 0;
			foreach (string segment in relativePath.Split('\\', '/'))
			{
				if (segment.Length == 0 || segment == ".")
				{
					continue;
				}
				// A segment with a colon, such as a drive prefix, is rejected outright.
				if (segment.IndexOf(':') >= 0)
				{
					return false;
				}
				// Segments made only of dots and spaces, such as ".." or "... ", each count as one
				// step up.
				if (segment.TrimEnd('.', ' ').Length == 0)
				{
					depth--;
					if (depth < 0)
					{
						return false;
					}
				}
				else
				{
					depth++;
				}
			}
			return true;
		}
	}
}
