/*
 * Builds a learning object from parsed AICC course data: a course file gives the root aggregation,
 * a descriptor line alone gives an aggregation, and a descriptor line plus an assignable-unit line
 * gives a SCO. Each constructor sets the type first, then fills identifiers, the title and the
 * first metadata instance, creating that instance when none exists. Bad input values, such as
 * over-long titles or unparsable mastery scores, time limit actions or maximum times, become
 * parser warnings and do not stop the import.
 */
using System;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using TorsaNor.ScormContentPlayer.Logic.Helpers;
using System.Text;

namespace TorsaNor.ScormContentPlayer.Logic
{
	[Serializable()]
	public class AiccLearningObject : LearningObject
	{

		public AiccLearningObject()
		{
		}

		public AiccLearningObject(DesLine desLine)
		{
			// A descriptor line without an assignable-unit line has no launchable file, so it is
			// typed as an aggregation rather than a SCO.
			Type = new ScormType(ScormTypeValue.AGGREGATION);
			PopulateInfoAvailableFromDesLine(desLine);
		}

		public AiccLearningObject(DesLine desLine, AuLine auLine) {
			Type = new ScormType(ScormTypeValue.SCO);
			PopulateInfoAvailableFromDesLine(desLine);
			PopulateInfoAvailableFromAuLine(auLine);
		}

		public AiccLearningObject(CrsFile crsFile)
		{
			Type = new ScormType(ScormTypeValue.AGGREGATION);

			// The first existing metadata instance is reused, so course-level title, description
			// and version are written onto it instead of adding a second instance.
			MetaDataInstance courseInstance;
			if (MetaData.AllMetaData.Length > 0)
				courseInstance = MetaData.AllMetaData[0];
			else
			{
				courseInstance = new MetaDataInstance();
				MetaData.AddMetadataInstance(courseInstance);
			}

			courseInstance.Description = new LangString(crsFile.Description);

			Title = crsFile.Title;
			// Titles are cut to 200 characters; a 250-character title keeps its first 200, adds a
			// warning, and the metadata title below gets the shortened value.
			if (Title.Length > 200) {
				Title = Title.Substring(0, 200);
				AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.AiccTitleTooLongError)));
			}
			courseInstance.Title = new LangString(Title);
			courseInstance.Version = new LangString(crsFile.Version);

			// The course root always uses the fixed identifier "ROOT" for both item and resource.
			ItemIdentifier = "ROOT";
			ResourceIdentifier = "ROOT";

			ExternalIdentifier = crsFile.CourseId;
		}

		private void PopulateInfoAvailableFromAuLine(AuLine auLine) {
			Href = auLine.FileName;
			Parameters = auLine.WebLaunch;
			DataFromLms = auLine.CoreVendor;
            // A missing or empty mastery score leaves MasteryScore untouched and adds no warning.
            if (!string.IsNullOrEmpty(auLine.MasteryScore)) {
                // A fresh NumberFormatInfo makes the parse independent of the server's culture
                // settings.
                if (ParserUtil.IsValidDouble(auLine.MasteryScore, System.Globalization.NumberStyles.Any, new System.Globalization.NumberFormatInfo())) {
					MasteryScore = Double.Parse(auLine.MasteryScore, System.Globalization.NumberStyles.Any, new System.Globalization.NumberFormatInfo());
				} else {
					AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidDoubleError), "Mastery Score", auLine.MasteryScore));
				}
			}
			// The time limit action and the maximum time are parsed in separate try blocks, so a
			// bad value in one still lets the other be read.
			try {
				TimeLimitAction = new TimeLimitAction(auLine.TimeLimitAction);
			} catch (ManifestFormatException e) {
				AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.AuFileTimeLimitActionError), auLine.TimeLimitAction, e.Message));
			}
			try {
				MaxTimeAllowed = new ScormTimeSpan(auLine.MaxTimeAllowed);
			} catch (ManifestFormatException e) {
				AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.AuFileMaxTimeError), auLine.MaxTimeAllowed, e.Message));
			}
		}

		private void PopulateInfoAvailableFromDesLine(DesLine desLine)
		{
			// The descriptor's system id serves as both item and resource identifier.
			ItemIdentifier = desLine.SystemId;
			ResourceIdentifier = desLine.SystemId;

			ExternalIdentifier = desLine.DeveloperId;

			//set metadata title
			Title = desLine.Title;
			if (Title.Length > 200)
			{
				Title = Title.Substring(0, 200);
				AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.DesTitleExceedsMaximumLength), ItemIdentifier));
			}

			MetaDataInstance instance;
			if (MetaData.AllMetaData.Length > 0)
				instance = MetaData.AllMetaData[0];
			else
			{
				instance = new MetaDataInstance();
				MetaData.AddMetadataInstance(instance);
			}
			
			// The title stored in metadata is the already truncated one.
			instance.Title = new LangString(Title);
			instance.Description = new LangString(desLine.Description);
		}

	}

}
