// Stand-in for the package Telerik.Web.UI (no registry here serves it): the page-level managers and ajax containers,
// as plain WebForms controls (no client-side ajax: the page posts back whole).
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    /// <summary>The page's script manager (an ASP.NET ScriptManager, so UpdatePanels work).</summary>
    public class RadScriptManager : ScriptManager
    {
    }

    /// <summary>Combines the controls' style sheets; the plain controls have none, so it renders nothing.</summary>
    public class RadStyleSheetManager : Control
    {
    }

    /// <summary>A panel whose content is refreshed by ajax; here a plain panel.</summary>
    public class RadAjaxPanel : Panel
    {
        public string LoadingPanelID { get; set; }
    }

    /// <summary>The panel shown while an ajax request runs; a hidden panel here.</summary>
    public class RadAjaxLoadingPanel : Panel
    {
        public RadAjaxLoadingPanel()
        {
            Style[HtmlTextWriterStyle.Display] = "none";
        }
    }

    /// <summary>Holds server code blocks (&lt;%= %&gt;) inside ajax-updated markup; a plain place holder.</summary>
    public class RadCodeBlock : PlaceHolder
    {
    }

    public class AjaxRequestEventArgs : EventArgs
    {
        public AjaxRequestEventArgs(string argument)
        {
            Argument = argument;
        }

        public string Argument { get; private set; }
    }

    /// <summary>
    /// Raises AjaxRequest when the page is posted back with event target this control (client call
    /// __doPostBack(uniqueId, argument)); ResponseScripts are written as start-up scripts.
    /// </summary>
    public class RadAjaxManager : Control, IPostBackEventHandler
    {
        private readonly System.Collections.Generic.List<string> responseScripts = new System.Collections.Generic.List<string>();

        public event EventHandler<AjaxRequestEventArgs> AjaxRequest;

        public System.Collections.Generic.List<string> ResponseScripts
        {
            get { return responseScripts; }
        }

        public string ClientRequestScript(string argument)
        {
            return Page.ClientScript.GetPostBackEventReference(this, argument);
        }

        public void RaisePostBackEvent(string eventArgument)
        {
            if (AjaxRequest != null)
            {
                AjaxRequest(this, new AjaxRequestEventArgs(eventArgument));
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Page.ClientScript.GetPostBackEventReference(this, string.Empty);
            for (int i = 0; i < responseScripts.Count; i++)
            {
                Page.ClientScript.RegisterStartupScript(GetType(), UniqueID + "_" + i, responseScripts[i], true);
            }
        }
    }

    /// <summary>Shows upload progress; uploads here complete with the page's post, so it renders nothing.</summary>
    public class RadProgressManager : Control
    {
    }

    public class RadProgressArea : WebControl
    {
    }
}
