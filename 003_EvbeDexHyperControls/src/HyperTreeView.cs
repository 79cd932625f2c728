/*
 * Renders a tree of nodes as a nested list run by a client-side hyperTreeView plugin, and turns
 * its postbacks into Clicked or Expanded server events. At render time the node collection fills
 * the options' function map, and the options are serialized to JSON in a startup script. A second
 * script marks the selected node, and the nodes are written with either sprite images or a plain
 * image path. RaisePostBackEvent reads its argument as a node name, where a lod= prefix means an
 * expand request.
 */
#region Using directives
using System;
using EvbeDex.Common;
using System.ComponentModel;
using System.Web.UI;
using System.Drawing;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web;
using System.Web.Script.Serialization;
#endregion

namespace EvbeDex.HyperControls
{
	#region TreeClickedEventArgs

	public class TreeClickedEventArgs : EventArgs
	{
		public TreeClickedEventArgs(HyperTreeViewNode clickedItem)
		{
			this.clickedItem = clickedItem;
		}

		
		public HyperTreeViewNode clickedItem { get; private set; }
	}

	#endregion

	#region TreeExpandedEventArgs

	public class TreeExpandedEventArgs : EventArgs
	{
		public TreeExpandedEventArgs(HyperTreeView treeView, HyperTreeViewNode expandedItem, string expandedItemValue)
		{
			this.treeView = treeView;
			this.expandedItem = expandedItem;
			this.expandedItemValue = expandedItemValue;
		}

		public HyperTreeView treeView { get; private set; }
		public string expandedItemValue { get; private set; }
		public HyperTreeViewNode expandedItem { get; private set; }
	}

	#endregion

	#region HyperTreeView

	/// <summary>
	///		Server control HyperTreeView.
	/// </summary>
	[
	ToolboxData("<{0}:HyperTreeView runat=server></{0}:HyperTreeView>"),
	ParseChildren(true),
	ToolboxBitmap(typeof(System.Web.UI.WebControls.Image)),
	PersistChildren(false)
	]
	public class HyperTreeView : Control, IPostBackEventHandler, INamingContainer
	{
		#region Variables

		/// <summary>
		/// Created once in the constructor and exposed read-only, so markup fills the collection
		/// instead of replacing it.
		/// </summary>
		private HyperTreeViewNodeCollection nodes;

		#endregion

		#region Begin DeviceDependent Code

		[PersistenceMode(PersistenceMode.InnerProperty),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public HyperTreeViewNodeCollection Nodes
		{
			get
			{
				return nodes;
			}
		}

		public HyperTreeViewOptions Options {get; set;}
		public string CssClass {get; set;}
		public string TTUID { get; set; }

		protected override void OnInit(EventArgs e)
		{
			HyperController.RegisterCSSFile(this.Page, "HyperTreeView");
			base.OnInit(e);
		}

		public HyperTreeView()
		{
			nodes = new HyperTreeViewNodeCollection(this, this);
			Options = new HyperTreeViewOptions();
			CssClass = "htvTree";
			TTUID = "tree";
		}

		#endregion

		private string OptionsString
		{
			get
			{
				// Populates the Options.FunctionMap
				nodes.BuildFunctionMap(Options.FunctionMap);
				
				var jsonSerializer = new JavaScriptSerializer();
				return jsonSerializer.Serialize(Options);
			}
		}

		#region Overrides / Functions
		protected override void Render(HtmlTextWriter writer)
		{
			// Required - Rarely used, but needed for postback functionality!
			Page.ClientScript.GetPostBackEventReference(this, "");

			// Keyed by ClientID, so each tree registers its init script once per page.
			ClientScriptProxy.Current.RegisterStartupScript(this, GetType(), ClientID, String.Format("$(function() {{ $('#{0}').hyperTreeView({1}); }});\r\n",
				ClientID, OptionsString), true);

			// The selection script targets the selected node's own ClientID, not the tree's, and
			// is skipped when no node is selected.
			HyperTreeViewNode selNode = FindSelectedNode();

			if (selNode != null)
			{
				ClientScriptProxy.Current.RegisterStartupScript(this, GetType(), ClientID + "Selected", String.Format("$(function() {{ $('#{0}').selectHyperTreeNode(); }});\r\n",
					 selNode.ClientID), true);
			}

			// output
			writer.WriteLine("\r\n<!-- HyperTreeView -->");
			
			writer.WriteLine("<div class='{1}'><ul class='{1}' id='{0}'>", ClientID, CssClass);
			writer.Indent += 1;

			// Render image links
			if (Options.NonSpriteImagePath != null)
			{
				// Any non-null NonSpriteImagePath, even an empty one, switches the nodes to plain
				// images under that path. Only null selects sprites.
				nodes.SetImagePath(Options.NonSpriteImagePath);
			}
			else
			{
				nodes.SetSpriteImages();
			}

			// Image settings are applied just before the nodes render, so they reflect Options as
			// it stands at render time.
			nodes.Render(writer);

			writer.Indent -= 1;
			writer.WriteLine("</ul></div>");
		}


		public HyperTreeViewNode FindMenuItemFromName(string menuName)
		{
			return Nodes.FindNodeByName(menuName);
		}

		/// <summary>
		/// Used to Find the HyperTreeViewNode that is set to Selected
		/// </summary>
		/// <returns></returns>
		public HyperTreeViewNode FindSelectedNode()
		{
			return Nodes.FindSelectedNode();
		}
		#endregion

		#region TreeClicked

		public event TreeClickedEventHandler Clicked;

		protected virtual void OnClicked(TreeClickedEventArgs e)
		{
			if (Clicked != null)
			{
				Clicked(this, e);
			}
		}


		#endregion

		#region IPostBackEventHandler

		public void RaisePostBackEvent(string eventArgument)
		{
			// For the argument "lod=Reports", the node named "Reports" is looked up and Expanded
			// fires with that node and the name. Any other argument is used whole as a node name
			// for Clicked.
			if (eventArgument.StartsWithInvariant("lod="))
			{
				HyperTreeViewNode node = FindMenuItemFromName(eventArgument.Substring(4));
				OnExpanded(new TreeExpandedEventArgs(this, node, eventArgument.Substring(4)));
			}
			else
			{
				// Handle normal click postback
				HyperTreeViewNode node = FindMenuItemFromName(eventArgument);
				OnClicked(new TreeClickedEventArgs(node));
			}
		}

		#endregion

		#region Expanded

		public event TreeExpandedEventHandler Expanded;

		protected virtual void OnExpanded(TreeExpandedEventArgs e)
		{
			if (Expanded != null)
			{
				Expanded(this, e);
			}
		}

		#endregion
	}
	#endregion
}
