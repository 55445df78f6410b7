// Stand-in for the converter's hidden-string lookup StringResources.GetString(int) (007 SyvoVo.Converter),
// whose class and text table are not part of the sources. It holds no table of texts and decodes nothing:
// for every id it returns an opaque key made from the id alone ("s" followed by the id), one format for all
// ids, usable as a template name, a template attribute name, a file name and a password. Data that a
// conversion needs under a hidden name (templates, the inner project file, the archive password) uses these keys.
using System.Globalization;

internal static class StringResources
{
    internal static string GetString(int id)
    {
        return "s" + id.ToString(CultureInfo.InvariantCulture);
    }
}
