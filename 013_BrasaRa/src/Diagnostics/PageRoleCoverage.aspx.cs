/*
 * Lists .aspx files on disk that have no row in the Pages table, then lists Pages rows that have
 * no PageRoles entries, for administrators only. launchB_Click opens the shared connection, walks
 * the folder typed into startDirTB recursively, and calls checkPageRoles last. processFile and
 * checkPageRoles both depend on that connection being open, so they only work inside this
 * sequence.
 */
using System;
using System.Data.SqlClient;
using System.Web.UI.WebControls;

namespace BrasaRa.Diagnostics
{
	/// <summary>
	/// Summary description for PageRoleCoverage.
	/// </summary>
	public partial class PageRoleCoverage : System.Web.UI.Page
	{
    /// <summary>
    /// Shared by processFile and checkPageRoles, and open only for the duration of launchB_Click.
    /// </summary>
    protected SqlConnection connection;
    protected void Page_Load(object sender, EventArgs e)
		{
			if (!DataObjects.UserRole.userIsAdministrator())
            Server.Transfer("~/AccessDenied.aspx");

			// Heading only; processFile appends each unmatched path after it with a "<br>".
			outputL.Text = "Files that are not in the Pages table include:";
		}

		protected void launchB_Click(object sender, EventArgs e)
		{
			if (!DataObjects.UserRole.userIsAdministrator())
          Server.Transfer("~/AccessDenied.aspx");

      connection = new SqlConnection( Profiscience.DataAccess.Database.connectionString );
      connection.Open();
			System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(startDirTB.Text);
			processDirectory(di);	
			lblPagesWithNoRoles.Text = checkPageRoles();
      connection.Close();
		}

		protected string checkPageRoles()
		{
			string output = "No problems found";
			SqlCommand command = connection.CreateCommand();
			// The LEFT JOIN keeps pages that have no PageRoles rows, and COUNT(RoleID) ignores the
			// NULL RoleIDs, so those pages count 0 and pass the HAVING filter.
			command.CommandText = @"SELECT p.Name, p.ID, COUNT(RoleID) AS NumPageRoles
                    FROM dbo.Pages p
                    LEFT OUTER JOIN dbo.PageRoles pr ON p.ID = pr.PageID
                    GROUP BY p.[Name], p.ID
                    HAVING COUNT(RoleID) = 0
                    ORDER BY NumPageRoles ASC";
			SqlDataReader reader = command.ExecuteReader();
			// With no rows the default message stays; otherwise it is replaced by one line per
			// page.
			if(reader.HasRows)
			{
				output = "";
				while(reader.Read())
				{
					output += $"{reader["Name"]}, ID={reader["ID"]}<br />";
				}   
			}
			reader.Close();
			return output;
		}

		protected void processFile(System.IO.FileInfo fi)
		{
			// We only care about aspx files
			if(fi.Name.EndsWith("aspx"))
			{
				// Convert the slashes
				string s = fi.FullName.Replace(startDirTB.Text, "~");
				if(!s.StartsWith("~\\obj"))
				{
					s = System.Text.RegularExpressions.Regex.Replace(s, @"\x5C", "/");
					SqlCommand command = connection.CreateCommand();
					command.CommandText = "SELECT ID FROM dbo.Pages WHERE Name = @Name";
					command.Parameters.AddWithValue("@Name", s);
					SqlDataReader reader = command.ExecuteReader();
					// Only the existence of a row matters; the ID is never read.
					if(!reader.HasRows)
					{
						// No page rows
						outputL.Text += "<br>" + s;
					}
					reader.Close();
				}
			}
		}

		/// <summary>
		/// Recursion is depth-first, and each folder's files are checked before its subfolders.
		/// </summary>
		protected void processDirectory(System.IO.DirectoryInfo di)
		{
			// Handle the files
			System.IO.FileInfo[] fis = di.GetFiles();
			foreach(System.IO.FileInfo fi in fis)
			{
				processFile(fi);
			}
			// Step through each directory
			System.IO.DirectoryInfo[] dis = di.GetDirectories();
			foreach(System.IO.DirectoryInfo d in dis)
			{
				processDirectory(d);
			}
		}
	}
}
