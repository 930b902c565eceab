using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Globalization;
using BrasaRa.DataObjects;
using BrasaRa.WebServices;

namespace BrasaRa.spoc
{
    /// <summary>
    /// Code Behind base class for paged SPOC pages.
    /// </summary>
    public abstract class SpocPagedBase: SpocBase
    {
        #region Control members
        protected ScriptManager ScriptManager;
        protected UpdatePanel   UpdatePanel;
        protected Button        LnkMore;
        #endregion

        #region Protected Methods
        /// <summary>
        /// This replaces the base set-up: the literal sits inside the update panel with the More
        /// button, so a More click refreshes only that panel.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            // NOTE: all date have to be added to the form before calling the
            // Page's OnInit because the parts of the View State, on which we
            // depend, have already been parsed and set.
            var form = (HtmlForm)FindControl("form");

            ScriptManager = new ScriptManager { ID = "ScriptManager" };
            form.Controls.Add(ScriptManager);

            UpdatePanel = new UpdatePanel { ID = "UpdatePanel" };

            LiteralTransformedXml = new Literal { ID = "LiteralTransformedXml" };
            UpdatePanel.ContentTemplateContainer.Controls.Add(LiteralTransformedXml);

            // The button is styled to read like a link.
            LnkMore = new Button { ID = "LnkMore" };
            LnkMore.Style.Add("text-decoration", "none");
            LnkMore.Style.Add("font-size", "14px");
            LnkMore.Style.Add("font-family", "'Segoe UI',Segoe,Tahoma,Helvetica,Arial,sans-serif");
            LnkMore.Click += LnkMoreClick;
            UpdatePanel.ContentTemplateContainer.Controls.Add(LnkMore);

            // The hidden field carries the shown item count across postbacks, since
            // NumItemsDesired is reset on every request.
            HdnNumItemsDesired = new HiddenField { ID = "HdnNumItemsDesired" };
            UpdatePanel.ContentTemplateContainer.Controls.Add(HdnNumItemsDesired);

            form.Controls.Add(UpdatePanel);

            // parms
            ProcessPageParameters();
        }   // OnPreInit

        /// <summary>
        /// Stores the number of items desired and renders the transformed XML.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_PreRender(object sender, EventArgs e)
        {
            // The count is stored before rendering, so the next More click starts from it.
            HdnNumItemsDesired.Value = NumItemsDesired.ToString(CultureInfo.InvariantCulture);
            LiteralTransformedXml.Text = RenderTransformedXml();
        }   // Page_PreRender

        protected void LnkMoreClick(object sender, EventArgs args)
        {
            // This runs after ProcessPageParameters and before PreRender. With PageSize 10 and a
            // stored "20", 30 items are requested.
            NumItemsDesired = HdnNumItemsDesired.Value.ToInt(0) + PageSize;
        }   // LnkMoreClick

        /// <summary>
        /// Reads the total number of items from the XML and shows the "more" button if more items are available.
        /// </summary>
        protected void UpdateLnkMoreState(string xmlData, string numItemsTag)
        {
            var startTag    = @"<" + numItemsTag + @">";
            var endTag      = @"</" + numItemsTag + @">";
            // int.MaxValue is kept when the tag is missing, so the button then stays visible.
            int totalItems  = int.MaxValue;

            int i           = xmlData.IndexOf(startTag, StringComparison.Ordinal);
            // Tags are matched as plain text at their first occurrence and must carry no
            // attributes.
            int j           = xmlData.IndexOf(endTag,   StringComparison.Ordinal);
            if (i != -1 && j != -1)
            {
                int startIndex  = i + startTag.Length;
                int length      = j - startIndex;
                totalItems      = xmlData.Substring(startIndex, length).ToInt(Int32.MaxValue);
            }   // if, look for the totals

            LnkMore.Text        = MoreLinkText;
            // The button shows only when the total exceeds the count requested, so 25 total with
            // 20 requested shows it.
            LnkMore.Visible     = totalItems > NumItemsDesired;
        }   // UpdateLnkMoreState
        #endregion
    }   // class SpocPagedBase
}   // namespace BrasaRa.spoc
