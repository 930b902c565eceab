/*
 * Fills the roster tables and check boxes of sign-in sheet templates. RosterTransforms maps every
 * attendee tag to one RowTransform and every speaker tag to another. The first tagged control met
 * in a table row therefore expands the whole row into one copy per item plus blank copies. Later
 * controls of that row find it marked or detached and return. Each copy's controls are filled by
 * their own tag through a field map. CheckBoxTransform sets a check box and its visible glyph from
 * a condition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Office2010.Word;
using DocumentFormat.OpenXml.Wordprocessing;

namespace BrasaRa.DataObjects.OpenXML.SignInSheetTransforms
{
    /// <summary>What the CLE attendance sheet needs beyond the event: whether it is the online roster.</summary>
    public class CleAttendanceSheetTransformData
    {
        /// <summary>
        /// True for the online roster. False, or no object at all, checks the classroom box
        /// instead.
        /// </summary>
        public bool IsOnline;
    }

    /// <summary>
    /// Repeats the table row that holds the control: one copy per item (attendee or speaker), then the blank rows asked
    /// for, each copy's tagged controls filled from its item. The template's row is replaced by the copies; the other
    /// controls of that row, met later, find it already done.
    /// </summary>
    public class RowTransform<T> : ITransform where T : class
    {
        /// <summary>
        /// Annotation put on a template row once it has been expanded; it is compared by reference.
        /// </summary>
        private static readonly object Done = new object();
        private readonly Func<TransformData, List<T>> _items;
        private readonly Func<TransformData, int> _blanks;
        private readonly Dictionary<string, Func<T, string>> _fields;

        public RowTransform(Func<TransformData, List<T>> items, Func<TransformData, int> blanks, Dictionary<string, Func<T, string>> fields)
        {
            _items = items;
            _blanks = blanks;
            _fields = fields;
        }

        public void Run(Text element, SdtContentCheckBox checkBox, TransformData data)
        {
            TableRow row = element.Ancestors<TableRow>().FirstOrDefault();
            if (row == null)
            {
                // not in a table: the control shows the first item only
                T first = _items(data).FirstOrDefault();
                // With no items the text is cleared; otherwise the control's own tag picks which
                // field of the first item is shown.
                element.Text = first == null ? "" : Fill(element, first);
                return;
            }
            // A row that carries Done, or has no parent because it was already removed, was
            // expanded by a sibling control.
            if (row.Annotation<object>() == Done || row.Parent == null)
            {
                return;
            }
            // The mark is set before cloning, and each copy drops its annotations, so copies are
            // never mistaken for the expanded template.
            row.AddAnnotation(Done);
            OpenXmlElement after = row;
            // Items come first, then nulls for the blank rows, and a negative blank count gives
            // none. For example, 3 attendees and 2 blanks yield 5 rows, and the last 2 have every
            // control emptied.
            foreach (T item in _items(data).Cast<T>().Concat(Enumerable.Repeat<T>(null, Math.Max(0, _blanks(data)))))
            {
                var copy = (TableRow)row.CloneNode(true);
                copy.RemoveAnnotations<object>();
                // Every tagged control of the copy is written. One whose tag is not in this field
                // map, such as an event field, gets an empty string.
                foreach (SdtElement control in copy.Descendants<SdtElement>())
                {
                    Text text = control.Descendants<Text>().FirstOrDefault();
                    if (text != null)
                    {
                        text.Text = item == null ? "" : Fill(control, item);
                    }
                }
                // Each copy goes after the previous one, which keeps item order. Removing the
                // template row means no items and no blanks leave no row.
                after.InsertAfterSelf(copy);
                after = copy;
            }
            row.Remove();
        }

        private string Fill(OpenXmlElement control, T item)
        {
            SdtElement sdt = control as SdtElement ?? control.Ancestors<SdtElement>().FirstOrDefault();
            DocumentFormat.OpenXml.Wordprocessing.Tag tag = sdt == null ? null : sdt.Descendants<DocumentFormat.OpenXml.Wordprocessing.Tag>().FirstOrDefault();
            Func<T, string> field;
            // Looks up the tag of the control or of its enclosing control. An untagged control, an
            // unknown tag and a null field value all give an empty string.
            return tag != null && tag.Val != null && _fields.TryGetValue(tag.Val.Value, out field) ? field(item) ?? "" : "";
        }
    }

    /// <summary>The roster rows of a sign-in sheet: attendees (with blank rows for walk-ins) and speakers.</summary>
    public static class RosterTransforms
    {
        public static Dictionary<string, ITransform> All()
        {
            // Tag names are matched ignoring case.
            var attendeeFields = new Dictionary<string, Func<AttendeeInfo, string>>(StringComparer.OrdinalIgnoreCase)
            {
                { "AttendeeName", a => a.Name },
                { "AttendeeFirstName", a => a.FirstName },
                { "AttendeeLastName", a => a.LastName },
                { "AttendeePhone", a => a.Phone },
                { "AttendeeJobTitle", a => a.JobTitle },
                { "AttendeeLocation", a => a.Location },
                { "AttendeeEmail", a => a.Email },
                { "AttendeeManager", a => a.Manager },
                { "AttendeeCustomField1", a => a.CustomFieldValue1 },
                { "AttendeeCustomField2", a => a.CustomFieldValue2 },
                { "AttendeeCustomField3", a => a.CustomFieldValue3 },
                { "AttendeeCustomField4", a => a.CustomFieldValue4 },
                { "AttendeeCustomField5", a => a.CustomFieldValue5 },
                { "AttendeeCustomField6", a => a.CustomFieldValue6 },
                { "AttendeeCustomField7", a => a.CustomFieldValue7 },
                { "AttendeeCustomField8", a => a.CustomFieldValue8 },
                { "AttendeeCustomField9", a => a.CustomFieldValue9 },
                { "AttendeeCustomField10", a => a.CustomFieldValue10 }
            };
            var speakerFields = new Dictionary<string, Func<SpeakerInfo, string>>(StringComparer.OrdinalIgnoreCase)
            {
                { "SpeakerName", s => s.Name },
                { "SpeakerPhone", s => s.Phone }
            };
            var attendees = new RowTransform<AttendeeInfo>(d => d.Attendees, d => d.AdditionalBlankRegistrants, attendeeFields);
            var speakers = new RowTransform<SpeakerInfo>(d => d.Speakers, d => d.AdditionalBlankSpeakers, speakerFields);
            // Each tag points to the shared instance of its roster. If a tag appeared in both
            // maps, the speaker entry would win, since it is written last.
            var all = new Dictionary<string, ITransform>(StringComparer.OrdinalIgnoreCase);
            foreach (string tag in attendeeFields.Keys)
            {
                all[tag] = attendees;
            }
            foreach (string tag in speakerFields.Keys)
            {
                all[tag] = speakers;
            }
            return all;
        }
    }

    /// <summary>The CLE attendance sheet's format boxes: checked for the online roster or for the classroom one.</summary>
    public class CheckBoxTransform : ITransform
    {
        private readonly Func<TransformData, bool> _isChecked;

        public CheckBoxTransform(Func<TransformData, bool> isChecked)
        {
            _isChecked = isChecked;
        }

        public void Run(Text element, SdtContentCheckBox checkBox, TransformData data)
        {
            bool value = _isChecked(data);
            if (checkBox != null)
            {
                // Sets the state of the Word 2010 check box element when the control has one.
                checkBox.Checked = new DocumentFormat.OpenXml.Office2010.Word.Checked { Val = value ? OnOffValues.One : OnOffValues.Zero };
            }
            // The visible glyph is a ballot box with an X or an empty ballot box. It is written
            // even when no check box element exists.
            element.Text = value ? "\u2612" : "\u2610";
        }
    }

    public static class CleAttendanceSheetTransforms
    {
        public static Dictionary<string, ITransform> All()
        {
            return new Dictionary<string, ITransform>
            {
                { "CleFormatOnline", new CheckBoxTransform(d => d.CleAttendanceSheet != null && d.CleAttendanceSheet.IsOnline) },
                { "CleFormatClassroom", new CheckBoxTransform(d => d.CleAttendanceSheet == null || !d.CleAttendanceSheet.IsOnline) }
            };
        }
    }
}
