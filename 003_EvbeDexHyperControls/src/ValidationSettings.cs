/*
 * Holds client validation data; FilePathSetting appends module names to VMs, one per enabled flag.
 */
using System.Collections.Generic;

namespace EvbeDex.HyperControls
{
    public class ValidationSettings
    {
        public string lt = "";
        public string vcID = "";
        public List<string> VMs = new List<string>();
        public Dictionary<string, object> VPs = new Dictionary<string, object>();
    }
}
