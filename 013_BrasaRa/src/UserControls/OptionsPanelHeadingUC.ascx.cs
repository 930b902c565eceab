/*
 * Renders a heading panel. At PreRender it publishes its filtered state to client script as a
 * per-instance variable. It also copies a CSS template from a markup literal into the page head,
 * with the hover image path resolved.
 */
using BrasaRa.DataObjects;
using BrasaRa.WebComponents;
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace BrasaRa.UserControls
{
    public class OptionsPanelHeadingUC : SS_BaseUserControl
    {
        protected Boolean _isFiltered = false;
        
        protected Literal stylesForPageHeader;
        protected HtmlGenericControl H1;
        protected Literal Literal1;
        protected Image imgDown;
        protected Image imgWarning;
        protected HtmlGenericControl H1_Tip;

        public Boolean isFiltered
        {
            get 
            {
                return this._isFiltered;
            }
            set 
            {
                this._isFiltered = value;
            }
        }
        
        /// <summary>
        /// Runs at PreRender so an isFiltered value set during earlier events is the one emitted.
        /// </summary>
        protected void Page_PreRender(object sender, EventArgs e)
        {
            this.InjectJscriptIntoPage();
            this.InjectCssStylesIntoPageHeader();
        }

        private void InjectJscriptIntoPage()
        {
            // For ClientID 'ctl1' and isFiltered true this emits 'var ctl1_isFiltered = true;'.
            // Lowercasing turns .NET's 'True' into a JavaScript literal, and the ClientID key
            // gives one block per instance.
            String js = String.Format("var {0}_isFiltered = {1};", this.ClientID, this._isFiltered.ToString().ToLower());

            ScriptManager.RegisterClientScriptBlock(this.Page, this.GetType(), this.ClientID, js, true);
        }

        private void InjectCssStylesIntoPageHeader()
        {
            String pathToHoverImage = Paths.ResolveServerUrl("~/Legacy/images/buttonBG-hover.gif");
            // The '<hoverImage>' placeholder in the literal's text is replaced. The result is
            // added as a new control to Page.Header, which requires a server-side head element.
            LiteralControl stylesForPageHeader = new LiteralControl(this.stylesForPageHeader.Text.Replace("<hoverImage>", pathToHoverImage));

            this.Page.Header.Controls.Add(stylesForPageHeader);
        }
    }
}
