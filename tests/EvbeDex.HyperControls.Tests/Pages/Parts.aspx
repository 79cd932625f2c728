<%@ Page Language="C#" %>
<%@ Register Assembly="EvbeDex.HyperControls" Namespace="EvbeDex.HyperControls" TagPrefix="hc" %>
<script runat="server">
    protected void Go_Click(object sender, EventArgs e)
    {
        Result.Text = "clicked " + ((HyperButtonEventArgs)e).Argument;
    }
</script>
<html><body><form id="form1" runat="server">
    <asp:ScriptManager ID="Scripts" runat="server" />
    <hc:HyperSplitter ID="Split" runat="server">
        <hc:HyperPane ID="Left" runat="server" Width="200">left pane</hc:HyperPane>
        <hc:HyperSplitBar ID="Bar" runat="server" Width="5" />
        <hc:HyperPane ID="Right" runat="server">right pane</hc:HyperPane>
    </hc:HyperSplitter>
    <hc:HyperButton ID="Go" runat="server" Text="Go" OnClick="Go_Click" />
    <hc:HyperButton ID="Report" runat="server" Text="Report" NavigateURL="report.aspx?month=5" NavigateTarget='Report "May"' />
    <hc:SpriteImage ID="Icon" runat="server" ImageName="Mail_Open.gif" />
    <hc:SessionKeyField ID="Key" runat="server" />
    <hc:HyperComplete ID="To" runat="server" />
    <table>
        <hc:LoginTextBox ID="Login" runat="server" LabelText="Login" />
        <hc:SyntaxTextBox ID="Syntax" runat="server" LabelText="Syntax" />
    </table>
    <p>result: <asp:Literal ID="Result" runat="server" /></p>
</form></body></html>
