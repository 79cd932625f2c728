using System;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// The NumberSetting is an easy way to set up a input for specifying a number in a desired range. It has
    /// built in validation for the type of number (Integer vs Double), as well as specific minimum and maximum
    /// range checking.
    /// </summary>
    [ToolboxData("<{0}:NumberSetting runat=\"server\" />")]
    public class NumberSetting : TextSetting
    {
        #region Enums

        /// <summary>
        /// Number types allowed by the setting
        /// </summary>
        public enum NumberModes
        {
            /// <summary>
            /// The NumberSetting should be an integer
            /// </summary>
            Integer,
            /// <summary>
            /// The NumberSetting should be a double/float
            /// </summary>
            Double
        }

        #endregion Enums

        #region Properties

        /// <summary>
        /// Gets/sets the required minimum value that this setting should be
        /// </summary>
        [DefaultValue(int.MinValue), Bindable(true), Category("Appearance")]
        public int RequiredMinValue { get; set; }

        /// <summary>
        /// Gets/sets the required maximum value that this setting should be
        /// </summary>
        [DefaultValue(int.MaxValue), Bindable(true), Category("Appearance")]
        public int RequiredMaxValue { get; set; }

        /// <summary>
        /// The mode that this number setting should be (i.e. Integer or Double)
        /// </summary>
        [DefaultValue(NumberSetting.NumberModes.Integer), Bindable(true), Category("Behavior")]
        public NumberSetting.NumberModes NumberMode { get; set; }

        /// <summary>
        /// An empty value falls back to "en-US". Only Double parsing uses this culture.
        /// </summary>
        [DefaultValue("en-US"), Bindable(true), Category("Behavior")]
        public string Locale
        {
            get
            {
                if (!_Locale.IsNullOrEmpty())
                    return _Locale;
                return "en-US";
            }
            set { _Locale = value; }
        }
        private string _Locale;
        #endregion Properties

        #region Overrides

        /// <summary>
        /// Creates a new <see cref="NumberSetting">NumberSetting object</see>
        /// </summary>
        public NumberSetting()
            : base()
        {
            // The minimum and maximum sentinels mean no limit, and no client-side range module is
            // registered for them.
            RequiresValue = true;
            RequiredMinValue = int.MinValue;
            RequiredMaxValue = int.MaxValue;
            NumberMode = NumberModes.Integer;
            Columns = 4;
        }

        /// <summary>
        /// Sets/retrieves the NumberSetting as an Integer
        /// </summary>
        public int? IntegerValue
        {
            get
            {
                int val;
                if (int.TryParse(Text, out val))
                    return val;
                else
                    return null;
            }
            // Setting null stores an empty string.
            set { Text = value.ToString(); }
        }

        /// <summary>
        /// Sets/retrieves the NumberSetting as Double
        /// </summary>
        public double? DoubleValue
        {
            get
            {
                double val;
                // Read and written with Locale, as Validate parses it.
                if (double.TryParse(Text, NumberStyles.Any, CultureInfo.GetCultureInfo(Locale), out val))
                    return val;
                else
                    return null;
            }
            // Setting null stores an empty string.
            set { Text = Convert.ToString(value, CultureInfo.GetCultureInfo(Locale)); }
        }

        protected override void RegisterClientModules(ValidationSettings settings)
        {
            base.RegisterClientModules(settings);
            // The not-blank check is removed in favour of the number checks, which are added in
            // its place.
            if (settings.VMs.Contains("vmNotBlank"))
                settings.VMs.Remove("vmNotBlank");

            if (NumberMode == NumberModes.Integer)
                settings.VMs.Add("vmNumber");
            else if (NumberMode == NumberModes.Double)
                settings.VMs.Add("vmFloat");

            if (RequiredMinValue != int.MinValue)
            {
                settings.VMs.Add("vmNumberGreater");
                settings.VPs["vmNumberGreater"] = RequiredMinValue;
            }
            if (RequiredMaxValue != int.MaxValue)
            {
                settings.VMs.Add("vmNumberLess");
                settings.VPs["vmNumberLess"] = RequiredMaxValue;
            }
        }

        public override bool Validate(string validationGroup, out string reason)
        {
            reason = string.Empty;
            // Hidden, read-only and out-of-group settings always pass.
            if (Visible && !ReadOnly && IsInValidationGroup(validationGroup))
            {
                if (!base.Validate(validationGroup, out reason))
                    return false;

                if (NumberMode == NumberModes.Integer)
                {
                    int val;
                    if (!int.TryParse(TextBox.Text, out val))
                    {
                        reason = string.Format(GlobalString("@Validation_Number"), GlobalString(LabelResourceID));
                        return false;
                    }
                    // Limits are inclusive. For example, with a maximum of 10, 10 passes and 11
                    // fails.
                    if (val > RequiredMaxValue)
                    {
                        reason = string.Format(GlobalString("@Validation_NumberLessThan"), GlobalString(LabelResourceID), RequiredMaxValue);
                        return false;
                    }
                    if (val < RequiredMinValue)
                    {
                        reason = string.Format(GlobalString("@Validation_NumberGreaterThan"), GlobalString(LabelResourceID), RequiredMinValue);
                        return false;
                    }
                }
                else if (NumberMode == NumberModes.Double)
                {
                    double val;
                    if (!double.TryParse(TextBox.Text, NumberStyles.Any, CultureInfo.GetCultureInfo(Locale), out val))
                    {
                        reason = string.Format(GlobalString("@Validation_Number"), GlobalString(LabelResourceID));
                        return false;
                    }
                    // The double is compared against integer limits, so with a maximum of 10, 10.5
                    // fails.
                    if (val > RequiredMaxValue)
                    {
                        reason = string.Format(GlobalString("@Validation_NumberLessThan"), GlobalString(LabelResourceID), RequiredMaxValue);
                        return false;
                    }
                    if (val < RequiredMinValue)
                    {
                        reason = string.Format(GlobalString("@Validation_NumberGreaterThan"), GlobalString(LabelResourceID), RequiredMinValue);
                        return false;
                    }
                }
            }

            return true;
        }
        #endregion Overrides
    }
}
