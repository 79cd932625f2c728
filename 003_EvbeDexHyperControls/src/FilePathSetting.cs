/*
 * Checks a text setting as a file path, on the server in Validate and on the client by naming
 * validation modules in RegisterClientModules. The flags choose which client modules run. Validate
 * applies the UNC, root and unrooted flags, and it rejects any path that Path.GetFullPath cannot
 * parse whatever RequiresValidPath says. SimplifyAndRootPath lets validation rewrite the entry to
 * its full path.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Web.UI;
using EvbeDex.Common.XSS;

namespace EvbeDex.HyperControls
{
    public class FilePathSetting : TextSetting
    {
        public FilePathSetting()
        {
            RequiresNoUNC = true;
            RequiresNoRoot = true;
            RequiresNoUnRooted = true;
            RequiresValidPath = true;
            SimplifyAndRootPath = false;
            Columns = 30;
            RequiresValue = true;
        }

        /// <summary>
        /// The DefaultValue attributes match the constructor's defaults.
        /// </summary>
        [Bindable(true),Category("Appearance"),DefaultValue(true)]
        public bool RequiresNoUNC { get; set; }

        [Bindable(true),Category("Appearance"),DefaultValue(true)]
        public bool RequiresNoRoot { get; set; }

        [Bindable(true),Category("Appearance"),DefaultValue(true)]
        public bool RequiresNoUnRooted { get; set; }

        [Bindable(true),Category("Appearance"),DefaultValue(false)]
        public bool SimplifyAndRootPath { get; set; }

        [Bindable(true),Category("Appearance"),DefaultValue(true)]
        public bool RequiresValidPath{get;set;}

        /// <summary>
        /// Each enabled flag appends one module name to settings.VMs after the base class adds its
        /// own; the constructor defaults add all four.
        /// </summary>
        protected override void RegisterClientModules(ValidationSettings settings)
        {
            base.RegisterClientModules(settings);

            if (RequiresNoUNC)
            {
                settings.VMs.Add("vmUNC");
            }
            if (RequiresNoRoot)
            {
                settings.VMs.Add("vmFileRoot");
            }
            if (RequiresNoUnRooted)
            {
                settings.VMs.Add("vmFileUnRooted");
            }
            if (RequiresValidPath)
            {
                settings.VMs.Add("vmValidPath");
            }
        }

        protected override void Render(HtmlTextWriter output)
        {
            // Set at render time, so the path style replaces whatever CssClass was set earlier.
            this.TextBox.CssClass = "text PathTextBox";
            base.Render(output);
        }

        public override bool Validate(string validationGroup, out string reason)
        {
            reason = string.Empty;
            // Hidden, read-only or other-group controls pass with an empty reason.
            if (!Visible || this.ReadOnly || !IsInValidationGroup(validationGroup))
            {
                return true;
            }

            // A base failure returns at once with the base class's reason.
            if (!base.Validate(validationGroup, out reason))
            {
                return false;
            }

            // An optional setting left blank passes without any path checks.
            if (!this.RequiresValue && this.TextBox.Text.IsNullOrEmpty())
            {
                return true;
            }

            string fullPath = null;
            try
            {
                // GetFullPath throws on malformed paths. Any exception fails validation, and
                // reason keeps whatever the base call left in it.
                fullPath = Path.GetFullPath(this.TextBox.Text);
                if (this.SimplifyAndRootPath)
                {
                    // Rewriting the text here means the later checks test the full path, not what
                    // was typed. For example, a relative name becomes rooted at the process's
                    // current directory.
                    this.TextBox.Text = fullPath;
                }
            }
            catch (Exception)
            {
                //invalid path found
                return false;
            }

            // Two leading backslashes mark a UNC path, as in \\server\share.
            if ((RequiresNoUNC && this.TextBox.Text.StartsWith(@"\\")))
            {
                return false;
            }

            // With RequiresNoUnRooted, an unrooted path, a leading backslash or an embedded double
            // backslash fails.
            if (RequiresNoUnRooted && (!Path.IsPathRooted(this.TextBox.Text) || this.TextBox.Text.StartsWith(@"\") || this.TextBox.Text.Contains(@"\\")))
            {
                return false;
            }

            // GetPathRoot of C:\ is C:\, so with RequiresNoRoot a bare drive root fails, and c:\
            // fails too because case is ignored. C:\Data has root C:\ and passes.
            var pathRoot = Path.GetPathRoot(this.TextBox.Text);
            if (RequiresNoRoot && string.Compare(this.TextBox.Text, pathRoot, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
            {
                return false;
            }

            return true;
        }
    }
}
