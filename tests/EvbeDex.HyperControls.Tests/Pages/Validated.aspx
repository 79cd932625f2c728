<%@ Page Language="C#" %>
<%@ Register Assembly="EvbeDex.HyperControls" Namespace="EvbeDex.HyperControls.HyperValidatedControls" TagPrefix="hv" %>
<%@ Register Assembly="EvbeDex.HyperControls" Namespace="EvbeDex.HyperControls" TagPrefix="hc" %>
<script runat="server">
    protected void Page_Init(object sender, EventArgs e)
    {
        Choice.Items.Add(new ListItem("(none)", ""));
        Choice.Items.Add(new ListItem("One", "1"));
    }

    protected void Check_Click(object sender, EventArgs e)
    {
        Result.Text = string.Format("name:{0} password:{1} choice:{2}", Name.Validate(), Confirm.Validate(), Choice.Validate());
    }
</script>
<html><body><form id="form1" runat="server">
    <asp:ScriptManager ID="Scripts" runat="server" />
    <hv:ValidatedTextBox ID="Name" runat="server" LabelText="Name" RequiresValue="true" />
    <hv:ValidatedPasswordBox ID="Password" runat="server" LabelText="Password" />
    <hv:ValidatedPasswordBox ID="Confirm" runat="server" LabelText="Confirm" RequiresMatchField="Password" />
    <hv:ValidatedDropDown ID="Choice" runat="server" LabelText="Choice" RequiresValue="true" />
    <hc:HyperButton ID="Check" runat="server" Text="Check" OnClick="Check_Click" />
    <p>result: <asp:Literal ID="Result" runat="server" /></p>
</form></body></html>
