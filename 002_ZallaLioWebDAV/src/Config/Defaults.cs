namespace ZallaLio.WebDAV.Defaults
{
    // Imported by the REPORT commands; nothing in it is used yet.
}
