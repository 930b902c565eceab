using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using BrasaRa.DataObjects.OpenXML.SignInSheetTransforms;
using CalendarEvent = BrasaRa.DataObjects.Entities.CalendarEvent;

namespace BrasaRa.DataObjects.OpenXML
{
    /// <summary>A person on an event's roster, as a sign-in sheet prints it.</summary>
    public class AttendeeInfo
    {
        public int UserId;
        public bool OnVirtualRoster;
        public bool UserDisabled;
        public string FirstName;
        public string LastName;
        public string Name;
        public string Phone;
        public string JobTitle;
        public string Location;
        public string Email;
        public string Manager;
        public string CustomFieldValue1;
        public string CustomFieldValue2;
        public string CustomFieldValue3;
        public string CustomFieldValue4;
        public string CustomFieldValue5;
        public string CustomFieldValue6;
        public string CustomFieldValue7;
        public string CustomFieldValue8;
        public string CustomFieldValue9;
        public string CustomFieldValue10;
    }

    /// <summary>An instructor or other contact of an event, as a sign-in sheet prints it.</summary>
    public class SpeakerInfo
    {
        public int UserId;
        public string Name;
        public string Phone;
    }

    /// <summary>What a sign-in sheet's transforms fill the template's content controls with.</summary>
    public class TransformData
    {
        public SSTimeZone TimeZone;
        public CalendarEvent CalendarEvent;
        public CleAttendanceSheetTransformData CleAttendanceSheet;
        public TrainingCourse TrainingCourse;
        public List<AttendeeInfo> Attendees = new List<AttendeeInfo>();
        public List<SpeakerInfo> Speakers = new List<SpeakerInfo>();
        public int AdditionalBlankSpeakers;
        public int AdditionalBlankRegistrants;
    }

    /// <summary>Fills one tagged content control of a template.</summary>
    public interface ITransform
    {
        /// <summary>Writes into the control's first text (and its check box, if it is one).</summary>
        void Run(Text element, DocumentFormat.OpenXml.Office2010.Word.SdtContentCheckBox checkBox, TransformData data);
    }

    public static class WordprocessingDocumentExtensions
    {
        /// <summary>The content controls of the document's body, headers and footers (a copy: transforms may add or remove rows).</summary>
        public static List<SdtElement> ContentControls(this WordprocessingDocument document)
        {
            var parts = new List<OpenXmlPart> { document.MainDocumentPart };
            parts.AddRange(document.MainDocumentPart.HeaderParts);
            parts.AddRange(document.MainDocumentPart.FooterParts);
            return parts.Where(p => p.RootElement != null).SelectMany(p => p.RootElement.Descendants<SdtElement>()).ToList();
        }
    }
}
