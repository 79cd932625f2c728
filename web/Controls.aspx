<%@ Page Language="C#" %>
<%@ Register Assembly="EvbeDex.HyperControls" Namespace="EvbeDex.HyperControls" TagPrefix="hc" %>
<script runat="server">
    // Validates every setting and shows the reasons, or "saved".
    protected void Save_Click(object sender, EventArgs e)
    {
        var reasons = new System.Collections.Generic.List<string>();
        foreach (Control c in Settings.Controls)
        {
            var setting = c as BaseSetting;
            string reason;
            if (setting != null && !setting.Validate("", out reason))
                reasons.Add(reason);
        }
        Result.Text = HttpUtility.HtmlEncode(reasons.Count > 0 ? string.Join(" ", reasons.ToArray()) : "saved");
    }

    // A JSON request (Content-Type application/json) is answered with JSON, which
    // JsonCompressionModule compresses for a client that accepts it.
    protected override void Render(HtmlTextWriter writer)
    {
        if (!Request.ContentType.StartsWith("application/json"))
        {
            base.Render(writer);
            return;
        }
        Response.ContentType = "application/json";
        new { page = "Controls", tabs = new[] { "Settings", "About" } }.RawJson(writer);
    }

    protected void Menu_Clicked(object sender, MenuClickedEventArgs e)
    {
        Result.Text = HttpUtility.HtmlEncode("clicked " + (e.ClickedItem == null ? "nothing" : e.ClickedItem.Text));
    }
</script>
<!DOCTYPE html>
<html>
<head><title>HyperControls</title></head>
<body>
<form id="form1" runat="server">
    <hc:HyperMenu ID="Menu" runat="server" OnClicked="Menu_Clicked">
        <Items>
            <hc:HyperMenuItem ID="Open" Text="Open" Value="open" />
            <hc:HyperMenuItem ID="Close" Text="Close" Value="close" />
        </Items>
    </hc:HyperMenu>
    <hc:HyperTabStrip ID="Tabs" runat="server" MultiPageID="Pages">
        <Tabs>
            <hc:HyperTabItem ID="SettingsTab" Text="Settings" PageViewID="SettingsView" />
            <hc:HyperTabItem ID="AboutTab" Text="About" PageViewID="AboutView" />
        </Tabs>
    </hc:HyperTabStrip>
    <hc:HyperMultiPage ID="Pages" runat="server">
        <hc:HyperPageView ID="SettingsView" runat="server">
            <hc:SettingsContainer ID="Settings" runat="server">
                <hc:TextSetting ID="Name" runat="server" LabelResourceID="Name" RequiresValue="true" MinLength="3" />
                <hc:TextSetting ID="Email" runat="server" LabelResourceID="Email" RequiresValue="true" RequiresEmail="true" />
                <hc:NumberSetting ID="Port" runat="server" LabelResourceID="Port" RequiredMinValue="1" RequiredMaxValue="65535" />
            </hc:SettingsContainer>
            <hc:HyperButton ID="Save" runat="server" Text="Save" OnClick="Save_Click" />
        </hc:HyperPageView>
        <hc:HyperPageView ID="AboutView" runat="server">The second tab's page view.</hc:HyperPageView>
    </hc:HyperMultiPage>
    <p id="result"><asp:Label ID="Result" runat="server" /></p>
</form>
</body>
</html>
