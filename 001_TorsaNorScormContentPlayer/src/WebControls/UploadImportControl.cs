/*
 * Lets a user upload one zip and imports every course found in it. CreateChildControls lays out
 * the file input, import button, help toggle and result grid inside the inherited panel. On click
 * the zip is saved to the configured folder, it and any child zips are extracted, and each
 * manifest found in each extracted directory goes through ImportCourse; outcomes land in the
 * inherited lists that ShowMessages renders at PreRender.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Helpers;
using TorsaNor.ScormContentPlayer.Logic;

namespace TorsaNor.ScormContentPlayer.WebControls
{
	[Designer("TorsaNor.ScormContentPlayer.WebControls.UploadImportControlDesigner"),
		ToolboxData("<{0}:UploadImportControl runat=server></{0}:UploadImportControl>")]
	public class UploadImportControl : LegacyImportControl, INamingContainer
	{
		private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(UploadImportControl));

		protected HtmlInputFile inpFileToUpload = new HtmlInputFile();

		protected override void CreateChildControls()
		{
			importControlPanel.Style.Add("padding", "4px");
			importControlPanel.Width = new Unit( "100%" );

			importControlPanel.BackColor = System.Drawing.ColorTranslator.FromHtml(this.BackColor);
			importControlPanel.ForeColor = System.Drawing.ColorTranslator.FromHtml(this.ForeColor);
			importControlPanel.BorderWidth = new Unit(this.BorderWidth);

			// Safe to parse because the FileInputWidth setter keeps only integer strings and the
			// getter falls back to "70".
			inpFileToUpload.Size = int.Parse(this.FileInputWidth);
			importControlPanel.Controls.Add( inpFileToUpload );
			importControlPanel.Controls.Add( new LiteralControl("<br>") );

			// Show Help
			Table t = new Table();
			
			t.Width = new Unit("100%");
			TableRow r = new TableRow();
			TableCell importButtonCell = new TableCell();
			// Sets the progress cursor and status text on the client; ShowMessages clears the
			// status once the response loads.
			this.btnImport.Attributes.Add("onclick", "this.style.cursor = 'progress'; window.status='Uploading and importing your courses...';");
			this.btnImport.Text = Integration.Implementation.GetString("Import");
			this.btnImport.Attributes.Add("style", "margin-top: 4px");
			importButtonCell.Controls.Add(this.btnImport);

			TableCell tc = new TableCell();
			tc.Attributes.Add("align", "right");
			HyperLink hl = new HyperLink();
			hl.Text = "[" + Integration.Implementation.GetString("Show Help") + "]";
			hl.Attributes.Add("id", "uploadImportControlHelpLink");
			hl.NavigateUrl = "javascript: void toggleUploadImportControlHelp()";
			tc.Controls.Add(hl);

			r.Cells.Add(importButtonCell);
			r.Cells.Add(tc);
			t.Rows.Add(r);
			importControlPanel.Controls.Add(t);
			// End help

			string script = "<script language='JavaScript'>function toggleUploadImportControlHelp() {" +
				"var help = document.getElementById('uploadImportControlHelp'); " +
				"var helpLink = document.getElementById('uploadImportControlHelpLink'); " +
				"if (help.style.display == 'none') {" +
				"    help.style.display = 'block';" +
				"    helpLink.innerHTML = '[Hide Help]'; " +
				"} else {" +
				"    help.style.display = 'none';" +
				"    helpLink.innerHTML = '[Show Help]'; " +
				"}" +
				"}</script>";
			// The script depends on the fixed ids given to the help link and to the help div added
			// next.
			importControlPanel.Controls.Add(new LiteralControl(script));

			// Add Help
			importControlPanel.Controls.Add(new LiteralControl("<DIV id='uploadImportControlHelp' style='DISPLAY: none'><UL>" + 
				"   <LI>" +
				"       You may either upload a single zip file containing one course or a single zip file which" +
				"       contains a set of child zip files." + 
				"   <LI>" +
				"       The configuration for where the uploaded file is saved and extracted are controlled through " +
				"       import-related SCP Integration methods.  By default, these locations are configured in the " +
				"       web.config file." +
				"</UL></DIV>"));
			// End Help

			AppendResultGrid();

			this.Controls.Add(importControlPanel);
		}

		public override void btnImport_Click(object sender, EventArgs e)
		{
			try
			{
				ArrayList directories = new ArrayList();

				// Returns early with an error entry; nothing is saved or extracted.
				if (inpFileToUpload.PostedFile == null || inpFileToUpload.PostedFile.ContentLength == 0)
				{
					this.errors.Add("Posted file was null or empty");
					return;
				}

				if (!inpFileToUpload.PostedFile.FileName.ToLowerInvariant().EndsWith(".zip"))
				{
					this.errors.Add("Uploaded file does not have an accepted file extension.");
					return;
				}

				string savePath = Integration.Implementation.GetFilePathToUploadedZippedPackage(ExternalConfig);
				// Only the file name part of the client's path is kept, so the file lands directly
				// in the configured folder.
				string fileName = Path.GetFileName(inpFileToUpload.PostedFile.FileName); 
				string destFile = Path.Combine(savePath, fileName);
				inpFileToUpload.PostedFile.SaveAs(destFile);

				// Extract zip of zip but do not register anything in the DB yet
				directories = ExtractZipFileAndChildZipFiles(destFile, this.ExternalConfig);

				// Attempt to parse the set of child courses we found - register with the DB and create records
				foreach( string extractDir in directories )
				{
					// One directory may contain several courses; each manifest found becomes its
					// own ImportResult.
					List<ManifestPath> paths = Import.Implementation.GetAllManifestFilePaths(extractDir);

					if( paths.Count > 0 )
					{
						foreach( ManifestPath path in paths )
						{
							// The web path comes from the manifest's directory, without a trailing
							// slash.
							string webPathToCourse = Integration.Implementation.GetWebPathToContent(Path.GetDirectoryName(path.Path), this.ExternalConfig);
							webPathToCourse = webPathToCourse.TrimEnd('/');
							this.importResults.Add(ImportCourse(path.Path, false, webPathToCourse, UpdateBy, ExternalConfig));
						}
					}
					else
					{
						// A directory without manifests still yields a failed result, with the
						// directory shown in the Manifest File column.
						ImportResult importResult = new ImportResult();
						importResult.WasSuccessful = false;
						importResult.Message = "No manifest was found.  Expected to find at least one imsmanifest.xml (SCORM) or .crs (AICC) file.";
						importResult.ManifestFilePath = extractDir;
						this.importResults.Add(importResult);
					}
				}


			}
			catch (Exception ex)
			{
				// Results already added before the exception stay in importResults and are still
				// shown.
				this.errors.Add("Import Failed: " + ex.Message + " -- " + ex.StackTrace);
				Logger.Error("Import Failed", ex);
			}
		}

		/// <summary>
		/// Both static helpers hand the work straight to the import implementation.
		/// </summary>
		public static ArrayList ExtractZipFileAndChildZipFiles(string zipFilePath, ExternalConfiguration externalConfig)
		{
			return Import.Implementation.ExtractZipFileAndChildZipFiles(zipFilePath, externalConfig);
		}

		public static bool IsZipofZips(string filePath)
		{
			return Import.Implementation.IsZipofZips(filePath);
		}
	}
}
