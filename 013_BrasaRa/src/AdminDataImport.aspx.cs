/*
 * Runs a multi-step WebForms wizard in which a user picks an import type and then downloads a CSV
 * template, exports existing data, uploads and validates a file, chooses the columns to update and
 * runs the import, or browses past imports and rolls one back. The current step travels between
 * requests in a hidden field. InitAttributes restores it during Init, click handlers move it, and
 * LayoutControls in PreRender shows the panels and buttons for the step the request ends on. Each
 * request builds the type-specific import handler lazily from the drop-down selection. The parsed
 * staging table is carried between postbacks in Session under "ImportStagingData", and the import
 * picked for rollback is held in ViewState.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;

using BrasaRa.DataObjects;
using BrasaRa.DataObjects.DBImport;
using BrasaRa.WebComponents;

using Telerik.Web.UI;

namespace BrasaRa
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    [SuppressMessage("Microsoft.Maintainability", "CA1500:VariableNamesShouldNotMatchFieldNames")]
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Designer ASPX File")]
    public partial class AdminDataImport : SS_BasePage
    {
        /// <summary>
        /// ViewState key for the id of the import chosen in the restore list; read back by
        /// btnRollback_Click on a later postback.
        /// </summary>
        private const string VsRestoreImportID = "RID";

        /// <summary>
        /// Step for this request. InitAttributes seeds it from the posted hidden field, and the
        /// CurrentStep setter writes every change back to that field.
        /// </summary>
        private ImportStep _currentStep;
        /// <summary>
        /// Cache behind ImportControl. It is null until first read, and stays null while no import
        /// type is selected because GetImportControl returns null then.
        /// </summary>
        private DataImportInterface _importControl;

        protected BrasaRa.WebComponents.Framework ss = new BrasaRa.WebComponents.Framework();

        private static readonly Type IMPORT_TYPE = typeof(DataImportType.DataImportTypes);
        private static readonly Type ImportStepType = typeof(ImportStep);

        /// <summary>
        /// Export switches that btnNext_Click sets immediately before ExportData and that are
        /// passed to GetExportDataTable. The template download sets both to true; the full data
        /// export sets both to false.
        /// </summary>
        private bool _minimalImportOnly;
        private bool _headersOnly;

        /// <summary>
        /// Nullable import id. LoadImportData and RestoreDataImport set it, and btnRollback_Click
        /// reads it. It is null until a row in the import list has been chosen.
        /// </summary>
        private int? RestoreDateImportId
        {
            get
            {
                return (int?)ViewState[VsRestoreImportID];
            }

            set
            {
                ViewState[VsRestoreImportID] = value;
            }
        }

        /// <summary>
        /// Builds the handler on first access. With no type selected the result is null and the
        /// next read tries again, so callers that don't check for null assume a type is already
        /// selected.
        /// </summary>
        private DataImportInterface ImportControl
        {
            get
            {
                if (_importControl == null)
                {
                    LoadImportControl();
                }

                return _importControl;
            }
        }

        /// <summary>
        /// The setter also writes the hidden field. Without that, the next postback would find no
        /// step and InitAttributes would fall back to Start.
        /// </summary>
        private ImportStep CurrentStep
        {
            get
            {
                return _currentStep;
            }

            set
            {
                _currentStep = value;
                hdnCurrentStep.Value = value.ToString();
            }
        }

        /// <summary>
        /// Converts between the drop-down value and the enum. The setter writes the member's
        /// integer as an invariant string, and Enum.Parse accepts that numeric string back. The
        /// empty "SelectOne" entry reads as null, and setting null selects that entry.
        /// </summary>
        private DataImportType.DataImportTypes? ImportType
        {
            get
            {
                if (!string.IsNullOrEmpty(ddlImportType.SelectedValue))
                {
                    return (DataImportType.DataImportTypes)Enum.Parse(IMPORT_TYPE, ddlImportType.SelectedValue);
                }

                return null;
            }

            set
            {
                ddlImportType.SelectedValue = value.HasValue ? ((int)value.Value).ToString(CultureInfo.InvariantCulture) : string.Empty;
            }
        }

        /// <summary>
        /// Property indicating if there is a selected import type in the page.
        /// </summary>
        private bool IsImportTypeSelected
        {
            get { return !String.IsNullOrEmpty(this.ddlImportType.SelectedValue); }
        }

        /// <summary>
        /// True only on the request in which UploadDataFile stored a message from
        /// ValidateRequiredColumnNames, because InitAttributes resets the text to empty at the
        /// start of every request.
        /// </summary>
        private bool HasDataFormatError
        {
            get
            {
                return !string.IsNullOrEmpty(DataFormatErrorText);
            }
        }

        private string DataFormatErrorText
        {
            get;
            set;
        }

        /// <summary>
        /// Display name from the current handler. It is also used as the CSV download file name, so
        /// it needs a selected import type.
        /// </summary>
        protected string ImportTypeName
        {
            get
            {
                return ImportControl.DisplayName;
            }
        }

        /// <summary>
        /// Heading text for the current step. The review, column-select and completion steps format
        /// ImportTypeName into the resource string, so they need a handler. Every ImportStep member
        /// has a case, so "&amp;nbsp;" remains only for a value outside the enum.
        /// </summary>
        protected string PageStateSummary
        {
            get
            {
                var summary = "&nbsp;";
                switch (CurrentStep)
                {
                    case ImportStep.GetTemplate:
                        summary = DataUtils.GetGlobalResource("GetTemplateFile");
                        break;
                    case ImportStep.NewFileUpload:
                        summary = DataUtils.GetGlobalResource("UploadDataFile");
                        break;
                    case ImportStep.ValidationReview:
                        summary = string.Format(DataUtils.GetGlobalResource("ReviewDataValidation"), ImportTypeName);
                        break;
                    case ImportStep.UpdateColumnSelect:
                        summary = string.Format(DataUtils.GetGlobalResource("SelectColumnsToImport"), ImportTypeName);
                        break;
                    case ImportStep.ImportCompleteReview:
                        summary = string.Format(DataUtils.GetGlobalResource("DataImportComplete"), ImportTypeName);
                        break;
                    case ImportStep.Start:
                        summary = DataUtils.GetGlobalResource("ImportExportTools");
                        break;
                    case ImportStep.DataExport:
                        summary = DataUtils.GetGlobalResource("ExportData");
                        break;
                    case ImportStep.DataRestoreList:
                        summary = DataUtils.GetGlobalResource("RollbackPreviousDataImport");
                        break;
                    case ImportStep.DataRestore:
                        summary = DataUtils.GetGlobalResource("RollbackPreviousDataImport");
                        break;
                    case ImportStep.DataRestoreReview:
                        summary = DataUtils.GetGlobalResource("DataImportRollbackResults");
                        break;
                }

                return summary;
            }
        }

        /// <summary>
        /// Looks up a global resource using the string form of importKey as the key.
        /// </summary>
        protected string GetImportTypeName(object importKey)
        {
            return DataUtils.GetGlobalResource(importKey.ToString());
        }

        /// <summary>
        /// The step must be restored here, before Load and the control events, so that every click
        /// handler sees the step the browser posted.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            InitAttributes();
        }

        /// <summary>
        /// Handles the Load event of the Page control.
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The type list is bound only on the first request. Postbacks rely on the drop-down
            // keeping its items and selection.
            if (!Page.IsPostBack)
            {
                BindControls();
            }
            // All navigation buttons start hidden on every request. LayoutControls turns on the
            // ones the final step needs. btnRollback is not handled there, so it stays visible
            // only on a request where LoadImportData showed it.
            InitButtonVisibility();
        }

        /// <summary>
        /// Handles the PreRender event of the Page control.
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Layout runs in PreRender so it reflects the step as left by all event handlers, not
            // the step that was posted.
            LayoutControls();
        }

        /// <summary>
        /// Binds the controls for user interaction.
        /// </summary>
        private void BindControls()
        {
            DataImportType oDataImportType = new DataImportType();
            ddlImportType.DataSource = oDataImportType.RetrieveActive();
            ddlImportType.DataTextField = "Name";
            ddlImportType.DataValueField = "ID";
            ddlImportType.DataBind();
            // The empty entry at index 0 keeps ImportType null, and ImportControl null, until the
            // user picks a type.
            ddlImportType.Items.Insert(0, new ListItem(DataUtils.GetGlobalResource("SelectOne"), string.Empty));
            // When the configuration flag is set, CourseContent is removed from the list.
            // Otherwise CourseResource and Resource are removed.
            if (ss.configuration.isEnabledLearningSiteResources) 
            {
                ddlImportType.Items.Remove(ddlImportType.Items.FindByValue(((int)DataImportType.DataImportTypes.CourseContent).ToString()));
            }
            else
            {
                ddlImportType.Items.Remove(ddlImportType.Items.FindByValue(((int)DataImportType.DataImportTypes.CourseResource).ToString()));
                ddlImportType.Items.Remove(ddlImportType.Items.FindByValue(((int)DataImportType.DataImportTypes.Resource).ToString()));
            }
        }

        private void InitButtonVisibility()
        {
            btnPrevious.Visible = false;
            btnNext.Visible = false;
            btnNewImport.Visible = false;
            btnRollback.Visible = false;
            btnMenu.Visible = false;
        }

        /// <summary>
        /// Hides every panel, then shows the set for CurrentStep. The summary label and the Next
        /// caption are reset first so that no text from an earlier step remains.
        /// </summary>
        private void LayoutControls()
        {
            plhImportFile.Visible = false;
            plhImportTempPath.Visible = false;
            pnlReviewValidation.Visible = false;
            pnlImportResults.Visible = false;
            pnlError.Visible = false;
            pnlStart.Visible = false;
            pnlImportType.Visible = false;
            pnlButtons.Visible = false;
            rblExportData.Visible = false;

            pnlRestoreList.Visible = false;
            pnlRestore.Visible = false;
            pnlRestoreResults.Visible = false;

            btnNext.Text = DataUtils.GetGlobalResource("Next1");
            pnlUpdateColumns.Visible = false;

            plhImportParams.Visible = false;

            //clear the summary text
            lblImportSummary.Text = "<br/>&nbsp;<br/>&nbsp;<br/>&nbsp;<br/>&nbsp;<br/>&nbsp;<br/>&nbsp;<br/>";
            // A required-column error overrides the step: only the error panel and btnNewImport
            // are shown, whatever step was set.
            if (HasDataFormatError)
            {
                pnlError.Visible = true;
                btnNewImport.Visible = true;
                pnlButtons.Visible = true;
                lblError.Text = DataFormatErrorText;
                return;
            }
            switch (CurrentStep)
            {
                case ImportStep.GetTemplate:
                    pnlImportType.Visible = true;
                    btnNext.Visible = true;
                    btnNext.Text = DataUtils.GetGlobalResource("DownloadTemplate");
                    pnlButtons.Visible = true;
                    btnMenu.Visible = true;

                    // The template step shows the type summary without the import parameters or
                    // the temp-path box.
                    LoadTypeSummary(false);
                    break;
                case ImportStep.NewFileUpload:
                    btnNext.Visible = true;
                    btnNext.Text = DataUtils.GetGlobalResource("ValidateFile");
                    btnMenu.Visible = true;
                    plhImportFile.Visible = true;
                    pnlButtons.Visible = true;
                    pnlImportType.Visible = true;

                    // The upload step also lists the import parameters and, for handlers that
                    // accept file uploads, the temp-path box.
                    LoadTypeSummary(true);
                    break;
                case ImportStep.Start:
                    pnlStart.Visible = true;
                    break;
                case ImportStep.DataExport:
                    pnlImportType.Visible = true;
                    pnlButtons.Visible = true;
                    btnNext.Visible = true;
                    btnNext.Text = DataUtils.GetGlobalResource("Export");
                    btnMenu.Visible = true;
                    break;
                case ImportStep.DataRestoreList:
                    pnlRestoreList.Visible = true;
                    btnPrevious.Visible = false;
                    btnMenu.Visible = true;
                    pnlButtons.Visible = true;
                    break;
                case ImportStep.DataRestore:
                    // btnPrevious leads back to the import list. The rollback button keeps
                    // whatever state LoadImportData gave it on this request.
                    pnlRestore.Visible = true;
                    btnPrevious.Visible = true;
                    btnPrevious.Text = DataUtils.GetGlobalResource("SelectADifferentImport");
                    btnMenu.Visible = true;
                    pnlButtons.Visible = true;
                    break;
                case ImportStep.DataRestoreReview:
                    pnlRestoreResults.Visible = true;
                    btnPrevious.Visible = true;
                    btnPrevious.Text = DataUtils.GetGlobalResource("SelectADifferentImport");
                    btnMenu.Visible = true;
                    pnlButtons.Visible = true;
                    break;
                case ImportStep.ValidationReview:
                    // no error on file because we're in review stage
                    lblInvalidImportFile.Visible = false;
                    btnPrevious.Visible = true;
                    btnPrevious.Text = DataUtils.GetGlobalResource("UploadADifferentFile");
                    btnNext.Visible = true;
                    btnNext.Text = DataUtils.GetGlobalResource("Import");
                    btnMenu.Visible = true;

                    pnlReviewValidation.Visible = true;
                    pnlButtons.Visible = true;
                    break;
                case ImportStep.UpdateColumnSelect:
                    btnPrevious.Visible = true;
                    btnPrevious.Text = DataUtils.GetGlobalResource("ReviewValidation");
                    btnNext.Visible = true;
                    btnNext.Text = DataUtils.GetGlobalResource("Finish");
                    btnMenu.Visible = true;

                    pnlUpdateColumns.Visible = true;
                    pnlButtons.Visible = true;
                    break;
                case ImportStep.ImportCompleteReview:
                    pnlImportResults.Visible = true;
                    btnNewImport.Visible = true;
                    btnMenu.Visible = true;
                    pnlButtons.Visible = true;
                    break;
            }
        }

        /// <summary>
        /// Empties the labels and the column list between runs. lblImportSummary is overwritten
        /// again by LayoutControls later in the same request.
        /// </summary>
        private void ClearControls()
        {
            cblColumns.Items.Clear();

            lblImportDate.Text = string.Empty;
            lblImportedBy.Text = string.Empty;
            lblImportTypeName.Text = string.Empty;
            lblRestoredBy.Text = string.Empty;
            lblRestoredDate.Text = string.Empty;
            lblSavedImportCounts.Text = string.Empty;
            lblValidationCounts.Text = string.Empty;
            lblImportCounts.Text = string.Empty;
            lblImportSummary.Text = "&nbsp;";
        }

        /// <summary>
        /// Reads the raw posted value by ClientID because, during Init, the hidden field has not
        /// yet loaded its postback value. A missing value means a first visit, which goes to Start.
        /// A value that is not an ImportStep name or number makes Enum.Parse throw.
        /// </summary>
        private void InitAttributes()
        {
            var stepString = this.Request.Params[hdnCurrentStep.ClientID];

            CurrentStep = string.IsNullOrEmpty(stepString) ? ImportStep.Start : (ImportStep)Enum.Parse(ImportStepType, stepString);
            DataFormatErrorText = string.Empty;
        }

        /// <summary>
        /// Runs the import on a handler created for this request. It reloads the staging table from
        /// Session, then applies the checkbox choices. Column items are keyed by their text into
        /// ExpectedColumns, and parameter items are keyed by their text into ImportParameters. This
        /// works because BuildOptionalColumnList and LoadTypeSummary name the items after those
        /// keys exactly.
        /// </summary>
        private void ImportData()
        {
            ImportControl.LoadData((DataTable)Session["ImportStagingData"]);
            foreach (ListItem item in cblColumns.Items)
            {
                ImportControl.ExpectedColumns[item.Text].IncludeInUpdate = item.Selected;
            }

            foreach (ListItem item in cblImportParams.Items)
            {
                ImportControl.ImportParameters[item.Text] = item.Selected;
            }

            ImportControl.ImportData();

            lblImportCounts.Text = ImportControl.GetImportCountHtml();

            CurrentStep = ImportStep.ImportCompleteReview;

            var errorRows = ImportControl.GetErrorRows();
            // The error-rows download button appears only when the import left at least one error
            // row.
            btnShowErrorRows.Visible = errorRows.Length != 0;

            // clean up and remove the memory we don't need.
            Session["StagingDataErrors"] = ImportControl.GetErrorRows();

            // The staging table is dropped from Session after import. The error rows saved just
            // above are what btnShowResultingErrors_Click downloads.
            Session["ImportStagingData"] = null;
        }

        /// <summary>
        /// Replaces any cached handler with one for the current drop-down selection.
        /// </summary>
        private void LoadImportControl()
        {
            _importControl = GetImportControl();
        }

        /// <summary>
        /// Parses and validates the file for review. btnNext is disabled here and re-enabled at the
        /// end of btnNext_Click. If page validation fails, the step stays where it was.
        /// </summary>
        private void UploadDataFile()
        {
            btnNext.Enabled = false;

            Page.Validate();
            if (Page.IsValid)
            {
                // The step moves ahead optimistically. A file that fails to parse sends it back to
                // NewFileUpload and shows the invalid-file message.
                CurrentStep = ImportStep.ValidationReview;
                if (Request.Files.Count > 0)
                {
                    try
                    {
                        // Only the first posted file is read.
                        ImportControl.LoadData(Request.Files[0].InputStream);
                    }
                    catch (Exception)
                    {
                        lblInvalidImportFile.Visible = true;
                        CurrentStep = ImportStep.NewFileUpload;
                        return;
                    }
                }
                else
                {
                    // supports the flow for reloading a previous import
                    ImportControl.LoadData((DataTable)Session["ImportStagingData"]);
                }

                // A non-empty message means required columns are missing. Validation stops, and
                // LayoutControls shows the error panel instead of the review.
                DataFormatErrorText = ImportControl.ValidateRequiredColumnNames();
                plhValidateErrorSummary.Visible = false;
                if (!HasDataFormatError)
                {
                    ImportControl.ImportFilesTempPath = tbxImportTempPath.Text;
                    ImportControl.ValidateData();

                    lblValidationCounts.Text = ImportControl.GetValidationCountHtml();

                    BuildGridColumns();
                    // Clearing DataSource before Rebind makes the grid raise NeedDataSource, which
                    // supplies rows according to rblFilterResults.
                    rgdResultDetails.DataSource = null;
                    rgdResultDetails.Rebind();
                    if (ImportControl.HasErrors)
                    {
                        plhValidateErrorSummary.Visible = true;
                    }

                    // save the staging data to session in case we're using the old file again.
                    Session["ImportStagingData"] = ImportControl.StagingData;
                }
            }
        }

        /// <summary>
        /// Moves to column selection. It reloads the staging table so BuildOptionalColumnList can
        /// read its columns on this request's handler.
        /// </summary>
        private void SelectUpdateColumns()
        {
            CurrentStep = ImportStep.UpdateColumnSelect;
            ImportControl.LoadData((DataTable)Session["ImportStagingData"]);
            rgdResultDetails.Rebind();
            BuildOptionalColumnList();
        }

        /// <summary>
        /// Maps the selected enum value to its handler class. Each handler is constructed with the
        /// id from ss.session.currentUser. An enum value with no case gives null, as does no
        /// selection. The temp-path text is copied onto any handler that is created.
        /// </summary>
        private DataImportInterface GetImportControl()
        {
            DataImportInterface controlToReturn = null;
            if (IsImportTypeSelected)
            {
                DataImportType.DataImportTypes? selectedType = ImportType;
                if (selectedType != null)
                {
                    switch (selectedType.Value)
                    {
                        case DataImportType.DataImportTypes.User:
                            controlToReturn = new UserImport(ss.session.currentUser.Id);
                            break;
                        case DataImportType.DataImportTypes.TrainingCourse:
                            controlToReturn = new TrainingCourseImport(ss.session.currentUser.Id);
                            break;
                        case DataImportType.DataImportTypes.CalendarEvent:
                            controlToReturn = new CalendarEventImport(ss.session.currentUser.Id);
                            break;
                        case DataImportType.DataImportTypes.CourseAttendance:
                            controlToReturn = new CourseAttendanceImport(ss.session.currentUser.Id);
                            break;
                        case DataImportType.DataImportTypes.CourseDepartment:
                            controlToReturn = new CourseDepartmentImport(ss.session.currentUser.Id);
                            break;
                        case DataImportType.DataImportTypes.CourseCompletion:
                            controlToReturn = new CourseCompletionImport(ss.session.currentUser.Id);
                            break;
                        case DataImportType.DataImportTypes.CourseAudience:
                            controlToReturn = new CourseAudienceImport(ss.session.currentUser.Id);
                            break;
                        case DataImportType.DataImportTypes.CourseCredit:
                            controlToReturn = new CourseCreditsImport(ss.session.currentUser.Id);
                            break;
                        case DataImportType.DataImportTypes.CourseContent:
                            controlToReturn = new CourseContentImport(ss.session.currentUser.Id);
                            break;
                        case DataImportType.DataImportTypes.UserBarAssociation:
                            controlToReturn = new UserBarAssociationImport(ss.session.currentUser.Id);
                            break;
                        case DataImportType.DataImportTypes.CourseResource:
                            controlToReturn = new CourseResourceImport(ss.session.currentUser.Id);
                            break;
                        case DataImportType.DataImportTypes.Resource:
                            controlToReturn = new ResourceImport(ss.session.currentUser.Id);
                            break;
                        case DataImportType.DataImportTypes.AdhocCompletionCredits:
                            controlToReturn = new AdhocCompletionCreditsImport(ss.session.currentUser.Id);
                            break;
                        case DataImportType.DataImportTypes.AdhocCompletion:
                            controlToReturn = new AdhocCompletionImport(ss.session.currentUser.Id);
                            break;
                        case DataImportType.DataImportTypes.TrainingRoom:
                            controlToReturn = new TrainingRoomImport(ss.session.currentUser.Id);
                            break;
                        case DataImportType.DataImportTypes.CleCpdEventHistory:
                            controlToReturn = new CleCpdEventHistoryImport(ss.session.currentUser.Id);
                            break;
                        case DataImportType.DataImportTypes.CleCpdELearningHistory:
                            controlToReturn = new CleCpdElearningHistoryImport(ss.session.currentUser.Id);
                            break;
                        case DataImportType.DataImportTypes.CourseCreditActivityTypes:
                            controlToReturn = new CourseCreditActivityTypesImport(ss.session.currentUser.Id);
                            break;
                        case DataImportType.DataImportTypes.EventCreditActivityTypes:
                            controlToReturn = new EventCreditActivityTypesImport(ss.session.currentUser.Id);
                            break;
                        case DataImportType.DataImportTypes.AdhocCompletionCreditActivityTypes:
                            controlToReturn = new AdhocCompletionCreditActivityTypesImport(ss.session.currentUser.Id);
                            break;
                        default:
                            break;
                    }
                }
            }

            if (controlToReturn != null)
            {
                controlToReturn.ImportFilesTempPath = tbxImportTempPath.Text;
            }

            return controlToReturn;
        }

        /// <summary>
        /// Returns to the upload step with the labels and the column list emptied.
        /// </summary>
        private void RestartImport()
        {
            CurrentStep = ImportStep.NewFileUpload;
            ClearControls();
        }

        /// <summary>
        /// Lists the staging columns the user may choose to update. A column is listed if it is
        /// expected, not hidden, and not the ID, ImportAction or row-number column. Every item
        /// starts checked, and required or select-disabled columns are shown but cannot be
        /// unchecked. For example, staging columns ID, ImportAction, row number, Email (required)
        /// and Phone give Email (checked, locked) and Phone (checked, editable).
        /// </summary>
        private void BuildOptionalColumnList()
        {
            cblColumns.Items.Clear();

            foreach (DataColumn column in ImportControl.StagingData.Columns)
            {
                if (ImportControl.ExpectedColumns.ContainsKey(column.ColumnName))
                {
                    var expectedColumInfo = ImportControl.ExpectedColumns[column.ColumnName];
                    if (expectedColumInfo != null && !expectedColumInfo.IsHidden &&
                        column.ColumnName != "ID" &&
                        column.ColumnName != "ImportAction" &&
                        column.ColumnName != CsvReader.RowNumberColumnName)
                    {
                        var item = new ListItem(column.ColumnName);
                        item.Selected = true;
                        item.Enabled = !expectedColumInfo.IsRequired && !expectedColumInfo.ColumnSelectDisabled;
                        cblColumns.Items.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the review grid's columns for the current staging table: row number,
        /// ImportAction and ID first, then the visible expected columns in staging order.
        /// rgdResultDetails_ItemCreated finds the status cell by a fixed index, so reordering these
        /// first columns changes which cell it marks.
        /// </summary>
        private void BuildGridColumns()
        {
            rgdResultDetails.MasterTableView.Columns.Clear();
            rgdResultDetails.Columns.Clear();

            // add a row number
            GridBoundColumn column = new GridBoundColumn();
            rgdResultDetails.MasterTableView.Columns.Add(column);
            column.DataField = CsvReader.RowNumberColumnName;
            column.HeaderText = DataUtils.GetGlobalResource("RowNumber");
            column.ItemStyle.HorizontalAlign = HorizontalAlign.Left;

            // add an actions blank space
            column = new GridBoundColumn();
            rgdResultDetails.MasterTableView.Columns.Add(column);
            column.DataField = "ImportAction";
            column.HeaderText = DataUtils.GetGlobalResource("Action");
            column.ItemStyle.HorizontalAlign = HorizontalAlign.Left;

            // Add an ID Column
            column = new GridBoundColumn();
            rgdResultDetails.MasterTableView.Columns.Add(column);
            column.DataField = "ID";
            column.HeaderText = "ID";
            column.ItemStyle.HorizontalAlign = HorizontalAlign.Left;

            // for all the other columns
            foreach (DataColumn dataColumn in ImportControl.StagingData.Columns)
            {
                if (ImportControl.ExpectedColumns.ContainsKey(dataColumn.ColumnName))
                {
                    var expectedColumInfo = ImportControl.ExpectedColumns[dataColumn.ColumnName];
                    if (expectedColumInfo != null && !expectedColumInfo.IsHidden &&
                        dataColumn.ColumnName != "ID" &&
                        dataColumn.ColumnName != "ImportAction" &&
                        dataColumn.ColumnName != CsvReader.RowNumberColumnName)
                    {
                        column = new GridBoundColumn();
                        rgdResultDetails.MasterTableView.Columns.Add(column);
                        column.DataField = dataColumn.ColumnName;
                        column.HeaderText = dataColumn.ColumnName;
                        column.ItemStyle.HorizontalAlign = HorizontalAlign.Left;
                    }
                }
            }
        }

        /// <summary>
        /// Rolls back the stored import only if it has not been rolled back already and the handler
        /// allows rollback. Otherwise the result labels are left unchanged. The handler type comes
        /// from the drop-down, which LoadImportData set to this import's type on an earlier
        /// request.
        /// </summary>
        private void RestoreDataImport(int id)
        {
            RestoreDateImportId = id;

            DataImport controller = new DataImport();
            controller.Retrieve(id);

            if (!controller.WasRolledBack && ImportControl.AllowRollback)
            {
                // only ONE restore per importControl
                ImportControl.Rollback(controller);

                lblInsertRollbackCount.Text = string.Format(DataUtils.GetGlobalResource("InsertedRowsWereRolledBack"), ImportControl.DeleteRows);
                lblErrorRollbackCount.Text = string.Format(DataUtils.GetGlobalResource("RowsContainErrorsAndNotProcessed"), ImportControl.ErrorRows, ImportControl.DisplayName);
                rptRollbackErrors.DataSource = ImportControl.GetErrors();
                rptRollbackErrors.DataBind();
            }
        }

        /// <summary>
        /// Shows the details of a past import and prepares the rollback button. The drop-down is
        /// set to the import's type first, so that ImportControl, if not already built this
        /// request, is created for that type.
        /// </summary>
        private void LoadImportData(int id)
        {
            btnRollback.Visible = true;
            btnRollback.Enabled = true;
            btnRollback.ToolTip = "";
            RestoreDateImportId = id;

            DataImport controller = new DataImport();
            controller.Retrieve(id);

            if (controller.DataImportType_ID != null)
            {
                ImportType = (DataImportType.DataImportTypes)Enum.Parse(IMPORT_TYPE, controller.DataImportType_ID.Value.ToString());
            }

            if (controller.ImportDate != null)
            {
                lblImportDate.Text = controller.ImportDate.Value.ToLongDateString();
            }

            lblImportedBy.Text = controller.ImportedByFullName;
            lblImportTypeName.Text = controller.ImportTypeName;

            // The rollback button has three outcomes. If the import was already rolled back, it is
            // disabled with a tooltip and the rolled-back row is shown. If the import cannot be
            // rolled back, it is disabled with a different tooltip. Otherwise it is visible only
            // if the handler allows rollback.
            if (controller.WasRolledBack)
            {
                trRolledBack.Visible = true;
                lblRestoredDate.Text = controller.RolledBackDate != null ? controller.RolledBackDate.Value.ToLongDateString() : string.Empty;
                lblRestoredBy.Text = controller.RolledBackByFullName;
                btnRollback.Enabled = false;
                btnRollback.ToolTip = DataUtils.GetGlobalResource("TheImportHasAlreadyBeenRolledBack");
            }
            else
            {
                if (!controller.CanRollback)
                {
                    btnRollback.Enabled = false;
                    btnRollback.ToolTip = DataUtils.GetGlobalResource("TheImportContainsNoInsertsAndCannotBeRolledBack");
                }
                else
                {
                    trRolledBack.Visible = false;
                    btnRollback.Visible = ImportControl.AllowRollback;
                }
            }

            // build summary stats for display
            DataSet resultSet = new DataSet();
            // The stored import data is XML read into a DataSet. Only its first table is counted.
            resultSet.ReadXml(controller.ImportData.CreateReader());

            int deletedCount = 0;
            int importedCount = 0;
            int errorCount = 0;

            // Rows are counted by their ImportAction text: Update goes to importedCount, Insert to
            // deletedCount, Rejected to errorCount, and any other action is not counted. For
            // example, actions Insert, Insert, Update, Rejected give imported 1, deleted 2, errors
            // 1.
            foreach (DataRow row in resultSet.Tables[0].Rows)
            {
                if (row["ImportAction"].ToString() == DataImportBase.DataImportRowAction.Update.ToString())
                {
                    importedCount++;
                }
                else if (row["ImportAction"].ToString() == DataImportBase.DataImportRowAction.Insert.ToString())
                {
                    deletedCount++;
                }
                else if (row["ImportAction"].ToString() == DataImportBase.DataImportRowAction.Rejected.ToString())
                {
                    errorCount++;
                }
            }
            lblSavedImportCounts.Text = ImportControl.GetSavedImportDetailsHtml(importedCount, deletedCount, errorCount);
        }

        /// <summary>
        /// Loads the type summary.
        /// </summary>
        /// <param name="loadParameters">if set to <c>true</c> [load parameters].</param>
        private void LoadTypeSummary(bool loadParameters)
        {
            cblImportParams.Items.Clear();
            lblImportTypeName.Text = string.Empty;
            if (ImportControl != null)
            {
                if (loadParameters)
                {
                    foreach (var key in ImportControl.ImportParameters.Keys)
                    {
                        ListItem item = new ListItem(key, key);
                        item.Selected = ImportControl.ImportParameters[key];
                        cblImportParams.Items.Add(item);
                    }

                    if (ImportControl.AllowFileUpload)
                    {
                        plhImportTempPath.Visible = true;
                        tbxImportTempPath.Text = ImportControl.ImportFilesTempPath;
                        // CourseContent gets its own warning text; every other type that allows
                        // file uploads shares the other text.
                        lblImportTempWarning.Text = ImportType == DataImportType.DataImportTypes.CourseContent ? DataUtils.GetGlobalResource("ImportTempPathWarning") : DataUtils.GetGlobalResource("ImportTempPathWarningUsers");
                    }
                }
                // The parameter area is shown only if the handler has at least one parameter.
                plhImportParams.Visible = cblImportParams.Items.Count > 0;
                lblImportSummary.Text = ImportControl.SummaryHtml;
            }
        }

        /// <summary>
        /// Exports the data.
        /// </summary>
        private void ExportData()
        {
            Response.Clear();
            Response.ClearHeaders();
            DataTable exportTable = ImportControl.GetExportDataTable(_headersOnly, _minimalImportOnly);
            CsvWriter.WriteToStream(Response.Output, exportTable, true, true);
            Response.ContentType = "application/vnd.ms-excel";
            Response.AddHeader("Content-Disposition", "attachment; filename=" + ImportTypeName + ".csv");
            Response.End();
        }

        /// <summary>
        /// Handles the Click event of the btnNext control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void btnNext_Click(object sender, EventArgs e)
        {
            switch (CurrentStep)
            {
                case ImportStep.NewFileUpload:
                    UploadDataFile();
                    break;
                case ImportStep.ValidationReview:
                    SelectUpdateColumns();
                    break;
                case ImportStep.UpdateColumnSelect:
                    ImportData();
                    break;
                case ImportStep.DataExport:
                    {
                        _headersOnly = false;
                        _minimalImportOnly = false;
                        ExportData();
                        break;
                    }
                case ImportStep.GetTemplate:
                    _headersOnly = true;
                    _minimalImportOnly = true;
                    ExportData();
                    break;
                case ImportStep.ImportCompleteReview:
                    break;
                case ImportStep.Start:
                    break;
            }

            btnNext.Enabled = true;
        }

        /// <summary>
        /// Handles the Click event of the btnPrevious control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void btnPrevious_Click(object sender, EventArgs e)
        {
            ClearControls();
            switch (CurrentStep)
            {
                case ImportStep.ValidationReview:
                    CurrentStep = ImportStep.NewFileUpload;
                    break;
                case ImportStep.UpdateColumnSelect:
                    CurrentStep = ImportStep.ValidationReview;
                    UploadDataFile();
                    break;
                case ImportStep.DataRestore:
                    rgdDataImports.Rebind();
                    CurrentStep = ImportStep.DataRestoreList;
                    break;
                case ImportStep.DataRestoreReview:
                    rgdDataImports.Rebind();
                    CurrentStep = ImportStep.DataRestoreList;
                    break;
                default:
                    CurrentStep = ImportStep.Start;
                    break;
            }
        }

        /// <summary>
        /// Handles the Click event of the btnMenu control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void btnMenu_Click(object sender, EventArgs e)
        {
            CurrentStep = ImportStep.Start;
        }

        /// <summary>
        /// Handles the Click event of the btnNew control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void btnNew_Click(object sender, EventArgs e)
        {
            RestartImport();
        }

        /// <summary>
        /// Handles the Click event of the btnShowResultingErrors control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void btnShowResultingErrors_Click(object sender, EventArgs e)
        {
            Response.Clear();
            Response.ClearHeaders();
            DataRow[] rows = (DataRow[])Session["StagingDataErrors"];
            CsvWriter.WriteRowsToStream(Response.Output, rows, true, true, true);
            Response.ContentType = "application/vnd.ms-excel";
            Response.AddHeader("Content-Disposition", "attachment; filename=" + ImportTypeName + "Errors.csv");
            Response.End();
        }

        /// <summary>
        /// Handles the Click event of the btnShowErrorRows control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void btnShowErrorRows_Click(object sender, EventArgs e)
        {
            Response.Clear();
            Response.ClearHeaders();

            if (ImportControl.StagingData == null)
            {
                ImportControl.LoadData((DataTable)Session["ImportStagingData"]);
            }

            DataRow[] rows = ImportControl.GetErrorRows();

            CsvWriter.WriteRowsToStream(Response.Output, rows, true, true, true);
            Response.ContentType = "application/vnd.ms-excel";
            Response.AddHeader("Content-Disposition", "attachment; filename=" + ImportTypeName + "Errors.csv");
            Response.End();
        }

        /// <summary>
        /// Handles the Click event of the btnShowExport control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void btnShowExport_Click(object sender, EventArgs e)
        {
            CurrentStep = ImportStep.DataExport;
        }

        /// <summary>
        /// Handles the Click event of the btnImport control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void btnImport_Click(object sender, EventArgs e)
        {
            CurrentStep = ImportStep.NewFileUpload;
        }

        /// <summary>
        /// Handles the Click event of the btnRestore control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void btnRestore_Click(object sender, EventArgs e)
        {
            CurrentStep = ImportStep.DataRestoreList;

            // create the newest on top SortExpression.
            GridSortExpression importDateSort = new GridSortExpression();
            importDateSort.FieldName = "ImportDate";
            importDateSort.SortOrder = GridSortOrder.Descending;

            rgdDataImports.MasterTableView.SortExpressions.AddSortExpression(importDateSort);

            rgdDataImports.Rebind();
        }

        /// <summary>
        /// Handles the Click event of the btnRestart control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void btnRestart_Click(object sender, EventArgs e)
        {
            CurrentStep = ImportStep.Start;
        }

        /// <summary>
        /// Handles the Click event of the btnRollback control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void btnRollback_Click(object sender, EventArgs e)
        {
            btnRollback.Visible = false;
            if (RestoreDateImportId.HasValue)
            {
                RestoreDataImport(RestoreDateImportId.Value);
            }
            CurrentStep = ImportStep.DataRestoreReview;
        }

        /// <summary>
        /// Handles the Click event of the btnGetImportTemplate control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void btnGetImportTemplate_Click(object sender, EventArgs e)
        {
            CurrentStep = ImportStep.GetTemplate;
        }

        /// <summary>
        /// Handles the NeedData event of the rgdDataImports control.
        /// </summary>
        /// <param name="source">The source of the event.</param>
        /// <param name="e">The <see cref="Telerik.Web.UI.GridNeedDataSourceEventArgs"/> instance containing the event data.</param>
        protected void rdgDataImports_NeedData(object source, GridNeedDataSourceEventArgs e)
        {
            DataImport importTable = new DataImport();
            DataView defaultView = importTable.RetrieveAll().Tables[0].DefaultView;
            if (rbOnlyRollback.Checked)
            {
                defaultView.RowFilter = "CanRollback = true";
            }
            rgdDataImports.DataSource = defaultView;
        }

        /// <summary>
        /// Handles the ItemCommand event of the rgdDataImports control.
        /// </summary>
        /// <param name="source">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Expected here")]
        protected void rgdDataImports_ItemCommand(object source, GridCommandEventArgs e)
        {
            if (e.CommandName == "Restore")
            {
                // The clicked row's ID comes from the grid's data key values and is unboxed as an
                // int, so the key must hold an Int32.
                int importId = (int)((Hashtable)e.Item.OwnerTableView.DataKeyValues[e.Item.ItemIndex])["ID"];
                LoadImportData(importId);

                CurrentStep = ImportStep.DataRestore;
            }
        }

        /// <summary>
        /// Handles the ItemCreated event of the rgdResultDetails control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Telerik.Web.UI.GridItemEventArgs"/> instance containing the event data.</param>
        protected void rgdResultDetails_ItemCreated(object sender, GridItemEventArgs e)
        {
            // Highlights validation problems using the ADO.NET row and column error information on
            // staging rows. Each erroneous cell turns pink with its message as the tooltip. The
            // status cell gets all the messages joined, for example " bad date; missing;" for two
            // errors.
            if (e.Item is GridDataItem && ImportControl != null && ImportControl.StagingData != null)
            {
                DataRow row = ((DataRowView)e.Item.DataItem).Row;
                if (row.HasErrors)
                {
                    StringBuilder columnErrors = new StringBuilder();
                    foreach (DataColumn errorColumn in row.GetColumnsInError())
                    {
                        string error = row.GetColumnError(errorColumn);
                        columnErrors.Append(' ').Append(error).Append(';');
                        TableCell cell = ((GridDataItem)e.Item)[errorColumn.ColumnName];
                        if (cell != null)
                        {
                            cell.BackColor = Color.LightPink;
                            cell.ToolTip = error;
                        }
                    }
                    TableCell statusCell = ((GridDataItem)e.Item).Cells[3]; //the third column is the ImportAction
                    statusCell.ToolTip = columnErrors.ToString();
                    statusCell.BackColor = Color.LightPink;
                }
            }
        }

        /// <summary>
        /// Fixes scrollbar issue with centered textbox: doesn't show entire textbox.
        /// </summary>
        protected void rgdResultDetails_ItemDataBound(object sender, GridItemEventArgs e)
        {
            if (e.Item is GridPagerItem)
            {
                RadNumericTextBox changePage = (RadNumericTextBox)e.Item.FindControl("ChangePageSizeTextBox");
                if (changePage != null)
                {
                    changePage.Width = Unit.Pixel(30);
                }
            }
        }

        /// <summary>
        /// Supplies rows only on the review step, reloading the staging table from Session when
        /// this request's handler is empty. The filter value selects error, update or insert rows,
        /// and any other value shows the whole table. On every other step the grid binds to null
        /// and stays empty.
        /// </summary>
        protected void rgdResultDetails_NeedDataSource(object source, GridNeedDataSourceEventArgs e)
        {
            if (CurrentStep == ImportStep.ValidationReview)
            {
                if (ImportControl.StagingData == null)
                {
                    ImportControl.LoadData((DataTable)Session["ImportStagingData"]);
                }

                switch (rblFilterResults.SelectedValue)
                {
                    case "Errors":
                        rgdResultDetails.DataSource = ImportControl.GetErrorRows();
                        break;
                    case "Updated":
                        rgdResultDetails.DataSource = ImportControl.GetUpdateRows();
                        break;
                    case "New":
                        rgdResultDetails.DataSource = ImportControl.GetInsertRows();
                        break;
                    default:
                        rgdResultDetails.DataSource = ImportControl.StagingData;
                        break;
                }
            }
            else
            {
                rgdResultDetails.DataSource = null;
            }
        }

        protected void RadAjaxManager1_AjaxRequest(object sender, AjaxRequestEventArgs e)
        {
            // Each AJAX request shows 10 more rows per page, for example 10, then 20, then 30.
            rgdResultDetails.PageSize = 10 + rgdResultDetails.PageSize;
            rgdResultDetails.Rebind();
        }

        protected void rblFilterResults_Change(object sender, EventArgs e)
        {
            // Rebinding re-runs NeedDataSource with the newly selected filter.
            rgdResultDetails.Rebind();
        }

        /// <summary>
        /// Requires an uploaded file only on the upload step and only while cvUpload is visible.
        /// Otherwise the arguments keep their default valid state.
        /// </summary>
        protected void ValidateImportFile(object source, ServerValidateEventArgs args)
        {
            if (CurrentStep == ImportStep.NewFileUpload && cvUpload.Visible)
            {
                args.IsValid = ruImportFile.UploadedFiles.Count > 0;
            }
        }

        protected void ddlImport_Changed(object sender, EventArgs e)
        {
            // Replaces any handler built earlier in this request with one for the newly selected
            // type.
            LoadImportControl();
        }

        /// <summary>
        /// For handlers that accept file uploads, the typed temp path must name a directory that
        /// exists on the server. Other handlers always pass.
        /// </summary>
        protected void ValidateTempImportPath(object source, ServerValidateEventArgs args)
        {
            args.IsValid = true;
            if (ImportControl.AllowFileUpload)
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(tbxImportTempPath.Text);
                if (!directoryInfo.Exists)
                {
                    args.IsValid = false;
                }
            }
        }

        protected void rblRestore_CheckedChanged(object sender, EventArgs e)
        {
            // Rebinding re-runs rdgDataImports_NeedData, which re-applies or removes the
            // CanRollback filter.
            rgdDataImports.Rebind();
        }

        /// <summary>
        /// Wizard steps. The CurrentStep setter posts them as member names, InitAttributes parses
        /// them back, and Start is used when the field is empty, so renaming a member breaks pages
        /// already rendered with the old name.
        /// </summary>
        internal enum ImportStep
        {
            NewFileUpload = 1,
            ValidationReview = 2,
            UpdateColumnSelect = 3,
            ImportCompleteReview = 4,
            Start = 5,
            DataExport = 6,
            DataRestoreList = 7,
            DataRestore = 8,
            DataRestoreReview = 9,
            GetTemplate = 10,
        }
    }
}
