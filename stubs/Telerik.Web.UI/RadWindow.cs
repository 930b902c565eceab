// Stand-in for the package Telerik.Web.UI (no registry here serves it): dialog windows, as plain panels.
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    /// <summary>Holds the page's windows.</summary>
    [ParseChildren(false)]
    [PersistChildren(true)]
    public class RadWindowManager : WebControl
    {
        public RadWindowManager() : base(HtmlTextWriterTag.Div) { }
    }

    /// <summary>
    /// A dialog: a div shown when VisibleOnPageLoad is set. Its content is either a NavigateUrl (shown in an iframe)
    /// or the &lt;ContentTemplate&gt;, instantiated in ContentContainer.
    /// </summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class RadWindow : WebControl, INamingContainer
    {
        private readonly Panel contentContainer = new Panel();

        public RadWindow() : base(HtmlTextWriterTag.Div) { }

        public string NavigateUrl { get; set; }
        public string Title { get; set; }
        public bool VisibleOnPageLoad { get; set; }
        /// <summary>
        /// Never read in this stub, so no overlay blocks the page as it does for the library's
        /// modal windows.
        /// </summary>
        public bool Modal { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateInstance(TemplateInstance.Single)]
        [Browsable(false)]
        public ITemplate ContentTemplate { get; set; }

        public Control ContentContainer
        {
            get
            {
                EnsureChildControls();
                return contentContainer;
            }
        }

        protected override void CreateChildControls()
        {
            Controls.Clear();
            contentContainer.ID = "C";
            if (ContentTemplate != null)
            {
                ContentTemplate.InstantiateIn(contentContainer);
            }
            Controls.Add(contentContainer);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            writer.AddAttribute("class", "RadWindow" + (string.IsNullOrEmpty(CssClass) ? "" : " " + CssClass));
            if (!VisibleOnPageLoad)
            {
                writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
            }
            if (!string.IsNullOrEmpty(Title))
            {
                // The title becomes an HTML title attribute (a tooltip) rather than the library's
                // window title bar.
                writer.AddAttribute(HtmlTextWriterAttribute.Title, Title);
            }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (!string.IsNullOrEmpty(NavigateUrl))
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Src, ResolveUrl(NavigateUrl));
                writer.RenderBeginTag(HtmlTextWriterTag.Iframe);
                writer.RenderEndTag();
            }
            base.RenderContents(writer);
        }
    }
}
