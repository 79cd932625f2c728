/*
 * Holds the child nodes of a tree control or tree node and keeps them in step with the ASP.NET
 * control tree. Adding, inserting or replacing a node also puts it into the Parent's Controls, and
 * removing a node takes it out. Each walk here recurses depth-first through every node's own Nodes
 * collection. Adding a node climbs the Parent chain to find the owning HyperTreeView, and Render
 * reads that tree's NoLines option.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using EvbeDex.Common;

namespace EvbeDex.HyperControls
{
	public sealed class HyperTreeViewNodeCollection : System.Collections.CollectionBase
	{
		public Control Parent;
		public HyperTreeView RootTree;

		public HyperTreeViewNodeCollection(Control Parent, HyperTreeView Root)
		{
			RootTree = Root;
			this.Parent = Parent;
		}

		/// <summary>
		/// Maps each node's ClientID to its client-side command, skipping nodes that have none; a
		/// duplicate ClientID overwrites the earlier entry.
		/// </summary>
		internal void BuildFunctionMap(Dictionary<string, string> funcMap)
		{
			foreach (HyperTreeViewNode tn in List)
			{
				if (tn.ClientSideCommand.HasValue()) {
					funcMap[tn.ClientID] = tn.ClientSideCommand;
				}

				if (tn.Nodes.Count > 0)
				{
					tn.Nodes.BuildFunctionMap(funcMap);
				}
			}
		}
		
		/// <summary>
		/// Looks up and configures image paths for all nodes
		/// </summary>
		/// <param name="rootPath"></param>
		public void SetImagePath(string rootPath)
		{
			foreach (HyperTreeViewNode tn in List)
			{
				// An already set FullImagePath is kept, e.g. rootPath "/img/" with ImageName
				// "a.gif" gives "/img/a.gif".
				if (tn.ImageName.HasValue() && tn.FullImagePath.IsNullOrEmpty()) {
					tn.FullImagePath = rootPath + tn.ImageName;
				}

				if (tn.Nodes.Count > 0)
				{
					tn.Nodes.SetImagePath(rootPath);
				}
			}
		}



		/// <summary>
		/// Looks up and configures sprite classes for all nodes
		/// </summary>
		public void SetSpriteImages()
		{
			foreach (HyperTreeViewNode tn in List)
			{
				if (tn.ImageName.HasValue()) {

					// Cuts at the first ".gif", so "Folder.GIF" becomes "icon-folder", and "x.png"
					// becomes "icon-x.png".
					string tempImageName = tn.ImageName.ToLowerInvariant();
					int index = tempImageName.IndexOfInvariant(".gif");
					if (index != -1)
						tempImageName = tempImageName.Substring(0, index);
					tn.SpriteClass = "icon-" + tempImageName;

				}

				if (tn.Nodes.Count > 0)
				{
					tn.Nodes.SetSpriteImages();
				}
			}
		}

		/// <summary>
		/// Returns a reference to the selected node
		/// </summary>
		/// <returns>selected node of collection</returns>
		/// <remarks>
		/// Recursive method
		/// </remarks>
		public HyperTreeViewNode FindSelectedNode()
		{
			// Each node is checked before its children, so the first selected node in pre-order
			// wins, and null means none is selected.
			foreach (HyperTreeViewNode tn in List)
			{
				if (tn.Selected)
				{
					return tn;
				}
				else
				{
					if (tn.Nodes.Count > 0)
					{
						HyperTreeViewNode n = tn.Nodes.FindSelectedNode();
						if (n != null)
						{
							return n;
						}
					}
				}
			}
			return null;			// nothing!
		}
	
		/// <summary>
		/// Returns a reference to a node with the given <see cref="HyperTreeViewNode.Value"/>
		/// </summary>
		public HyperTreeViewNode FindNodeByValue(string value)
		{
			foreach (HyperTreeViewNode tn in List)
			{
				if (tn.Value == value)
				{
					return tn;
				}
				else
				{
					if (tn.Nodes.Count > 0)
					{
						HyperTreeViewNode n = tn.Nodes.FindNodeByValue(value);
						if (n != null)
						{
							return n;
						}
					}
				}
			}
			return null;			// nothing!
		}

		/// <summary>
		/// Returns a reference to a node with the given <see cref="HyperTreeViewNode.ClientID"/>
		/// </summary>
		public HyperTreeViewNode FindNodeByName(string name)
		{
			foreach (HyperTreeViewNode tn in List)
			{
				if (tn.ClientID == name)
				{
					return tn;
				}
				else
				{
					if (tn.Nodes.Count > 0)
					{
						HyperTreeViewNode n = tn.Nodes.FindNodeByName(name);
						if (n != null)
						{
							return n;
						}
					}
				}
			}
			return null;			// nothing!
		}

		/// <summary>
		/// Render all nodes in the collection
		/// </summary>
		/// <param name="writer"><see cref="HtmlTextWriter"/></param>
		public void Render(HtmlTextWriter writer)
		{
			// Hidden nodes are dropped first, so first and last positions are counted among
			// visible siblings only.
			List<HyperTreeViewNode> visibleNodes = new List<HyperTreeViewNode>();
			foreach (HyperTreeViewNode tn in List)
			{
				if (tn.Visible)
				{
					visibleNodes.Add(tn);
				}
			}
			
			foreach (HyperTreeViewNode tn in visibleNodes)
			{
				// 0 marks the first top-level node, 2 the last visible sibling and 1 the rest; a
				// lone top-level node gets 2 because the last-node check comes first.
				int lineStyle = 1;
				int currentIndex = visibleNodes.IndexOf(tn);
				if (currentIndex == visibleNodes.Count - 1) {
					lineStyle = 2;
				} else if (currentIndex == 0 && Parent == RootTree) {
					lineStyle = 0;
				}

				if (RootTree != null && RootTree.Options.NoLines)
				{
					lineStyle = -1;
				}

				tn.Render(writer, lineStyle);
			}
		}

		public HyperTreeViewNode this[int index]
		{
			get{return (HyperTreeViewNode)this.List[index];}
			set
			{
				// The replaced node leaves the control tree and the new one joins it.
				Parent.Controls.Remove((HyperTreeViewNode)List[index]);
				// The new node gets its ID, ParentNode and RootTree and joins Parent.Controls
				// before it takes the old node's list slot.
				AddToParentControls(value);
				List[index] = value;
			}
		}
		
		private int controlCounter = 0;
		private void AddToParentControls(HyperTreeViewNode item)
		{
			// The counter belongs to this collection, giving "htv0", then "htv1".
			if (item.ID.IsNullOrEmpty())
				item.ID = "htv" + controlCounter++;
			item.ParentNode = Parent as HyperTreeViewNode;
			Control parent = Parent;
			// Passes the nearest HyperTreeView ancestor to the new node's children and to this
			// collection; if there is none, RootTree is left unchanged.
			while(parent != null)
			{
				if(parent is HyperTreeView)
				{
					item.Nodes.RootTree = parent as HyperTreeView;
					RootTree = item.Nodes.RootTree;
					break;
				}
				parent = parent.Parent;
			}
			Parent.Controls.Add(item);
		}
		
		public void Add(HyperTreeViewNode item)
		{
			AddToParentControls(item);
			List.Add(item);
		}

		public void Insert(int index, HyperTreeViewNode item)
		{
			AddToParentControls(item);
			List.Insert(index, item);
		}

		public void Remove(HyperTreeViewNode item)
		{
			// Detaches the node from the control tree and its parent, but keeps its ID and
			// children.
			Parent.Controls.Remove(item);
			item.ParentNode = null;
			List.Remove(item);
		}

		public bool Contains(HyperTreeViewNode item)
		{
			return List.Contains(item);
		}

		public int IndexOf(HyperTreeViewNode item)
		{
			return List.IndexOf(item);
		}
		
		public void CopyTo(HyperTreeViewNode[] array, int index)
		{
			List.CopyTo(array, index);
		}
	}
}
