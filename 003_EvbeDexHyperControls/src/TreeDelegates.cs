/*
 * Declares the handler signatures for tree clicks, tree expansions and menu clicks, each taking
 * the sender and the matching event data.
 */
namespace EvbeDex.HyperControls
{
	#region TreeClickedEventHandler

	public delegate void TreeClickedEventHandler(object sender, TreeClickedEventArgs args);

	#endregion

	#region menuClickedDelegate

	public delegate void MenuClickedEventHandler(object sender, MenuClickedEventArgs args);

	#endregion

	#region TreeExpandedEventHandler

	public delegate void TreeExpandedEventHandler(object sender, TreeExpandedEventArgs args);

	#endregion
}
