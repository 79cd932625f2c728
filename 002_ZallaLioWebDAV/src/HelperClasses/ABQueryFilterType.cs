/*
 * Node kinds in the filter tree AddressBook_Query builds from XML.
 */
namespace ZallaLio.WebDAV.HelperClasses
{
    public enum ABQueryFilterType
    {
        Filter,
        Prop,
        Text,
        Param,
        NotDefined
    }
}
