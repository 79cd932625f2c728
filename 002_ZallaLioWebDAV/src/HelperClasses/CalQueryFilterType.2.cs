namespace ZallaLio.WebDAV.HelperClasses
{
    /// <summary>
    /// Node kinds of a calendar query filter tree.
    /// </summary>
    public enum CalQueryFilterType
    {
        Comp,
        TimeRange,
        Filter,
        Prop,
        Text,
        Param,
        NotDefined
    }
}
