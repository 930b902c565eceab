/*
 * Builds Word sign-in sheets for one or more calendar events and streams them back to the browser.
 * For each event it copies a Classroom or Online .docx template into the event's attachment folder
 * and fills the template's content controls through tag-keyed transforms. When several events are
 * requested, the sheets are bundled into one zip. Page_Load parses the IDs, where a negative ID
 * means the online roster of that event, checks access and sets the template flags; click handlers
 * then run, and Page_PreRender rebuilds the drop-downs from those flags. Other handlers create
 * custom templates from an uploaded zip, download a template folder as a zip, delete custom
 * templates and save the user's template preferences.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.UI.WebControls;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using log4net;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.OpenXML;
using BrasaRa.DataObjects.OpenXML.SignInSheetTransforms;
using BrasaRa.DataObjects.OpenXML.Transforms;
using BrasaRa.Learner.Models;
using BrasaRa.WebComponents;
using Telerik.Web.UI;
using Apps = BrasaRa.DataObjects.Apps;
using CalendarEvent = BrasaRa.DataObjects.Entities.CalendarEvent;
using CompanyLocation = BrasaRa.DataObjects.Entities.CompanyLocation;
using Tag = DocumentFormat.OpenXml.Wordprocessing.Tag;
namespace BrasaRa.US.USD {
  
  public partial class CalendarEventSignInSheet : SS_BasePage {
    /// <summary>
    /// Loaded in Page_Load from the first requested ID, then replaced by the parent event when the
    /// parent's positive ID is also in the request.
    /// </summary>
    protected CalendarEvent   CalendarEvent     = new CalendarEvent();
	 /// <summary>
	 /// Either "Custom" or "BuiltIn", following rblTemplateType; Page_PreRender resets it to
	 /// "BuiltIn" when no custom template folders exist.
	 /// </summary>
	 protected string          TemplateType      = "BuiltIn";
	 /// <summary>
	 /// Either "Custom" or "BuiltIn", following rblCustomTemplate, which drives the
	 /// template-management controls rather than sheet generation.
	 /// </summary>
	 protected string          CustomTemplateType= "BuiltIn";
    protected Framework       ss                = new Framework();
	 
	 /// <summary>
	 /// Each template folder is expected to hold these two files; btnCreateTemplate_Click extracts
	 /// only entries with these names from an uploaded zip.
	 /// </summary>
	 protected const string    ClassroomTemplateFileName = "Classroom.docx";
	 protected const string    OnlineTemplateFileName    = "Online.docx";

	/// <summary>
	/// Upload settings type for radUploadTemplate; Guid is copied from a static field created once
	/// per application domain, so every instance and request shares the same value.
	/// </summary>
	public class TemplateAsyncUploadConfiguration: IAsyncUploadConfiguration
	 { 
		 public string Guid = TemplateGuid;
		 private static readonly string TemplateGuid = System.Guid.NewGuid().ToString();
		 public string TargetFolder { get; set; }
		 public string TempTargetFolder { get; set; }
		 public int MaxFileSize { get; set; }
		 public TimeSpan TimeToLive { get; set; }
	 }

	 protected int             TrainingCourseID;

    /// <summary>
    /// True when rblTemplateType is "1"; chooses between the custom and built-in template roots for
    /// listing and for the download.
    /// </summary>
    protected bool            UseCustomTemplates    = false;
    /// <summary>
    /// True when rblCustomTemplate is "1"; chooses which root
    /// LoadDownloadCustomTemplatesDropDownList lists.
    /// </summary>
    protected bool            DownloadCustomTemplates = false;
    /// <summary>
    /// Event IDs as strings; a leading minus sign marks the online roster of that event.
    /// </summary>
    protected string[]        EventIDs;
    /// <summary>
    /// Empty until CreateSignInSheet creates the zip for a multi-event request; later calls in the
    /// same request use the non-empty path to add entries.
    /// </summary>
    protected string          ZipFilePath           = "";
    /// <summary>
    /// Set by each CreateSignInSheet call; after the loop it is the single sheet or the zip that
    /// the download handler streams.
    /// </summary>
    protected FileInfo        SignInFileInfo;
    
    protected void Page_Load(object sender, EventArgs e) {
      Trace.Write("Page_Load()-Begin", "");
      
      int calendarEventID;

		
      // In legacy mode, the IDs are derived from the event's meeting flags. Example: event 42 with
      // virtual only gives {"-42"}; with virtual and physical it gives {"42","-42"}; otherwise it
      // gives {"42"}.
      if (Request.QueryString["legacy"].ToBool(false)) {
        var calendarEvent = new CalendarEvent();
        calendarEvent.Retrieve(Request.QueryString["CalendarEventID"].ToInt());

        if (calendarEvent.VirtualMeetingEnabled && !calendarEvent.PhysicalMeetingEnabled) {
          EventIDs = new[] {$"-{calendarEvent.ID}"};
        } else if (calendarEvent.VirtualMeetingEnabled && calendarEvent.PhysicalMeetingEnabled) {
          EventIDs = new[] {$"{calendarEvent.ID}", $"-{calendarEvent.ID}"};
        } else {
          EventIDs = new[] {$"{calendarEvent.ID}"};
        }
      } else {
        // Otherwise the query string holds a comma-separated list such as "42,-42,57".
        EventIDs = Request.QueryString["CalendarEventID"].Split(',');
      }


      // The first ID, with its sign dropped, becomes the page's main event; Math.Abs is needed
      // because online entries are negative.
      calendarEventID = Math.Abs(EventIDs[0].ToInt());

      // Make sure the user has access to every requested calendar event.
      var departments = new Departments();
      if (!departments.CheckUserAccessForCalendarEvent(calendarEventID)) {
        Response.Redirect(ResolveClientUrl("~/Anonymous/DepartmentalAccessDenied.html"));
      }

      // Response.Redirect(string) ends the response, so the first denied event stops processing.
      foreach (var eventID in EventIDs.Skip(1)) {
        if (!departments.CheckUserAccessForCalendarEvent(Math.Abs(eventID.ToInt()))) {
          Response.Redirect(ResolveClientUrl("~/Anonymous/DepartmentalAccessDenied.html"));
        }
      }

      // Only the first event must load; any other ID is retrieved later, in the download loop.
      if (!CalendarEvent.Retrieve(calendarEventID)) {
        throw new ArgumentException("CalendarEventSignInSheet.aspx must be passed a valid calendar event id in the query string!");
      }

      if (EventIDs.Length > 0) {
        // If the main event is a child, the page switches to the parent when the parent's positive
        // ID was requested. Example: "57,50" with 57 a child of 50 loads event 50. A request of
        // "-50" alone would not match.
        var parentCalendarID = CalendarEvent.isChildCalendarEvent ? CalendarEvent.ParentCalendarID : CalendarEvent.ID;
        if (EventIDs.Contains($"{parentCalendarID}")) {
          CalendarEvent.Retrieve(parentCalendarID);
        }
      }

      // On the first request only, the saved template choice is restored; it is forced to built-in
      // ("0") when the custom root folder does not exist.
      if (!IsPostBack){
        rblTemplateType.SelectedValue = ss.session.currentUser.preferences.SignInSheetTemplateChoice.ToString();

        if (!Directory.Exists(Paths.GetSignInSheetsCustomTemplateFolder())) {
          rblTemplateType.SelectedValue = "0";
        }
      }

      // Recomputed on every request from the posted radio values, so click handlers see the
      // current choice.
      UseCustomTemplates          = (rblTemplateType.SelectedValue == "1");
      TemplateType                = (UseCustomTemplates) ? "Custom" : "BuiltIn";

      DownloadCustomTemplates     = (rblCustomTemplate.SelectedValue == "1");

      if (DownloadCustomTemplates) {
        CustomTemplateType = "Custom";
        btnCustomDeleteTemplate.Visible = true;
      }
      else {
        CustomTemplateType = "BuiltIn";
        btnCustomDeleteTemplate.Visible = false;
      }

      CustomTemplateType         = (DownloadCustomTemplates) ? "Custom" : "BuiltIn";

      // Because the Guid is static, the target is always the same subfolder of the temp template
      // folder; btnCreateTemplate_Click reads the upload from it and deletes it.
      var asyncUploadConfiguration = radUploadTemplate.CreateDefaultUploadConfiguration<TemplateAsyncUploadConfiguration>();
      var guid = asyncUploadConfiguration.Guid;
      var targetFolder = Paths.GetSignInSheetsTempTemplateFolder() + @"\" + guid;
      radUploadTemplate.TargetFolder = targetFolder;
    } //Page_Load



	 /// <summary>
	 /// Runs after any click handler, so the lists are rebuilt from the state the handlers left.
	 /// </summary>
	 protected void Page_PreRender(object sender, EventArgs e) { 
		 //Check to see if there are customTemplates
		 string[] customSelectableDirectories;
		 // A missing or unreadable custom root is treated the same as having no custom templates.
		 try{
			 customSelectableDirectories = Directory.GetDirectories(Paths.GetSignInSheetsCustomTemplateFolder());
		 }
		 catch (Exception){
			 customSelectableDirectories = null;
		 }

		 bool foundCustomDirectories = customSelectableDirectories != null && customSelectableDirectories.Length > 0;
		 
		 if(foundCustomDirectories){
			 rblTemplateType.Visible = true;
			 rblCustomTemplate.Visible = true;
		 }
		 else{
			 // With no custom templates, both radio lists are hidden and all flags are forced to
			 // built-in, so the list loads below read the built-in root.
			 rblTemplateType.Visible = false;
			 rblTemplateType.SelectedValue = "0";
			 UseCustomTemplates = false;
			 TemplateType = "BuiltIn";
			 
			 rblCustomTemplate.Visible = false;
			 rblCustomTemplate.SelectedValue = "0";
			 CustomTemplateType = "BuiltIn";
		 }
		 
		 // Must follow the reset above, because UseCustomTemplates decides which root is listed.
		 LoadTemplatesDropDownList();

		 if(!IsPostBack){
			 try {
				 // FindByText returns null for an unknown saved name, and reading .Value then
				 // throws; the catch falls back to the first template.
				 ddlSignInSheetTemplates.SelectedValue = ddlSignInSheetTemplates.Items.FindByText(ss.session.currentUser.preferences.SignInSheetTemplate.ToString()).Value;
			 }
			 catch (Exception){
				 ddlSignInSheetTemplates.SelectedIndex = 0;
			 }
		 }

	 	 LoadAudiencesDropDownList();
		 LoadDownloadCustomTemplatesDropDownList();

		 //Delete all empty directories in the temp folder after an upload and before a postback. This will cause empty directories when the user is uploading, but it should not cause any problems.
		 if(Directory.GetDirectories(Paths.GetSignInSheetsTempTemplateFolder()).Length > 0){
			 var directories = Directory.GetDirectories(Paths.GetSignInSheetsTempTemplateFolder());

			 foreach (var directory in directories) {
				 if (Directory.GetFiles(directory).Length == 0) {
					 Directory.Delete(directory);
				 }
			 }
		 }

		 Trace.Write("Page_Load()-End", "");
	 }

    /// <summary>
    /// Rebuilds the audience list for the current user from the database and tries to keep the
    /// earlier selection, matched by display text.
    /// </summary>
    protected void LoadAudiencesDropDownList() {
      var old = string.Empty;
      try {
        // SelectedItem is null when nothing is selected, so .Text throws and old stays empty.
        old = ddlAudienceSelector.SelectedItem.Text;
      }
      catch (Exception) {
        // No selected item. No biggie.
      }
      ddlAudienceSelector.Items.Clear();

      var dataSet = new Audiences().RetrieveAllForUser(BrasaRa.DataObjects.User.CurrentUserID);
      if (dataSet != null) {

        foreach (DataRowView row in dataSet.Tables[0].DefaultView) {
          // Each row adds an item with Name as its text and ID as its value.
          ddlAudienceSelector.Items.Add(new System.Web.UI.WebControls.ListItem(row["Name"].ToString(), row["ID"].ToString()));
        }

        try {
		    if (!string.IsNullOrWhiteSpace(old)) {
			    // If the old name no longer exists, the exception is swallowed and the list's
			    // default selection stays.
			    ddlAudienceSelector.SelectedValue = ddlAudienceSelector.Items.FindByText(old).Value;
		    }
        }
        catch (Exception) {
        }
      }

    } //LoadAudiencesDropDownList

    /// <summary>
    /// Lists the subfolder names of the chosen template root; each folder is one template holding
    /// Online.docx and Classroom.docx.
    /// </summary>
    protected void LoadTemplatesDropDownList() {
      string old;
      try
      {
        old = ddlSignInSheetTemplates.SelectedItem.Text;
      }
      catch (Exception)
      {
        old = null;
      }
      
		ddlSignInSheetTemplates.Items.Clear();

		var templateFolderName =
			(UseCustomTemplates) ? Paths.GetSignInSheetsCustomTemplateFolder() : Paths.GetSignInSheetsBuiltInTemplateFolder();

		string[] templateFolders;

		try {
			templateFolders = Directory.GetDirectories(templateFolderName);
		} catch (Exception) {
			templateFolders = null;
		}

		if (templateFolders != null) {
			foreach (var folder in templateFolders) {
				var templateName = Path.GetFileName(folder);

				// The "CLE Sign-in-Sheet" folder is listed only when Apps.Licenses.CleSite is
				// true.
				if (!templateName.Equals("CLE Sign-in-Sheet") || Apps.Licenses.CleSite)
					ddlSignInSheetTemplates.Items.Add(templateName);
			}

			// The previous selection is restored by text; an unknown or empty previous name
			// selects the first template.
			if (!string.IsNullOrWhiteSpace(old))
				try {
					ddlSignInSheetTemplates.SelectedValue = ddlSignInSheetTemplates.Items.FindByText(old).Value;
				} catch (Exception) {
					ddlSignInSheetTemplates.SelectedIndex = 0;
				}
			else
				ddlSignInSheetTemplates.SelectedIndex = 0;
		}
	} //LoadTemplatesDropDownList

    
    /// <summary>
    /// Fills one sheet per event ID in order, then streams either the last sheet or the zip holding
    /// all of them.
    /// </summary>
    protected void btnDownloadSignInSheet_Click(object sender, EventArgs e) {
		var selectedTemplateFolder = (UseCustomTemplates) ? Paths.GetSignInSheetsCustomTemplateFolder() : Paths.GetSignInSheetsBuiltInTemplateFolder();
		
	   var selectedTemplateFile = ddlSignInSheetTemplates.SelectedValue;
          
		// Paths take the form <root>\<selected template>\Online.docx or \Classroom.docx; the
		// template name is the drop-down value.
		var onlineSelectedTemplate = Path.Combine(selectedTemplateFolder, selectedTemplateFile + @"\Online.docx");
		var classroomSelectedTemplate = Path.Combine(selectedTemplateFolder, selectedTemplateFile + @"\Classroom.docx");
      

      foreach (var id in EventIDs) {
        //In some situations, EventIDs will have -1 * CalendarEventID
        var calendarEventID = id.ToInt();
        var isOnline = false;

        // Example: "-42" becomes event 42 with the online roster.
        if (calendarEventID < 0) {
          calendarEventID *=  -1;
          isOnline = true;
        }

        var evt = new CalendarEvent();
        evt.Retrieve(calendarEventID);

        var trainingCourse = new TrainingCourse();

        trainingCourse.Retrieve(evt.TrainingCourseID);

        // The registrants for the event and roster type, sorted by last name and then first name.
        var registrants = evt.RetrieveRegistrants(evt.ID, isOnline).Tables[0].DefaultView;
        registrants.Sort = "LastName, FirstName";

        // With the audience filter on, non-members are marked OnStandBy in the view, so the
        // attendee loop below skips them just like standby registrants.
        if (rblAttendeeFilter.SelectedValue == "1") {
          var audiences = new Audiences();
          // A missing or non-numeric audience value becomes -1.
          var audienceId = ddlAudienceSelector.SelectedValue.ToInt(-1);
          foreach (DataRowView r in registrants) {
            if (!audiences.UserIsMemberOfAudience(r["UserID"].ToInt(-1), audienceId)) {
              r["OnStandBy"] = 1;
            }
          }
        }

        // figure out time zone
        var timeZone = evt.ssTimeZone;

        // Classroom sheets use the office location's time zone when it has one; online sheets keep
        // the event's time zone.
        if (!isOnline) {
          // get the location, and use the timezone for the location if set
          var location = new CompanyLocation();
          location.Retrieve(evt.OfficeLocationID);
          if (location.TimeZoneID.HasValue) {
            timeZone = SSTimeZone.Get(location.TimeZoneID.Value);
          }
        }

        // build list of attendees

        var attendees = new List<AttendeeInfo>();

        foreach (DataRowView r in registrants) {
          // registrants = filtered
          // now we need attendees = on roster, filtered
          var rowOnStandBy = r["OnStandby"].ToBool();

          // Only registrants not on standby become attendees; each user is reloaded, and so is
          // their direct manager when one is set.
          if (!rowOnStandBy) {
            var user = BrasaRa.DataObjects.User.Get(r["userId"].ToInt(-1), true);

            var attendeeInfo = new AttendeeInfo {
              UserId = user.ID,
              OnVirtualRoster = r["OnVirtualRoster"].ToBool(),
              UserDisabled = user.Disabled,
              FirstName = user.FirstName,
              LastName = user.LastName,
              Name = user.FullNameLastFirst + (user.IsExternal ? " (external account)" : user.Disabled ? " (account disabled)" : ""),
              Phone = user.WorkPhone,
              JobTitle = user.JobTitle,
              Location = user.Location,
              Email = user.eMail,
              Manager = (user.DirectManagerID == null) ? "" : BrasaRa.DataObjects.User.Get(user.DirectManagerID.Value, true).FullNameLastFirst,
              CustomFieldValue1 = user.CustomFieldValue1,
              CustomFieldValue2 = user.CustomFieldValue2,
              CustomFieldValue3 = user.CustomFieldValue3,
              CustomFieldValue4 = user.CustomFieldValue4,
              CustomFieldValue5 = user.CustomFieldValue5,
              CustomFieldValue6 = user.CustomFieldValue6,
              CustomFieldValue7 = user.CustomFieldValue7,
              CustomFieldValue8 = user.CustomFieldValue8,
              CustomFieldValue9 = user.CustomFieldValue9,
              CustomFieldValue10 = user.CustomFieldValue10
            };

            attendees.Add(attendeeInfo);
          }
        }

        // The speaker list is taken from the event's contacts.
        var speakers = LearnerEventModel.GetContacts(evt, true)
          .Select(c => new SpeakerInfo {
            Name = c.Name,
            Phone = c.Phone,
            UserId = c.ID
          })
          .ToList();

        // One TransformData is shared by every transform in this sheet; the blank speaker and
        // attendee row counts come from the text boxes.
        var transformData = new TransformData {
          TimeZone = timeZone,
          CalendarEvent = evt,
          CleAttendanceSheet = new CleAttendanceSheetTransformData {IsOnline = isOnline},
          TrainingCourse = trainingCourse,
          Attendees = attendees,
          AdditionalBlankSpeakers = txtNumAdditionalSpeakers.Text.ToInt(),
          AdditionalBlankRegistrants = txtNumAdditionalAttendees.Text.ToInt(),
          Speakers = speakers
        };


        var eventAttachmentFileFolder = Paths.GetEventAttachmentFileFolder(evt.ID);
        var eventStartTimeForFolderName = TimeZoneUtils.ToLocalTime(timeZone, evt.StartTimeUTC).ToFileNameSafeString(timeZone);
        // Replaces characters such as ~ # % & " * [ ] \ : < > ? / and commas with spaces; the
        // pipes inside the class are literal, so "|" is replaced as well.
        var eventTitleForFolderName = Regex.Replace(evt.Title, @"[~|#|%|&|\""|\*|\[|\]|\\|:|<|>|\?|/|\|,]", " ");

        // what do we call the file?
        // and what template do we use to build it
        if (isOnline) {
          if (!Directory.Exists(eventAttachmentFileFolder)) {
            Directory.CreateDirectory(eventAttachmentFileFolder);
          }

          var pathForUnmodified = Path.Combine(eventAttachmentFileFolder, $"Online roster for {eventStartTimeForFolderName} {eventTitleForFolderName}.docx");

          // Caps the full path at 259 characters by cutting it to 254 and adding ".docx" again.
          // Example: a 300-character path becomes 254 + 5 = 259.
          if (pathForUnmodified.Length > 259) { // file path max length
            pathForUnmodified = pathForUnmodified.Substring(0, 254) + ".docx";
          }

          if (File.Exists(pathForUnmodified)) {
            File.Delete(pathForUnmodified);
          }

          // The template copy is the file that CreateSignInSheet edits in place.
          File.Copy(onlineSelectedTemplate, pathForUnmodified, true);

          CreateSignInSheet(evt, onlineSelectedTemplate, pathForUnmodified, transformData);
        }

        else {
          if (!Directory.Exists(eventAttachmentFileFolder)) {
            Directory.CreateDirectory(eventAttachmentFileFolder);
          }

          // Create a name with no invalid file names
          var invalidChars = Path.GetInvalidFileNameChars();
          // Classroom file names start with the office location; every invalid file-name character
          // is then turned into a space, including characters the regex above misses.
          var pathForUnmodifiedWithNoInvalidFilenames = evt.OfficeLocation + " sign in sheet for " + eventStartTimeForFolderName + " " + eventTitleForFolderName + ".docx";
          pathForUnmodifiedWithNoInvalidFilenames = new string(
            pathForUnmodifiedWithNoInvalidFilenames
              .Select(c => invalidChars.Contains(c) ? ' ' : c)
              .ToArray()
          );

          var path = Path.Combine(eventAttachmentFileFolder, pathForUnmodifiedWithNoInvalidFilenames);

          if (path.Length > 259) { // file path max length
            path = path.Substring(0, 254) + ".docx";
          }

          if (File.Exists(path)) {
            File.Delete(path);
          }

          File.Copy(classroomSelectedTemplate, path, true);

          CreateSignInSheet(evt, classroomSelectedTemplate, path, transformData);
        }
      }


      // When more than one ID was requested this is the zip, named after the calendar ID;
      // otherwise it is the single .docx.
      var fileName = SignInFileInfo.Name;

      if (fileName.Length > 259) { // file path max length
        fileName = fileName.Substring(0, 254) + ".docx";
      }

      // Splitting on the invalid characters and joining the pieces removes those characters from
      // the header file name.
      fileName = string.Concat(fileName.Split(Path.GetInvalidFileNameChars()));

      Response.Clear();
      Response.AddHeader("Content-Disposition", "attachment; filename=\"" + fileName + "\"");
      Response.AddHeader("Content-Length", SignInFileInfo.Length.ToString());

      Response.ContentType = "application/octet-stream";
      Response.WriteFile(SignInFileInfo.FullName);
      // Ending the response keeps the page's normal markup out of the file download.
      Response.End();
    } //btnDownloadSignInSheet_Click


    /// <summary>
    /// A TransformInvoker is built from the template path and the data. Each content control with a
    /// Tag gets the transform named by that tag, run on the control's first Text element and its
    /// checkbox, if any. Controls that have no Text element or an unknown tag stay unchanged.
    /// </summary>
    private void CreateSignInSheet(CalendarEvent calendarEvent, string selectedTemplate, string signInSheet, TransformData transformData) {
      var ti = new TransformInvoker(selectedTemplate, transformData);

      // The using block closes the document, saving the edits, before the file is copied into the
      // zip below.
      using (var doc = WordprocessingDocument.Open(signInSheet, true)) {
        // Get all Content Controls
        // Use Tag content to prescribe the transform to run
        // Use Transform object to perform needed transform
        foreach (var cc in doc.ContentControls()) {
          var tag = cc.Descendants<Tag>().FirstOrDefault();
          if (tag != null) {
            var element = cc.Descendants<Text>().FirstOrDefault();
            var checkBox = cc.Descendants<DocumentFormat.OpenXml.Office2010.Word.SdtContentCheckBox>().FirstOrDefault();
            var transform = ti.GetTransform(tag.Val);

            if (element != null && transform != null) {
              transform.Run(element, checkBox, transformData);
            }
          }
        }
      }

      // For a multi-event request, the first call deletes any old zip and creates
      // SignInSheets_<calendar id>.zip; later calls add entries to it. Example: "42,-42" first
      // creates the zip with the classroom sheet, then adds the online roster.
      if (EventIDs.Length > 1) {
        if (ZipFilePath == "") {
          // A child event uses its parent's ID, so all sheets of one calendar share a single zip
          // name.
          var calendarID = calendarEvent.isChildCalendarEvent ? calendarEvent.ParentCalendarID : calendarEvent.ID;

          ZipFilePath = Path.Combine(Paths.DataDefaultFolder(), @"CalendarEvents\" + $"SignInSheets_{calendarID}.zip");

          if (File.Exists(ZipFilePath)) {
            File.Delete(ZipFilePath);
          }

          using (var archive = ZipFile.Open(ZipFilePath, ZipArchiveMode.Create)) {
            archive.CreateEntryFromFile(signInSheet, new FileInfo(signInSheet).Name);
          }
        } else {
          using (var archive = ZipFile.Open(ZipFilePath, ZipArchiveMode.Update)) {
            archive.CreateEntryFromFile(signInSheet, new FileInfo(signInSheet).Name);
          }
        }

        SignInFileInfo = new FileInfo(ZipFilePath);
        return;
      }

      SignInFileInfo = new FileInfo(signInSheet);
    }

    /// <summary>
    /// Lists template folders for the management panel from the root chosen by
    /// DownloadCustomTemplates, without the CLE filter. It keeps the earlier selection, or tries
    /// "Default" when nothing was selected; an unknown name leaves the default selection.
    /// </summary>
    protected void LoadDownloadCustomTemplatesDropDownList()
    {
        string old;
        try
        {
            old = ddlTemplate.SelectedItem.Text;
        }
        catch
        {
            old = "Default";
        }

        ddlTemplate.Items.Clear();

        var templateFolderName = (DownloadCustomTemplates) ? Paths.GetSignInSheetsCustomTemplateFolder() : Paths.GetSignInSheetsBuiltInTemplateFolder();

        string[] templateFolders;
        try
        {
            templateFolders = Directory.GetDirectories(templateFolderName);
        }
        catch (Exception)
        {
            templateFolders = null;
        }

        if (templateFolders != null)
        {   
            foreach (var folder in templateFolders)
            {
                var templateName = Path.GetFileName(folder);
                ddlTemplate.Items.Add(templateName);
            }

            if (!string.IsNullOrWhiteSpace(old))
                try
                {
                    ddlTemplate.SelectedValue = ddlTemplate.Items.FindByText(old).Value;
                }
                catch
                {
                }
        }
    }

    /// <summary>
    /// Recursively deletes the selected custom template folder, and only when custom is chosen. The
    /// folder name is appended to the custom root with no separator, so that path must end in one.
    /// </summary>
    protected void btnCustomDeleteTemplate_OnClick(object sender, EventArgs e)
    {
        if(rblCustomTemplate.SelectedValue == "1") //Custom
        {
            Directory.Delete(Paths.GetSignInSheetsCustomTemplateFolder() + ddlTemplate.SelectedValue, true);
        }
	    // Refreshes the update panel so the change shows without a full page load.
	    panelUpdatePrint.Update();
    }

    /// <summary>
    /// Uses the first uploaded file; the template folder is named after the zip's file name without
    /// its extension. Entries are matched by file name only, case-insensitively and at any depth,
    /// and overwrite existing files; all other entries are ignored. It throws when nothing was
    /// uploaded.
    /// </summary>
    protected void btnCreateTemplate_Click(object sender, EventArgs e)
    {
	       var name = radUploadTemplate.UploadedFiles[0].GetNameWithoutExtension();
		    var folderName = Paths.GetSignInSheetsCustomTemplateFolder() + name;
	       var source = radUploadTemplate.UploadedFiles[0].FileName;
	       
	       //Create Folder
	       if(!Directory.Exists(folderName)){
		       Directory.CreateDirectory(folderName);
	       }

	       //Open ZipFile and begin reading all files
	       using (var archive = ZipFile.OpenRead(radUploadTemplate.TargetFolder + @"\" + source))
	       {
		       foreach (var entry in archive.Entries)
		       {
			       if (entry.Name.Equals(OnlineTemplateFileName, StringComparison.OrdinalIgnoreCase))
			       {   
				       entry.ExtractToFile(Path.Combine(folderName, OnlineTemplateFileName), true);
			       }
			       else if (entry.Name.Equals(ClassroomTemplateFileName, StringComparison.OrdinalIgnoreCase))
			       {
				       entry.ExtractToFile(Path.Combine(folderName, ClassroomTemplateFileName), true);
			       }
		       }
	       }

	       // Removes the shared upload subfolder together with the uploaded zip.
	       Directory.Delete(radUploadTemplate.TargetFolder, true);
	    panelUpdatePrint.Update();
    }

    /// <summary>
    /// Zips the selected built-in or custom template folder into the temp folder, adds README.docx,
    /// sends the zip and then deletes it.
    /// </summary>
    protected void btnCustomDownloadTemplate_OnClick(object sender, EventArgs e)
    {
	       // The built-in root gets a "\" before the template name, while the custom root is
	       // concatenated directly.
	       var source = (rblCustomTemplate.SelectedValue == "0") ? Paths.GetSignInSheetsBuiltInTemplateFolder() + @"\" + ddlTemplate.SelectedValue : Paths.GetSignInSheetsCustomTemplateFolder() + ddlTemplate.SelectedValue;
	       
	       var name = ddlTemplate.SelectedValue + ".zip";
		    var folderName = Paths.GetSignInSheetsTempTemplateFolder() + @"\" + name;

	       // Clears a zip left by an earlier download, because CreateFromDirectory fails if the
	       // target exists.
	       if (File.Exists(folderName)){
		       File.Delete(folderName);
			}
	       
	       ZipFile.CreateFromDirectory(source, folderName);
	       
	       //Add readme file to either built in or custom template
		    using (var archive = ZipFile.Open(folderName, ZipArchiveMode.Update))
		    {
			    archive.CreateEntryFromFile(Paths.GetReadMeFile(), "README.docx");
		    }

		    try
	       {
		       var file = new FileInfo(folderName);
		       Response.Clear();
		       Response.AddHeader("Content-Disposition", "attachment; filename=" + file.Name);
		       Response.AddHeader("Content-Length", file.Length.ToString());
		       Response.ContentType = "application/octet-stream";
		       Response.WriteFile(file.FullName);
		       // Flush, not End, is used, so the finally block still deletes the temp zip after it
		       // has been sent.
		       Response.Flush();
	       }
	       finally{
		       //Delete file whether or not an exception was thrown
		       File.Delete(folderName);
	       }
    }
    
	 protected void rblTemplateType_OnSelectedIndexChanged(object sender, EventArgs e)
    {
        // The saved choice is applied on the user's next first page load in Page_Load.
        ss.session.currentUser.preferences.SignInSheetTemplateChoice = rblTemplateType.SelectedValue;
    }

	 protected void ddlSignInSheetTemplates_OnSelectedIndexChanged(object sender, EventArgs e)
    {
        // Page_PreRender reselects this saved template name on the next first page load.
        ss.session.currentUser.preferences.SignInSheetTemplate = ddlSignInSheetTemplates.SelectedItem.Text;
    }
  }
}
