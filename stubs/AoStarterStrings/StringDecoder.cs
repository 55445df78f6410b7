// Stand-in for the launcher's hidden-string lookup StringDecoder.Lookup(int) (002 AoStarter), whose class and
// text table are not part of the sources. It holds no table of texts and decodes nothing: for every id it
// returns an opaque key made from the id alone, a Guid whose first field is the id and whose other fields are
// zero ("d" format, e.g. f2b8e9a9-0000-0000-0000-000000000000). One format for all ids, usable where the
// callers parse a Guid, name a registry key or value, a file, a program, a resource or a format string.
// Data that a job needs under a hidden name (registry entries, program file names, catalog identifiers)
// uses these keys.
using System;

internal static class StringDecoder
{
    internal static string Lookup(int id)
    {
        return new Guid(id, 0, 0, new byte[8]).ToString("D");
    }
}
