<%@ Page Language="C#" %>
<%@ Register Assembly="EvbeDex.HyperControls" Namespace="EvbeDex.HyperControls" TagPrefix="hc" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        Choices.Items.Add(new ListItem("Red", "r") { Selected = true });
        Choices.Items.Add(new ListItem("Green", "g"));
        Choices.Items.Add(new ListItem("Blue", "b") { Selected = true });
        Path.Text = @"\\server\share";
        Span.Value = TimeSpan.FromMinutes(90);
        Range.Text = "10.0.0.1";
        Range.Text2 = "10.0.0.9";
        Result.Text = "path:" + Path.Validate();
    }
</script>
<html><body><form id="form1" runat="server">
    <asp:ScriptManager ID="Scripts" runat="server" />
    <hc:SettingsContainer ID="Settings" runat="server">
        <hc:CheckBoxListSetting ID="Choices" runat="server" LabelText="Choices" ReadOnly="true" />
        <hc:FilePathSetting ID="Path" runat="server" LabelText="Path" RequiresNoUNC="false" RequiresNoUnRooted="false" />
        <hc:TimeFrameSetting ID="Span" runat="server" LabelText="Span" TimeFrameType="HoursThruDays" />
        <hc:TimeFrameSetting ID="Default" runat="server" LabelText="Default" />
        <hc:IPSettingRange ID="Range" runat="server" LabelText="Range" ReadOnly="true" />
        <hc:VerticalTextSetting ID="Vertical" runat="server" LabelText="Vertical" />
    </hc:SettingsContainer>
    <p>result: <asp:Literal ID="Result" runat="server" /></p>
</form></body></html>
