#region Using Directives


#endregion

namespace ZallaLio.WebDAV.HelperClasses {
	#region "Calendar Query Filter Helper Classes"
    /// <summary>
    /// The types of query filters for a calendar item
    /// </summary>
    public enum CalQueryFilterType {
        /// <summary>
        /// A filter on a comparison (time, date, etc)
        /// </summary>
        compFilter,

        /// <summary>
        /// A filter on a property
        /// </summary>
        propFilter,

        /// <summary>
        /// A filter on a parameter
        /// </summary>
        paramFilter,

        /// <summary>
        /// A filter for time range
        /// </summary>
        timeRange,

        /// <summary>
        /// A filter for a time range within
        /// </summary>
        withinTimeRange,

        /// <summary>
        /// A time filter for items before a given time
        /// </summary>
        beforeTimeRange,

        /// <summary>
        /// A time filter for items after a given time
        /// </summary>
        afterTimeRange,

        /// <summary>
        /// Unsopported filter
        /// </summary>
        UnsupportedFilter,

        // Node kinds of a calendar query filter tree.
        Comp,
        TimeRange,
        Filter,
        Prop,
        Text,
        Param,
        NotDefined
    }
    #endregion
}
