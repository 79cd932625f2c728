using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
    public class HyperController
    {
        public static RegisterCSSFilesDelegate RegisterCSSFiles = null;

        /// <summary>
        /// Does nothing; callers such as HyperSplitter still call it.
        /// </summary>
        public static void RegisterCSSFile(Page page, string fileName)
        {
            // no longer implemented leaving method signature in for back compatability
        }
    }
}
