#region Using Directives

using System;
using System.Collections.Generic;

#endregion

namespace ZallaLio.WebDAV.HelperClasses {
	#region "Calendar Query Filter Classes"
    /// <summary>
    /// A query filter for a calendar item
    /// </summary>
    public class CalQueryFilter {
        /// <summary>
        /// The type of Filter
        /// </summary>
        public CalQueryFilterType Type;

        /// <summary>
        /// List of nested query filters
        /// </summary>
        public List<CalQueryFilter> SubQueries = new List<CalQueryFilter>();

        /// <summary>
        /// Attributes for the current filter
        /// </summary>
        public Dictionary<string, string> Attributes = new Dictionary<string, string>();
    }
	#endregion

}
