<%@ Page Language="C#" %>
<%@ Register Assembly="EvbeDex.HyperControls" Namespace="EvbeDex.HyperControls" TagPrefix="hc" %>
<script runat="server">
    protected void Page_Init(object sender, EventArgs e)
    {
        var root = new HyperTreeViewNode("Root", "root") { ImageName = "Folder.gif" };
        Tree.Nodes.Add(root);
        var first = new HyperTreeViewNode("First", "first") { Selected = true };
        root.Nodes.Add(first);
        root.Nodes.Add(new HyperTreeViewNode("Second", "second"));
        first.Nodes.Add(new HyperTreeViewNode("Leaf", "leaf") { ClientSideCommand = "openLeaf" });
    }

    protected void Tree_Clicked(object sender, TreeClickedEventArgs e)
    {
        Result.Text = "clicked " + e.clickedItem.Value;
    }

    protected void Tree_Expanded(object sender, TreeExpandedEventArgs e)
    {
        Result.Text = "expanded " + e.expandedItem.Value;
    }
</script>
<html><body><form id="form1" runat="server">
    <hc:HyperTreeView ID="Tree" runat="server" OnClicked="Tree_Clicked" OnExpanded="Tree_Expanded" />
    <p>result: <asp:Literal ID="Result" runat="server" /></p>
</form></body></html>
