/*
 * Holds a pane's resize flags, width and height limits, a cookie name and a client ID as plain
 * public fields.
 */
using System;

namespace EvbeDex.HyperControls
{
    [Serializable]
    public class HyperPaneOptions
    {
        public bool Resizable;
        public bool SplitBar;
        /// <summary>
        /// Nothing here checks that MinWidth, Width and MaxWidth are in order; unset fields stay
        /// zero or null.
        /// </summary>
        public int MinWidth;
        public int MaxWidth;
        public int Width;
        public int MinHeight;
        public int MaxHeight;
        public int Height;
        public string ResizeCookieName;
        public string _ClientID;
    }
}
