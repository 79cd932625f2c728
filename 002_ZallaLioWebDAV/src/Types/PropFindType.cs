/*
 * Kinds of PROPFIND request; Unknown is the default, zero value.
 */
namespace ZallaLio.WebDAV.Types
{
    public enum PropFindType
    {
        Unknown,
        AllProperties,
        PropertyNames,
        NamedProperties
    }
}
