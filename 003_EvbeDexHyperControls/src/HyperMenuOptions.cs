/*
 * Holds menu settings that are serialized to JSON for the client menu script. The named client
 * callback properties are marked ScriptIgnore, so JavaScriptSerializer skips them. Each one reads
 * and writes a fixed key in ClientCallbacks, and that dictionary is what actually reaches the
 * script.
 */
using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace EvbeDex.HyperControls
{
    public class HyperMenuOptions
    {
        public bool ClearFloat = false;
        public bool IsContextMenu = false;
        public bool ClickableMenuItemsWithSubMenus = false;
        [ScriptIgnore]
        public string ClientLoaded {
            get
            {
                // Returns null when no callback is stored under the key; the other callback
                // getters follow the same pattern.
                return ClientCallbacks.ContainsKey("onInit") ? ClientCallbacks["onInit"] : null;
            }
            set
            {
                // Assigning null stores a null entry, so ContainsKey stays true and the key is
                // still serialized.
                ClientCallbacks["onInit"] = value;
            }
        }
        [ScriptIgnore]
        public string ClientClicked
        {
            get
            {
                return ClientCallbacks.ContainsKey("onClick") ? ClientCallbacks["onClick"] : null;
            }
            set
            {
                ClientCallbacks["onClick"] = value;
            }
        }
        [ScriptIgnore]
        public string ClientOpening
        {
            get
            {
                return ClientCallbacks.ContainsKey("onBeforeShow") ? ClientCallbacks["onBeforeShow"] : null;
            }
            set
            {
                ClientCallbacks["onBeforeShow"] = value;
            }
        }
        [ScriptIgnore]
        public string ClientOpened
        {
            get
            {
                return ClientCallbacks.ContainsKey("onShow") ? ClientCallbacks["onShow"] : null;
            }
            set
            {
                ClientCallbacks["onShow"] = value;
            }
        }
        [ScriptIgnore]
        public string ClientClosed
        {
            get
            {
                return ClientCallbacks.ContainsKey("onHide") ? ClientCallbacks["onHide"] : null;
            }
            set
            {
                ClientCallbacks["onHide"] = value;
            }
        }
        public int CollapseDelay = 300;
        public bool DropShadows = true;
        public Dictionary<string, string> FunctionMap = new Dictionary<string, string>();
        /// <summary>
        /// The properties above use the keys onInit, onClick, onBeforeShow, onShow and onHide.
        /// Other keys can be added to the dictionary directly.
        /// </summary>
        public Dictionary<string, string> ClientCallbacks = new Dictionary<string, string>();
    }
}
