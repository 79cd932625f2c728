/*
 * Unit tests that call the grid columns, the number setting and the tree directly, with no site
 * running. Each test builds its objects in code, then checks the rendered strings or the nodes
 * found for a few chosen inputs.
 */
using System;
using System.Globalization;
using System.Threading;
using Xunit;

namespace EvbeDex.HyperControls.Tests
{
    /// <summary>
    /// The rules that the grid columns and the tree's lookups rest on.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Row object whose properties the columns name by string. Count is object so one column
        /// can be fed an int, a double, a long or null.
        /// </summary>
        public class Item { public int Id { get; set; } public object Count { get; set; } public bool Show { get; set; } public string Kind { get; set; } }

        [Fact]
        public void NumberColumnShowsADashForZeroAndForHiddenValues()
        {
            var column = new HGNumberColumn("Count", "Count");
            // Zero, a fraction below one and null all render as a dash under format "g" with
            // argument 0, while a long 5 renders as "5".
            Assert.Equal("-", column.RenderedString(new Item { Count = 0 }, "g", 0));
            Assert.Equal("-", column.RenderedString(new Item { Count = 0.4 }, "g", 0));
            Assert.Equal("-", column.RenderedString(new Item { Count = null }, "g", 0));
            Assert.Equal("5", column.RenderedString(new Item { Count = 5L }, "g", 0));

            // Naming the bool Show here makes a false Show hide even a nonzero value behind the
            // dash.
            column.ShouldRenderField = "Show";
            Assert.Equal("-", column.RenderedString(new Item { Count = 5, Show = false }, "g", 0));
            Assert.Equal("5", column.RenderedString(new Item { Count = 5, Show = true }, "g", 0));
            // With DashOnEmpty off, a hidden value renders as an empty string instead of the dash.
            column.DashOnEmpty = false;
            Assert.Equal("", column.RenderedString(new Item { Count = 5, Show = false }, "g", 0));
            // With DashOnZero also off, a visible zero renders as "0".
            column.DashOnZero = false;
            Assert.Equal("0", column.RenderedString(new Item { Count = 0, Show = true }, "g", 0));
        }

        [Fact]
        public void LinkColumnFillsItsFormatFromACommaListOfFields()
        {
            // The third argument lists fields whose values fill the format's placeholders in
            // order: Id 7 and Kind "a" give edit.aspx?id=7&k=a, and NavigateTarget and LinkClass
            // become attributes.
            var column = new HGLinkColumn("Id", "Link", "Id,Kind", "edit.aspx?id={0}&k={1}") { NavigateTarget = "_blank", LinkClass = "lnk" };
            Assert.Equal("<a href=\"edit.aspx?id=7&k=a\" target=\"_blank\" class=\"lnk\">7</a>", column.RenderedString(new Item { Id = 7, Kind = "a" }, "g", 0));
            // A "#" href forces target _self even though NavigateTarget is _blank.
            Assert.Equal("<a href=\"#\" target=\"_self\" class=\"lnk\">7</a>", new HGLinkColumn("Id", "Link", "Id", "#") { NavigateTarget = "_blank", LinkClass = "lnk" }.RenderedString(new Item { Id = 7 }, "g", 0));
            // When the only filling field is empty, no anchor is written and the cell holds just
            // the Id.
            Assert.Equal("7", new HGLinkColumn("Id", "Link", "Kind", "{0}").RenderedString(new Item { Id = 7, Kind = "" }, "g", 0));
        }

        [Fact]
        public void NumberSettingReadsAndWritesDoublesInItsLocale()
        {
            // Saved so the finally block puts the thread culture back for later tests.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // de-DE writes decimals with a comma, so reading "1.5" as 1.5 and writing 2.25 as
                // "2.25" shows the setting does not use the thread culture.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                var setting = new NumberSetting { NumberMode = NumberSetting.NumberModes.Double, Text = "1.5" };
                Assert.Equal(1.5, setting.DoubleValue);
                setting.DoubleValue = 2.25;
                Assert.Equal("2.25", setting.Text);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void TreeFindsNodesByValueAndSelection()
        {
            // Tree shape: root holds first and second, first holds leaf, and both leaf and second
            // are selected.
            var tree = new HyperTreeView();
            var root = new HyperTreeViewNode("Root", "root");
            tree.Nodes.Add(root);
            var first = new HyperTreeViewNode("First", "first");
            var second = new HyperTreeViewNode("Second", "second") { Selected = true };
            root.Nodes.Add(first);
            root.Nodes.Add(second);
            var leaf = new HyperTreeViewNode("Leaf", "leaf") { Selected = true };
            first.Nodes.Add(leaf);

            // FindNodeByValue searches below the top level, finding a grandchild; an unknown value
            // gives null.
            Assert.Same(leaf, tree.Nodes.FindNodeByValue("leaf"));
            Assert.Null(tree.Nodes.FindNodeByValue("none"));
            Assert.Same(first, leaf.ParentNode);
            // A node added straight to the tree has no ParentNode.
            Assert.Null(root.ParentNode);
            // With two selected nodes, leaf under first is found before second, which matches a
            // depth-first walk; once leaf is cleared, second is found.
            Assert.Same(leaf, tree.FindSelectedNode());
            leaf.Selected = false;
            Assert.Same(second, tree.FindSelectedNode());
        }
    }
}
