// Stand-in for the package Telerik.Web.UI (no registry here serves it): the tree view, as nested lists of links.
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public class RadTreeNode
    {
        private readonly RadTreeNodeCollection nodes = new RadTreeNodeCollection();

        public RadTreeNode() { }

        public RadTreeNode(string text) : this(text, text) { }

        public RadTreeNode(string text, string value)
        {
            Text = text;
            Value = value;
        }

        public string Text { get; set; }
        public string Value { get; set; }
        public string CssClass { get; set; }
        public bool Expanded { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Selected { get; set; }

        public RadTreeNodeCollection Nodes
        {
            get { return nodes; }
        }
    }

    public class RadTreeNodeCollection : List<RadTreeNode>
    {
    }

    public class RadTreeNodeEventArgs : EventArgs
    {
        public RadTreeNodeEventArgs(RadTreeNode node)
        {
            Node = node;
        }

        public RadTreeNode Node { get; private set; }
    }

    /// <summary>Renders its nodes as nested lists; clicking an enabled node posts its value back (NodeClick).</summary>
    public class RadTreeView : WebControl, IPostBackEventHandler
    {
        private readonly RadTreeNodeCollection nodes = new RadTreeNodeCollection();

        public event EventHandler<RadTreeNodeEventArgs> NodeClick;

        public RadTreeView() : base(HtmlTextWriterTag.Div) { }

        /// <summary>
        /// Stored but never read in this stub, which posts back on every click of an enabled node;
        /// the library first runs this client-side handler, which can cancel the click.
        /// </summary>
        public string OnClientNodeClicking { get; set; }

        public RadTreeNodeCollection Nodes
        {
            get { return nodes; }
        }

        public RadTreeNode SelectedNode
        {
            get { return Find(nodes, n => n.Selected); }
        }

        public RadTreeNode FindNodeByValue(string value)
        {
            return Find(nodes, n => n.Value == value);
        }

        private static RadTreeNode Find(RadTreeNodeCollection list, Predicate<RadTreeNode> match)
        {
            foreach (var node in list)
            {
                if (match(node)) return node;
                var found = Find(node.Nodes, match);
                if (found != null) return found;
            }
            return null;
        }

        public void RaisePostBackEvent(string eventArgument)
        {
            var node = FindNodeByValue(eventArgument);
            if (node == null) return;
            foreach (var other in All(nodes)) other.Selected = other == node;
            if (NodeClick != null) NodeClick(this, new RadTreeNodeEventArgs(node));
        }

        private static IEnumerable<RadTreeNode> All(RadTreeNodeCollection list)
        {
            foreach (var node in list)
            {
                yield return node;
                foreach (var child in All(node.Nodes)) yield return child;
            }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            RenderNodes(writer, nodes);
        }

        private void RenderNodes(HtmlTextWriter writer, RadTreeNodeCollection list)
        {
            if (list.Count == 0) return;
            writer.RenderBeginTag(HtmlTextWriterTag.Ul);
            foreach (var node in list)
            {
                string css = (node.CssClass ?? "") + (node.Selected ? " rtSelected" : "");
                if (css.Trim().Length > 0) writer.AddAttribute(HtmlTextWriterAttribute.Class, css.Trim());
                writer.AddAttribute("data-value", node.Value ?? string.Empty);
                writer.RenderBeginTag(HtmlTextWriterTag.Li);
                if (node.Enabled)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Href, "javascript:" + Page.ClientScript.GetPostBackEventReference(this, node.Value ?? string.Empty));
                    writer.RenderBeginTag(HtmlTextWriterTag.A);
                    writer.WriteEncodedText(node.Text ?? string.Empty);
                    writer.RenderEndTag();
                }
                else
                {
                    writer.RenderBeginTag(HtmlTextWriterTag.Span);
                    writer.WriteEncodedText(node.Text ?? string.Empty);
                    writer.RenderEndTag();
                }
                // Children of a collapsed node are not written out at all here; the library
                // renders them and only hides them until the node is expanded.
                if (node.Expanded) RenderNodes(writer, node.Nodes);
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
        }
    }
}
