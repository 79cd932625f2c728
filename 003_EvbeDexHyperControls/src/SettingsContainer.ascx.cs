/*
 * Lays out settings as a table. Before rendering, it copies its label-column options to each
 * direct child setting except headers. When AutoSeparateRows is on, it splits its output into
 * several tables around headers and multi-line text settings.
 */
using System.ComponentModel;
using System;
using System.Web.UI;

namespace EvbeDex.HyperControls
{
    [ToolboxData("<{0}:SettingsContainer runat=\"server\" />")]
    public class SettingsContainer : System.Web.UI.WebControls.Table
    {
        /// <summary>
        /// Read by the constructor, so a change affects containers created afterwards, not existing
        /// ones.
        /// </summary>
        public static bool DefaultMarginSetting = false;
        public static string DefaultCssClass = "SettingsContainer";

        [Bindable(true)]
        [Category("Behavior")]
        [DefaultValue("")]
        public bool MarginTop { get; set; }
        [Bindable(true)]
        [DefaultValue(false)]
        [Category("Behavior")]
        public bool AutoSeparateRows { get; set; }
        [Bindable(true)]
        [Category("Behavior")]
        [DefaultValue(true)]
        public bool ShowLabelColumn { get { return _showLabelColumn; } set { _showLabelColumn = value; } }
        private bool _showLabelColumn = true;

        public bool ShortLabelColumn { get; set; }
        public bool ShortLabelColumnIndented { get; set; }

        public SettingsContainer()
        {
            MarginTop = DefaultMarginSetting;
            CssClass = DefaultCssClass;
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Only direct children are visited; settings nested inside other controls keep their
            // own options.
            foreach (Control c in Controls)
            {
                BaseSetting b = c as BaseSetting;
                if (b != null && !(b is SettingsHeader))
                {
                    b.ShowLabelColumn = ShowLabelColumn;
                    b.ShortLabelColumn = ShortLabelColumn;
                    b.ShortLabelColumnIndented = ShortLabelColumnIndented;
                }
            }
            base.OnPreRender(e);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // Saved before SCMarginTop is added, so the extra tables opened below get the plain
            // class without the margin.
            string oldClass = CssClass;

            if (MarginTop)
            {
                CssClass += " SCMarginTop";
            }

            if (AutoSeparateRows == false)
            {
                base.Render(writer);
                return;
            }

            string endTag = "</table><table border=\"0\" class=\"" + oldClass + " SCSecondary\">";
            bool wasControl = false;

            RenderBeginTag(writer);
            foreach (Control c in this.Controls)
            {
                // Example: children A, Header, B render as A in the first table, then Header alone
                // in a new SCSecondary table, then B in another one; RenderEndTag closes the last.
                // A header that comes first renders alone in the opening table, since no row
                // precedes it.
                if (c is SettingsHeader || c is MultiLineTextSetting || c is MultiLineTextSettingEx)
                {
                    if (wasControl)
                    {
                        writer.Write(endTag);
                    }
                    c.RenderControl(writer);
                    writer.Write(endTag);
                    wasControl = false;
                }
                else
                {
                    c.RenderControl(writer);
                    wasControl = true;
                }
            }
            RenderEndTag(writer);
        }
    }
}
