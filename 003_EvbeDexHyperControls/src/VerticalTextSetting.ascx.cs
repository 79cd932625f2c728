/*
 * Stacks the label above the text box inside the setting column, each in its own div; its
 * ShowLabelColumn always reads false.
 */
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
    public class VerticalTextSetting : TextSetting
    {
        public Label Label { get; set; }

        public VerticalTextSetting() : base()
        {
            Label = new Label();
        }
        public override bool ShowLabelColumn 
        { 
            get 
            { 
                return false; 
            } 
        }

        protected override void CreateControls()
        {
            base.CreateControls();
            HtmlGenericControl divText = new HtmlGenericControl("div"), divLabel = new HtmlGenericControl("div");
            Label.ID = ID + "_SettingLabel";
            // The label text comes from LabelResourceID, resolved when the controls are created.
            Label.Text = GlobalString(LabelResourceID);
            Label.AssociatedControlID = TextBox.ID;
            divLabel.Controls.Add(Label);
            TextBox.ID = ID + "_SettingText";
            TextBox.CssClass = "text";
            TextBox.Style.Add("width", "100%");
            divText.Controls.Add(TextBox);
            colSetting.Controls.Add(divLabel);
            colSetting.Controls.Add(divText);
        }
    }
}
