/*
 * Wraps a parsed CRS file as metadata: builds one metadata instance from the course title,
 * description and version, adds it through the base class, and keeps the file for CourseFile.
 */
using System;

namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// Summary description for AiccMetaData.
    /// </summary>
    [Serializable()]
	public class AiccMetaData : MetaData
	{
		private CrsFile crsFile;

		public AiccMetaData() : base()
		{
		}

		public AiccMetaData( CrsFile crsFile ):base()
		{
			this.crsFile = crsFile;

			MetaDataInstance instance = new MetaDataInstance();

			instance.Title = new LangString( crsFile.Title );
			instance.Description = new LangString( crsFile.Description );
			instance.Version = new LangString( crsFile.Version );

			AddMetadataInstance( instance );
		}

		public CrsFile CourseFile
		{
			get { return crsFile; }
		}
	}
}
