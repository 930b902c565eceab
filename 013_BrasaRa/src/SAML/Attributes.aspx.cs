/*
 * Lists the attributes returned by Utilities.GetAttributes in a repeater.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace BrasaRa.SAML
{
    public class Attributes : Page
    {
        protected HtmlForm form1;
        protected HtmlGenericControl attributesDiv;
        protected Repeater attributesRepeater;

        protected void Page_Load(object sender, EventArgs e)
        {
            var utils = new Utilities();
            var attributes = utils.GetAttributes();

            // The div is shown and bound only when at least one attribute exists; otherwise its
            // visibility is left as the markup sets it.
            if (attributes != null && attributes.Count > 0)
            {
                attributesDiv.Visible = true;
                attributesRepeater.DataSource = attributes;
                attributesRepeater.DataBind();
            }
        }
    }
}
