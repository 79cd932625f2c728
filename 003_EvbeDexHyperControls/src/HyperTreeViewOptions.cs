using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.Script.Serialization;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// Serialized to the client; the callback properties below are ScriptIgnore'd and reach the
    /// client only through ClientCallbacks.
    /// </summary>
    public class HyperTreeViewOptions
    {
        /// <summary>
        /// Maps element client IDs to client-side command names.
        /// </summary>
        public Dictionary<string, string> FunctionMap = new Dictionary<string, string>();
        /// <summary>
        /// Keys are client event names such as "onSelect"; values are client function names. Each
        /// property below reads or writes one key.
        /// </summary>
        public Dictionary<string, string> ClientCallbacks = new Dictionary<string, string>();

        /// <summary>Whether or not to render lines between nodes.</summary>
        /// <example>true</example>
        public bool NoLines = false;

        // no longer used and only here for backwards compatibility
        [Obsolete("This property should no longer be set now that most items are sprited")]
        public string imagePath = "/";
        /// <summary>If any image path has this path, it will not be sprited.  Can be any absolute path (no beginning '/') not just root</summary>
        /// <example>Images/</example>
        public string NonSpriteImagePath = null;

        /// <summary>The ID of the HyperMenu to display when a particular node the right clicked on.</summary>
        /// <example>myMenu</example>
        public string ContextMenuID = null;

        #region Client Callbacks
        /// <summary>This event fires when a node needs to dynamically load its children from the server</summary>
        /// <example>myTreeLoadOnDemandEvent</example>
        [ScriptIgnore]
        public string LoadOnDemand { get { return ClientCallbacks.ContainsKey("onLoadOnDemand") ? ClientCallbacks["onLoadOnDemand"] : null; } set { ClientCallbacks["onLoadOnDemand"] = value; } }
        /// <summary>Called when a node gets double clicked</summary>
        /// <example>myTreeNodeDoubleClickedEvent</example>
        [ScriptIgnore]
        public string DoubleClicked { get { return ClientCallbacks.ContainsKey("onDoubleClicked") ? ClientCallbacks["onDoubleClicked"] : null; } set { ClientCallbacks["onDoubleClicked"] = value; } }
        /// <summary>Called when a node gets single clicked</summary>
        /// <example>myTreeNodeClickedEvent</example>
        [ScriptIgnore]
        public string Clicked { get { return ClientCallbacks.ContainsKey("onClicked") ? ClientCallbacks["onClicked"] : null; } set { ClientCallbacks["onClicked"] = value; } }
        /// <summary>Called when the tree is loaded on the client</summary>
        /// <example>myTreeLoadedEvent</example>
        [ScriptIgnore]
        public string ClientLoaded { get { return ClientCallbacks.ContainsKey("onInit") ? ClientCallbacks["onInit"] : null; } set { ClientCallbacks["onInit"] = value; } }
        /// <summary>Called when a node gets selected</summary>
        /// <example>myTreeNodeSelectedEvent</example>
        [ScriptIgnore]
        public string ClientSelected { get { return ClientCallbacks.ContainsKey("onSelect") ? ClientCallbacks["onSelect"] : null; } set { ClientCallbacks["onSelect"] = value; } }
        /// <summary>Called right before a node gets expanded.  Return true to cancel the expansion</summary>
        /// <example>myTreeNodeExpandingEvent</example>
        [ScriptIgnore]
        public string ClientExpanding { get { return ClientCallbacks.ContainsKey("onBeforeExpand") ? ClientCallbacks["onBeforeExpand"] : null; } set { ClientCallbacks["onBeforeExpand"] = value; } }
        /// <summary>Called after a node gets expanded.</summary>
        /// <example>myTreeNodeExpandedEvent</example>
        [ScriptIgnore]
        public string ClientExpanded { get { return ClientCallbacks.ContainsKey("onExpand") ? ClientCallbacks["onExpand"] : null; } set { ClientCallbacks["onExpand"] = value; } }
        /// <summary>Called right before a node get collapsed.  Return true to cancel the event.</summary>
        /// <example>myTreeNodeCollapsingEvent</example>
        [ScriptIgnore]
        public string ClientCollapsing { get { return ClientCallbacks.ContainsKey("onBeforeCollapse") ? ClientCallbacks["onBeforeCollapse"] : null; } set { ClientCallbacks["onBeforeCollapse"] = value; } }
        /// <summary>Called after a node gets collapsed.</summary>
        /// <example>myTreeNodeCollapsedEvent</example>
        [ScriptIgnore]
        public string ClientCollapsed { get { return ClientCallbacks.ContainsKey("onCollapse") ? ClientCallbacks["onCollapse"] : null; } set { ClientCallbacks["onCollapse"] = value; } }
        #endregion
    }
}
