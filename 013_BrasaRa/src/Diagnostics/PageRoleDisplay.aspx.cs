/*
 * Renders an administrator-only table with one row per page, sorted by name, and one column per
 * entry in UserRole.RoleNames. A cell shows "x" when that page's role table contains the role.
 * Roles ending in "Administrator" are marked on every page.
 */
using System;
using System.Collections;
using System.Web.UI.HtmlControls;
using BrasaRa.DataObjects;
using BrasaRa.WebComponents;

namespace BrasaRa.Diagnostics
{
  /// <summary>
  /// Summary description for PageRoleDisplay.
  /// </summary>
  public partial class PageRoleDisplay : SS_BasePage
  {
    protected Framework ss = new Framework();
    protected void Page_Load(object sender, EventArgs e)
    {
      if (!DataObjects.UserRole.userIsAdministrator())
        Server.Transfer("~/AccessDenied.aspx");

      PageRoles pr = new PageRoles();
      Hashtable roleHash = pr.getPageRoles();

      ArrayList pages = new ArrayList(roleHash.Keys);
      // Sorting the keys gives a stable alphabetical row order, because Hashtable keys have no
      // order.
      pages.Sort();

      foreach (string p in pages)
      {
        HtmlTableRow row = new HtmlTableRow();
        HtmlTableCell cell = new HtmlTableCell();
        cell.InnerText = p;
        row.Cells.Add(cell);

        // Each value is itself a Hashtable keyed by role name, so only key presence is tested.
        Hashtable roles = (Hashtable)roleHash[p];

        foreach(string role in UserRole.RoleNames)
        {
          cell = new HtmlTableCell();
          cell.Attributes.Add("Class","AlignCenter");
          // Administrator columns are marked for every page, whatever the stored roles say.
          if(role.EndsWith("Administrator"))
            cell.InnerText = "x";
          else if(roles.ContainsKey(role))
            cell.InnerText = "x";
          else
            cell.InnerHtml = "&nbsp;";
          row.Cells.Add(cell);
        }
        prtable.Rows.Add(row);
      }
    }
  }
}
