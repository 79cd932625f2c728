/*
 * Integration tests that request test pages from a running copy of the site and match fragments of
 * the returned HTML, script and JSON. HyperSite hands SiteFixture the Pages folder beside the test
 * binaries, so the site runs from a temporary copy that also holds those pages; xUnit creates one
 * HyperSite for the class and shares it across its tests. Post-backs go through
 * SiteFixture.PostBack, which replays the page's hidden state fields before the given form fields.
 * Result then cuts out the page's outcome text, so assertions do not depend on the rest of the
 * markup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text.RegularExpressions;
using ZallaLio.Tests;
using Xunit;

namespace EvbeDex.HyperControls.Tests
{
    /// <summary>
    /// A copy of the site with the test pages in Pages/ beside web/Controls.aspx.
    /// </summary>
    public sealed class HyperSite : SiteFixture
    {
        /// <summary>
        /// Passing a folder makes the base constructor copy the site with these pages added, rather
        /// than run web/ in place.
        /// </summary>
        public HyperSite() : base(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Pages"))
        {
        }
    }

    /// <summary>
    /// The controls rendered in pages of the running site, and posted back.
    /// </summary>
    public class ServedControlsTests : IClassFixture<HyperSite>
    {
        /// <summary>
        /// Started once before the first test of the class and disposed after the last, so every
        /// test talks to the same process.
        /// </summary>
        private readonly HyperSite site;

        public ServedControlsTests(HyperSite site)
        {
            this.site = site;
        }

        /// <summary>
        /// Returns the whole first match, tags included, of either the Result span or a "result:
        /// ...&lt;/p&gt;" paragraph. Singleline lets the lazy groups cross line breaks, and an
        /// empty string comes back when neither occurs, so a Contains check then fails.
        /// </summary>
        private static string Result(string html)
        {
            return Regex.Match(html, "<span id=\"Result\">(.*?)</span>|result: (.*?)</p>", RegexOptions.Singleline).Value;
        }

        private string Save(string name, string email, string port)
        {
            // Field names are the setting IDs plus _SettingText, and __EVENTTARGET "Save" names
            // the control whose post-back event the page handles.
            return Result(site.PostBack("Controls.aspx", new Dictionary<string, string> { { "__EVENTTARGET", "Save" }, { "Name_SettingText", name }, { "Email_SettingText", email }, { "Port_SettingText", port } }));
        }

        [Fact]
        public void SettingsRenderAndValidate()
        {
            string page = SiteFixture.Text(site.Send("GET", "Controls.aspx", user: null));
            // The label cell and the setting cell with its text input are rendered side by side in
            // one row.
            Assert.Contains("<td id=\"Name_Label\" class=\"Indent Fixed\">Name</td><td id=\"Name_Setting\" class=\"Setting\"><input type=\"text\" name=\"Name_SettingText\"", page);
            // Client validation is emitted as JSON listing the validator modules per input; module
            // texts are emitted as script assignments.
            Assert.Contains("\"vcID\":\"Email_SettingText\",\"VMs\":[\"vmNotBlank\",\"vmEmail\"]", page);
            Assert.Contains("modules['vmNotBlank_txt']='must not be blank.';", page);

            // Each bad value yields its own message prefixed with the setting's label: an empty
            // name reports blank, "ab" reports the three-character minimum, and Port accepts only
            // numbers from 1 to 65535.
            Assert.Contains("Name must not be blank.", Save("", "a@example.com", "80"));
            Assert.Contains("Name must be at least 3 characters long.", Save("ab", "a@example.com", "80"));
            Assert.Contains("Email must be a valid email address.", Save("abc", "not-an-address", "80"));
            Assert.Contains("Port must be at most 65535.", Save("abc", "a@example.com", "70000"));
            Assert.Contains("Port must be at least 1.", Save("abc", "a@example.com", "0"));
            Assert.Contains("Port must be a number.", Save("abc", "a@example.com", "eighty"));
            Assert.Contains(">saved<", Save("abc", "a@example.com", "80"));

            string settings = SiteFixture.Text(site.Send("GET", "Settings.aspx", user: null));
            Assert.Contains("<span id=\"Choices_ReadOnlyLabel\">Red, Blue</span>", settings);
            Assert.Contains("result: path:True</p>", settings);
            // The doubled backslashes in C# source mean the page holds an escaped backslash inside
            // a JavaScript string.
            Assert.Contains("modules['vmFileRoot_txt']='must not be a drive root such as C:\\\\.';", settings);
            Assert.Contains("<input type=\"text\" value=\"1.5\" size=\"4\" name=\"Span_SettingText\"", settings);
            Assert.Contains("<option selected=\"selected\" value=\"hours\">Hours</option>", settings);
            // Narrowed to the Default select so the unselected Hours option is checked there,
            // apart from the selected one in another list.
            Assert.Contains("<option value=\"hours\">Hours</option>", Regex.Match(settings, "id=\"Default_Setting\".*?</select>", RegexOptions.Singleline).Value);
            // A read-only range shows its first address as a label and its second as a read-only
            // input.
            Assert.Contains("<span id=\"Range_ReadOnlyLabel\">10.0.0.1</span> - <input type=\"text\" value=\"10.0.0.9\" size=\"15\" readonly=\"ReadOnly\"", settings);
        }

        [Fact]
        public void ValidatedInputs()
        {
            string page = SiteFixture.Text(site.Send("GET", "Validated.aspx", user: null));
            Assert.Contains("<input type=\"password\" name=\"Confirm_txt\" id=\"Confirm_txt\" autocomplete=\"off\" />", page);
            // vmMustMatch carries both the matched setting's name and the client ID of its input.
            Assert.Contains("\"VMs\":[\"vmMustMatch\"],\"VPs\":{\"vmMustMatch\":\"Password\",\"vmMustMatchField\":\"Password_txt\"}", page);

            // Posts the four fields with Check as the event target and returns the page's result
            // text.
            Func<string, string, string, string, string> check = (name, password, confirm, choice) => Result(site.PostBack("Validated.aspx", new Dictionary<string, string> {
                { "__EVENTTARGET", "Check" }, { "Name_txt", name }, { "Password_txt", password }, { "Confirm_txt", confirm }, { "Choice_ddl", choice } }));
            // A whitespace-only name, a confirm value that differs from the password and an empty
            // choice each fail.
            Assert.Contains("name:False password:False choice:False", check(" ", "secret", "other", ""));
            Assert.Contains("name:True password:True choice:True", check("Ann", "secret", "secret", "1"));
            // A typed password must not be written back into a script val() call after the
            // post-back.
            Assert.DoesNotContain("val('typed')", site.PostBack("Validated.aspx", new Dictionary<string, string> { { "__EVENTTARGET", "Check" }, { "Password_txt", "typed" } }));
        }

        [Fact]
        public void TabStripKeepsAndShowsTheSelectedTab()
        {
            string page = SiteFixture.Text(site.Send("GET", "Controls.aspx", user: null));
            // On first load the first tab is selected and its view shown, the other view is hidden
            // with display:none, and views render as divs, not spans.
            Assert.Contains("<li class='htsItem  htsFirst htsSelected' id='Tabs_SettingsTab'>", page);
            Assert.Contains("<div id='SettingsView' class='' >", page);
            Assert.Contains("<div id='AboutView' class='' style='display:none'>", page);
            Assert.DoesNotContain("<span id=\"SettingsView\"", page);

            // No __EVENTTARGET is sent: the selection travels only in the posted fields, and the
            // page keeps it in a hidden value and swaps which view is hidden.
            string posted = site.PostBack("Controls.aspx", new Dictionary<string, string> { { "Tabs$SelectedTab", "Tabs_AboutTab" }, { "VisiblePage", "AboutView" } });
            Assert.Contains("<li class='htsItem  htsLast htsSelected' id='Tabs_AboutTab'>", posted);
            Assert.Contains("value=\"Tabs_AboutTab\"", posted);
            Assert.Contains("<div id='AboutView' class='' >", posted);
            Assert.Contains("<div id='SettingsView' class='' style='display:none'>", posted);
        }

        [Fact]
        public void MenuRendersItemsAndRaisesClicked()
        {
            string page = SiteFixture.Text(site.Send("GET", "Controls.aspx", user: null));
            Assert.Contains("<li class='hmItem hmFirst'  id='Menu_Open' style='z-index: 800'><a class='hmA' href='#'>Open</a></li>", page);
            Assert.Contains("$('#Menu').hyperMenu(", page);
            // The event argument is the item's client ID, and the page reports the item's text.
            Assert.Contains("clicked Close", Result(site.PostBack("Controls.aspx", new Dictionary<string, string> { { "__EVENTTARGET", "Menu" }, { "__EVENTARGUMENT", "Menu_Close" } })));
        }

        [Fact]
        public void TreeViewRendersNodesAndRaisesEvents()
        {
            string page = SiteFixture.Text(site.Send("GET", "Tree.aspx", user: null));
            // Each node's markup is found by index to prove document order: root, first, then
            // first's leaf, then second, so children are written inside their parent before its
            // later siblings. IDs add _htvN per level by position, e.g. Tree_htv0_htv1 is the
            // root's second child.
            int root = page.IndexOf("<li class='htvNode htvLast htvHasChildren' id='Tree_htv0'>");
            int first = page.IndexOf("<li class='htvNode htvMiddle htvSelected htvHasChildren' id='Tree_htv0_htv0'>");
            int leaf = page.IndexOf("id='Tree_htv0_htv0_htv0'");
            int second = page.IndexOf("<li class='htvNode htvLast' id='Tree_htv0_htv1'>");
            Assert.True(root >= 0 && root < first && first < leaf && leaf < second, page);
            Assert.Contains("<span class='htvIcon icon-folder'></span><span>Root</span>", page);
            // Only the leaf has a client function mapped by ID.
            Assert.Contains("\"FunctionMap\":{\"Tree_htv0_htv0_htv0\":\"openLeaf\"}", page);
            Assert.Contains("$('#Tree_htv0_htv0').selectHyperTreeNode();", page);

            // A bare node ID raises the click, while the same ID after "lod=" makes the page
            // report an expansion instead.
            Assert.Contains("clicked second", Result(site.PostBack("Tree.aspx", new Dictionary<string, string> { { "__EVENTTARGET", "Tree" }, { "__EVENTARGUMENT", "Tree_htv0_htv1" } })));
            Assert.Contains("expanded leaf", Result(site.PostBack("Tree.aspx", new Dictionary<string, string> { { "__EVENTTARGET", "Tree" }, { "__EVENTARGUMENT", "lod=Tree_htv0_htv0_htv0" } })));
        }

        [Fact]
        public void SplitterRendersPanesAndSizes()
        {
            string page = SiteFixture.Text(site.Send("GET", "Parts.aspx", user: null));
            // The left pane's 200px width appears on both its cell and its content div.
            Assert.Contains("<td class='hsHorizontal ' id='Split_Left' style='width:200px'>", page);
            Assert.Contains("<div class='hsContent' style='height:100%;width:200px;' id='Split_Left_Content'>", page);
            Assert.Contains("\"SplitBar\":true,\"MinWidth\":5,\"MaxWidth\":5,\"Width\":5", page);
            Assert.Contains("right pane", page);
        }

        [Fact]
        public void GridAndPager()
        {
            string page = SiteFixture.Text(site.Send("GET", "Grid.aspx", user: null));
            Assert.Contains("<th class='CheckBoxColumn'><input type=\"checkbox\" /></th><th class=''>Name</th>", page);
            // Cell text is HTML-encoded, and a zero count shows as a dash in a centered cell.
            Assert.Contains("<td class=''>a&lt;b&gt;0</td><td class='' style='text-align:center;white-space:nowrap;'>-</td>", page);
            // The second row shows thousands separators, a year-month-day date and a link whose
            // href is filled from the row's id and count.
            Assert.Contains(">1,234</td><td class='' style='text-align:center;white-space:nowrap;'>2026-03-04</td><td class=''><a href=\"item.aspx?id=2&c=1234\">2</a></td>", page);
            Assert.Contains("<tr class='alt'>", page);
            // Pager arguments are zero-based while labels are one-based: p=1 is labelled 2.
            Assert.Contains("<span class=\"hpPage\"><a href=\"javascript:__doPostBack('Pager','p=1')\">2</a></span>", page);
            Assert.Contains("Grid_moveup,O\\u0027Brien0", page);
            Assert.Contains("<a href=\"javascript:__doPostBack('Portal','p=2')\">&lt;</a><ul>", page);

            // Posting a single row checkbox makes the page report that row and render the box
            // checked again.
            string posted = site.PostBack("Grid.aspx", new Dictionary<string, string> { { "Grid_CB64_Mg--", "on" } });
            Assert.Contains("checked: 2</p>", posted);
            Assert.Contains("<input type=\"checkbox\" id=\"Grid_CB64_Mg--\" name=\"Grid_CB64_Mg--\" checked='checked' />", posted);

            // After paging to p=1 the rows of page 0 are gone and label 2 becomes the current,
            // unlinked page.
            string paged = site.PostBack("Grid.aspx", new Dictionary<string, string> { { "__EVENTTARGET", "Pager" }, { "__EVENTARGUMENT", "p=1" } });
            Assert.Contains("result: page 1</p>", paged);
            Assert.Contains("<td class=''>second1</td>", paged);
            Assert.DoesNotContain("second0", paged);
            Assert.Contains("<span class=\"hpPageCurrent\">2</span>", paged);
        }

        [Fact]
        public void ButtonsAndSmallParts()
        {
            string page = SiteFixture.Text(site.Send("GET", "Parts.aspx", user: null));
            Assert.Contains("<a id=\"Go\" class=\"inline-button\" target=\"_self\" href=\"#\" tabindex='0' onclick=\" __doPostBack('Go',''); return false;\">Go</a>", page);
            Assert.Contains("<span class='icon icon-mail-open'></span>", page);
            // The target text is HTML-encoded in the attribute and escaped again inside the
            // window.open script.
            Assert.Contains("target=\"Report &quot;May&quot;\" onclick=\"window.open('report.aspx?month=5','Report \\&quot;May\\&quot;','');", page);
            // The hidden Key is only checked to be 32 lowercase hex digits, not a fixed value.
            Assert.Matches("<input type=\"hidden\" id=\"Key\" name=\"Key\" value=\"[0-9a-f]{32}\" />", page);
            Assert.Contains("$('#To').hyperComplete({\"WebService\":\"SMWeb.Services.svcHyperComplete.GetData\",\"WebServiceKey\":\"EmailAddresses\"}, undefined);", page);
            Assert.Contains("<td id=\"Login_Setting\" class=\"Setting\" colspan=\"2\"><textarea cols=\"20\" rows=\"2\" name=\"Login_SettingText\" id=\"Login_SettingText\" class=\"text GrowBox\">", page);
            Assert.Contains("<td id=\"Syntax_Setting\" class=\"Setting\" colspan=\"2\"><br /><textarea", page);

            // The event argument reaches the page's click handler unchanged.
            Assert.Contains("clicked go-arg", Result(site.PostBack("Parts.aspx", new Dictionary<string, string> { { "__EVENTTARGET", "Go" }, { "__EVENTARGUMENT", "go-arg" } })));
        }

        [Fact]
        public void JsonResponsesAreCompressed()
        {
            // SiteFixture turns automatic decompression off, so the test sees the Content-Encoding
            // header and unzips the body itself.
            var json = site.Send("POST", "Controls.aspx", "{}", user: null, contentType: "application/json", acceptEncoding: "gzip");
            Assert.Equal("gzip", string.Join(",", json.Content.Headers.ContentEncoding));
            using (var unzipped = new StreamReader(new GZipStream(json.Content.ReadAsStreamAsync().Result, CompressionMode.Decompress)))
                Assert.Equal("{\"page\":\"Controls\",\"tabs\":[\"Settings\",\"About\"]}", unzipped.ReadToEnd().Trim());

            var deflated = site.Send("POST", "Controls.aspx", "{}", user: null, contentType: "application/json", acceptEncoding: "deflate");
            Assert.Equal("deflate", string.Join(",", deflated.Content.Headers.ContentEncoding));
            // A GET of the form page with gzip accepted comes back uncompressed; only the JSON
            // responses above are compressed.
            var form = site.Send("GET", "Controls.aspx", user: null, acceptEncoding: "gzip");
            Assert.Empty(form.Content.Headers.ContentEncoding);
            Assert.Contains("<form", SiteFixture.Text(form));
        }
    }
}
