using System;
using System.ComponentModel;
using System.Drawing;
using System.Web.UI;
using EvbeDex.Common;
using EvbeDex.Common.XSS;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// Tree node holding its own child nodes. It draws nothing in the normal page pass and is
    /// written out by its owning collection through the two-argument Render.
    /// </summary>
    [ToolboxData("<{0}:HyperTreeViewNode runat=server></{0}:HyperTreeViewNode>")]
    [ToolboxBitmap(typeof(System.Web.UI.WebControls.Image))]
    [ParseChildren(true)]
    [PersistChildren(false)]
    public sealed class HyperTreeViewNode : Control, INamingContainer
    {
        private HyperTreeViewNodeCollection nodes;

        /// <summary>
        /// Gets or sets the Text
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Gets or sets the Value
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Gets or sets the ClientSideCommand
        /// </summary>
        public string ClientSideCommand { get; set; }

        /// <summary>
        /// Gets or sets the name of the node's image, such as "folder.gif"
        /// </summary>
        public string ImageName { get; set; }

        /// <summary>
        /// The image's path, set from ImageName when the tree does not use sprites
        /// </summary>
        public string FullImagePath { get; set; }

        /// <summary>
        /// The sprite class, set from ImageName when the tree uses sprites
        /// </summary>
        public string SpriteClass { get; set; }

        /// <summary>
        /// Gets or sets whether this node is selected
        /// </summary>
        public bool Selected { get; set; }

        /// <summary>
        /// The node whose Nodes hold this one; null for a top-level node
        /// </summary>
        public HyperTreeViewNode ParentNode { get; internal set; }

        //readonly property
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public HyperTreeViewNodeCollection Nodes
        {
            get { return nodes; }
        }

        public HyperTreeViewNode()
        {
            nodes = new HyperTreeViewNodeCollection(this, null);
        }

        public HyperTreeViewNode(string text, string val) : this()
        {
            Text = text;
            Value = val;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            //do nothing!
        }

        /// <summary>
        /// Renders the node and its child nodes
        /// </summary>
        /// <param name="lineStyle">-1 no lines, 0 first, 1 middle, 2 last node</param>
        public void Render(HtmlTextWriter writer, int lineStyle)
        {
            string lineClass = lineStyle == 0 ? " htvFirst" : lineStyle == 1 ? " htvMiddle" : lineStyle == 2 ? " htvLast" : "";
            string icon = SpriteClass.HasValue() ? string.Format("<span class='htvIcon {0}'></span>", XSSHelper.SanitizeForAttribute(SpriteClass))
                : FullImagePath.HasValue() ? string.Format("<img class='htvIcon' src='{0}' alt='' />", XSSHelper.SanitizeForAttribute(FullImagePath)) : "";
            writer.WriteLine("<li class='htvNode{1}{2}{3}' id='{0}'>", ClientID, lineClass, Selected ? " htvSelected" : "", nodes.Count > 0 ? " htvHasChildren" : "");
            writer.Indent++;
            writer.WriteLine("<a class='htvA' href='#'>{0}<span>{1}</span></a>", icon, XSSHelper.SanitizeForHtml(Text));
            if (nodes.Count > 0)
            {
                writer.WriteLine("<ul class='htvSub'>");
                writer.Indent++;
                nodes.Render(writer);
                writer.Indent--;
                writer.WriteLine("</ul>");
            }
            writer.Indent--;
            writer.WriteLine("</li>");
        }
    }
}
