#region Using Directives

using System;
using System.Collections.Generic;

#endregion

namespace ZallaLio.WebDAV.HelperClasses {
	#region "Address Book Query Filter Classes"
    /// <summary>
    /// A query filter for an address book asking for specific items
    /// </summary>
    public class ABQueryFilter {
        /// <summary>
        /// Query filter type
        /// </summary>
        public ABQueryFilterType Type;

        /// <summary>
        /// List of nested query filters
        /// </summary>
        public List<ABQueryFilter> SubQueries = new List<ABQueryFilter>();

        /// <summary>
        /// Attributes associated with this bit of the filter
        /// </summary>
        public Dictionary<string, string> Attributes = new Dictionary<string, string>();
    }
	#endregion

}
