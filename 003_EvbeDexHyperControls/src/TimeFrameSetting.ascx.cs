/*
 * Extends a number setting with a unit list and an optional checkbox, so users enter a time span
 * as a whole number plus a unit. OnInit fills the list with the units that TimeFrameType selects,
 * in the order seconds, minutes, hours, days, and then applies DefaultNumber and DefaultSelection.
 * CreateControls places the list and the checkbox after the base controls. Value converts between
 * a TimeSpan and the text and unit pair, and the checkbox can make a value required on both the
 * client and the server.
 */
using System.ComponentModel;
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
    [ToolboxData("<{0}:TimeFrameSetting runat=\"server\" />")]
    public class TimeFrameSetting : NumberSetting
    {
        public enum TimeFrameTypes
        {
            Seconds,
            Minutes,
            Hours,
            Days,
            SecondsThruMinutes,
            SecondsThruHours,
            SecondsThruDays,
            MinutesThruHours,
            MinutesThruDays,
            HoursThruDays
        }

        public TimeFrameSetting()
        {
            // The checkbox starts hidden. ShowCheckbox only toggles its visibility, while Checked
            // and RequireValueIfChecked act on it either way.
            this.CheckBox = new CheckBox();
            CheckBox.Visible = false;
            this.DropDownList = new DropDownList();
        }
        public DropDownList DropDownList { get; private set; }
        public CheckBox CheckBox { get; private set; }
        public TimeSpan Value
        {
            get
            {
                int t = 0;
                // Text that does not parse as an integer counts as 0, so a blank box or "1.5"
                // reads as zero.
                Int32.TryParse(TextBox.Text, out t);
                switch (DropDownList.SelectedValue)
                {
                    case "seconds":
                        return new TimeSpan(0, 0, t);
                    case "minutes":
                        return new TimeSpan(0, t, 0);
                    case "hours":
                        return new TimeSpan(t, 0, 0);
                    case "days":
                        return new TimeSpan(t, 0, 0, 0);
                }
                // A selected value other than the four units yields a zero TimeSpan.
                return new TimeSpan();
            }
            set
            {
                EnsureChildControls();
                // The value is shown in the finest unit that has a non-zero part. For example,
                // 1 hour 30 seconds gives "seconds" and 3630. A unit the list does not offer
                // gives way as UnitFor describes.
                string unit = value == TimeSpan.Zero ? null : UnitFor(value);
                if (unit == "seconds")
                {
                    DropDownList.SelectedValue = "seconds";
                    TextBox.Text = value.TotalSeconds.ToString();
                }
                else if (unit == "minutes")
                {
                    DropDownList.SelectedValue = "minutes";
                    TextBox.Text = value.TotalMinutes.ToString();
                }
                else if (unit == "hours")
                {
                    DropDownList.SelectedValue = "hours";
                    TextBox.Text = value.TotalHours.ToString();
                }
                else if (unit == "days")
                {
                    DropDownList.SelectedValue = "days";
                    TextBox.Text = value.TotalDays.ToString();
                }
                else
                {
                    // A zero span, or an empty unit list, selects DefaultSelection and shows 0.
                    DropDownList.SelectedValue = DefaultSelection;
                    TextBox.Text = "0";
                }
            }
        }

        /// <summary>
        /// The largest listed unit that holds the value as a whole number, which is the unit of
        /// its finest non-zero part when the list offers it; with none, the smallest listed unit,
        /// in which the value is a fraction. For example, 90 minutes with only hours and days
        /// listed gives "hours".
        /// </summary>
        private string UnitFor(TimeSpan value)
        {
            string unit = null;
            // OnInit adds items in ascending unit order, so the first item is the smallest unit
            // and each later whole match moves to a larger one. Example: 2 hours gives whole
            // amounts of 7200 seconds, 120 minutes and 2 hours, but 1/12 of a day, so the result
            // is "hours".
            foreach (ListItem item in DropDownList.Items)
            {
                // Any item value other than seconds, minutes or hours is measured in days.
                double amount = item.Value == "seconds" ? value.TotalSeconds : item.Value == "minutes" ? value.TotalMinutes : item.Value == "hours" ? value.TotalHours : value.TotalDays;
                if (unit == null || amount == Math.Floor(amount))
                    unit = item.Value;
            }
            return unit;
        }

        [DefaultValue("")]
        [Category("Appearance")]
        [Bindable(true)]
        public int DefaultNumber { get; set; }
        /// <summary>
        /// DefaultValue attributes are designer metadata and set nothing, so DefaultSelection stays
        /// null until it is assigned; OnInit then leaves the selection alone.
        /// </summary>
        [DefaultValue("minutes")]
		[Category("Appearance")]
		[Bindable(true)]
		public string DefaultSelection { get; set; }
        [Bindable(true)]
        [DefaultValue(TimeFrameTypes.SecondsThruHours)]
        [Category("Appearance")]
        public TimeFrameTypes TimeFrameType
        {
            get
            {
                // With no stored value this returns the DefaultValue attribute's SecondsThruHours.
                if (ViewState["tf"] == null)
                {
                    return TimeFrameTypes.SecondsThruHours;
                }
                else
                {
                    return (TimeFrameTypes)ViewState["tf"];
                }
            }
            set
            {
                // Stored in ViewState, but OnInit reads it before view state is restored, so only
                // a value set before Init, as in markup, decides which units are listed.
                ViewState["tf"] = value;
            }
        }
        [DefaultValue(false)]
        [Category("Appearance")]
        [Bindable(true)]
        public bool ShowCheckbox
        {
            get
            {
                return CheckBox.Visible;
            }
            set
            {
                CheckBox.Visible = value;
            }
        }
        [Category("Behavior")]
        [Bindable(true)]
        [DefaultValue("")]
        public string CheckBoxResourceID { get; set; }
        [Bindable(true)]
        [Category("Behavior")]
        [DefaultValue("")]
        public bool RequireValueIfChecked { get; set; }
        [Bindable(true)]
        [DefaultValue("")]
        [Category("Appearance")]
        public bool Checked
        {
            get
            {
                return CheckBox.Checked;
            }
            set
            {
                CheckBox.Checked = value;
            }
        }

        protected override void CreateControls()
        {
            base.CreateControls();

            // The literal puts a space between the base controls and the unit list.
            colSetting.Controls.Add(new Literal() { Text = " ", Mode = LiteralMode.PassThrough });
            colSetting.Controls.Add(DropDownList);
            // Resolved here, so CheckBoxResourceID has to be set before the controls are created.
            this.CheckBox.Text = GlobalString(this.CheckBoxResourceID);
            colSetting.Controls.Add(CheckBox);
        }

        protected override void OnInit(EventArgs e)
        {
            EnsureChildControls();
            // Cleared first so the list holds only the units chosen below. Example:
            // SecondsThruHours lists seconds, minutes and hours; HoursThruDays lists hours and
            // days.
            DropDownList.Items.Clear();
            if (TimeFrameType == TimeFrameTypes.Seconds ||
                TimeFrameType == TimeFrameTypes.SecondsThruMinutes ||
                TimeFrameType == TimeFrameTypes.SecondsThruHours ||
                TimeFrameType == TimeFrameTypes.SecondsThruDays)
            {
                DropDownList.Items.Add(EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Seconds"), "seconds");
            }
            if (TimeFrameType == TimeFrameTypes.Minutes ||
                TimeFrameType == TimeFrameTypes.SecondsThruMinutes ||
                TimeFrameType == TimeFrameTypes.MinutesThruHours ||
                TimeFrameType == TimeFrameTypes.MinutesThruDays ||
                TimeFrameType == TimeFrameTypes.SecondsThruHours ||
                TimeFrameType == TimeFrameTypes.SecondsThruDays)
            {
                DropDownList.Items.Add(EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Minutes"), "minutes");
            }
            if (TimeFrameType == TimeFrameTypes.Hours ||
                TimeFrameType == TimeFrameTypes.SecondsThruHours ||
                TimeFrameType == TimeFrameTypes.SecondsThruDays ||
                TimeFrameType == TimeFrameTypes.MinutesThruHours ||
                TimeFrameType == TimeFrameTypes.MinutesThruDays ||
                TimeFrameType == TimeFrameTypes.HoursThruDays)
            {
                DropDownList.Items.Add(EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Hours"), "hours");
            }
            if (TimeFrameType == TimeFrameTypes.Days ||
                TimeFrameType == TimeFrameTypes.SecondsThruDays ||
                TimeFrameType == TimeFrameTypes.MinutesThruDays ||
                TimeFrameType == TimeFrameTypes.HoursThruDays)
            {
                DropDownList.Items.Add(EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Days"), "days");
            }
            // Zero leaves the text box as it is, so DefaultNumber cannot preset 0.
            if (DefaultNumber != 0)
            {
                TextBox.Text = DefaultNumber.ToString();
            }
            if (DefaultSelection.HasValue())
            {
                // Compared against the item values seconds, minutes, hours and days, not against
                // the displayed resource text.
                DropDownList.SelectedValue = DefaultSelection;
            }

            base.OnInit(e);
        }

        protected override void RegisterClientModules(ValidationSettings settings)
        {
            base.RegisterClientModules(settings);
            if (RequireValueIfChecked)
            {
                // The module is added only when the flag is set, so the client check matches the
                // server rule in Validate.
                settings.VMs.Add("vmRequiredIfChecked");
            }
            // The checkbox client ID is passed even without vmRequiredIfChecked, so the client
            // settings always carry it.
            settings.VPs["vmRequiredCheckbox"] = CheckBox.ClientID;
        }

        public override bool Validate(string validationGroup, out string reason)
        {
            reason = string.Empty;
            if (!Visible || ReadOnly || !IsInValidationGroup(validationGroup))
            {
                return true;
            }
            if (base.Validate(validationGroup, out reason) == false)
            {
                return false;
            }
            // Server-side form of vmRequiredIfChecked: only an empty text box fails, so a checked
            // box with the value 0 passes.
            if (RequireValueIfChecked && CheckBox.Checked && TextBox.Text.IsNullOrEmpty())
            {
                reason = string.Format(GlobalString("@Validation_RequireValueIfChecked"), GlobalString(LabelResourceID));
                return false;
            }
            return true;
        }
    }
}
