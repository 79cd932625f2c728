<%@ Page Language="C#" %>
<%@ Register Assembly="EvbeDex.HyperControls" Namespace="EvbeDex.HyperControls" TagPrefix="hc" %>
<script runat="server">
    public class Row { public int Id { get; set; } public string Name { get; set; } public int Count { get; set; } public DateTime When { get; set; } }

    static Row[] Rows(int page)
    {
        return new[] {
            new Row { Id = page * 3 + 1, Name = "a<b>" + page, Count = 0, When = new DateTime(2026, 1, 2) },
            new Row { Id = page * 3 + 2, Name = "second" + page, Count = 1234, When = new DateTime(2026, 3, 4) },
            new Row { Id = page * 3 + 3, Name = "O'Brien" + page, Count = 7, When = new DateTime(2026, 5, 6) } };
    }

    protected void Page_Init(object sender, EventArgs e)
    {
        Grid.Columns.Add(new HGCheckBoxColumn("Id"));
        Grid.Columns.Add(new HGDataColumn("Name", "Name") { HtmlEncode = true });
        Grid.Columns.Add(new HGNumberColumn("Count", "Count"));
        Grid.Columns.Add(new HGDateTimeColumn("When", "When") { DataFormatString = "{0:yyyy-MM-dd}" });
        Grid.Columns.Add(new HGLinkColumn("Id", "Link", "Id,Count", "item.aspx?id={0}&c={1}"));
        Grid.Columns.Add(new HGSortColumn("Name", "Order"));
        Pager.HyperGridControl = "Grid";
        Pager.SetupPageLimits(3, 6);
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        Grid.DataSource = Rows(0);
        Grid.DataBind();
    }

    protected void Pager_PageChanged(object sender, HyperPager.PageChangedEventArgs e)
    {
        Grid.DataSource = Rows(e.PageNumber);
        Result.Text = "page " + e.PageNumber;
    }

    protected void Page_PreRender(object sender, EventArgs e)
    {
        Checked.Text = string.Join(",", Grid.CheckedRows.ToArray());
    }
</script>
<html><body><form id="form1" runat="server">
    <hc:HyperGrid ID="Grid" runat="server" />
    <hc:HyperPager ID="Pager" runat="server" OnPageChanged="Pager_PageChanged" />
    <hc:HyperPager ID="Portal" runat="server" PortalRenderMode="true" TotalPages="6" CurrentPageIndex="3" />
    <p>checked: <asp:Literal ID="Checked" runat="server" /></p>
    <p>result: <asp:Literal ID="Result" runat="server" /></p>
</form></body></html>
