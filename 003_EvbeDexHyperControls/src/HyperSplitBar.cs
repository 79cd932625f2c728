namespace EvbeDex.HyperControls
{
    /// <summary>
    /// A splitting bar for the HyperSplitter control
    /// </summary>
    public class HyperSplitBar : HyperPane
    {
        /// <summary>
        /// Constructor for HyperSplitBar
        /// </summary>
        public HyperSplitBar()
        {
            // Marks this pane as a bar rather than content.
            Options.SplitBar = true;
        }
    }
}
