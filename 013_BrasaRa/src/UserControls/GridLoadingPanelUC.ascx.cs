/*
 * Exposes a Telerik RadAjaxLoadingPanel declared in markup, with its client ID and the panel
 * object. It also builds the web-resource URL of the Office2010Silver loading image embedded in
 * the Telerik assembly.
 */
using BrasaRa.WebComponents;
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web;
using Telerik.Web.UI;

namespace BrasaRa.UserControls
{
    public class GridLoadingPanelUC : SS_BaseUserControl
    {
        protected RadAjaxLoadingPanel LoadingPanel1;

        public String LoadingPanelID
        {
            get
            {
                return LoadingPanel1.ClientID;
            }
        }
        public RadAjaxLoadingPanel loadingPanel
        {
            get
            {
                return LoadingPanel1;
            }
        }

        /// <summary>
        /// Resolved against this.Page, so the control must already belong to a page.
        /// </summary>
        public String loadingImage()
        {
            return SkinRegistrar.GetWebResourceUrl(this.Page, typeof(RadAjaxLoadingPanel), "Telerik.Web.UI.Skins.Office2010Silver.Ajax.loading.gif");
        }
    }
}
