// Stand-in for the SymCon library's hidden-string table (StringTable.LookupText01..63), which is not
// part of the project's files. The original hides the pool file's element and attribute names
// behind these numbered lookups. This stand-in holds no table of texts and decodes nothing: every
// lookup returns an opaque key made from its number alone, "t" and the two-digit number (for
// example LookupText07 gives "t07"), so the keys are valid XML names and the shipped pool file can
// use them as its element and attribute names.
internal static class StringTable
{
	public static string LookupText01 { get { return Key ( 1 ); } }
	public static string LookupText02 { get { return Key ( 2 ); } }
	public static string LookupText03 { get { return Key ( 3 ); } }
	public static string LookupText04 { get { return Key ( 4 ); } }
	public static string LookupText05 { get { return Key ( 5 ); } }
	public static string LookupText06 { get { return Key ( 6 ); } }
	public static string LookupText07 { get { return Key ( 7 ); } }
	public static string LookupText08 { get { return Key ( 8 ); } }
	public static string LookupText09 { get { return Key ( 9 ); } }
	public static string LookupText10 { get { return Key ( 10 ); } }
	public static string LookupText11 { get { return Key ( 11 ); } }
	public static string LookupText12 { get { return Key ( 12 ); } }
	public static string LookupText13 { get { return Key ( 13 ); } }
	public static string LookupText14 { get { return Key ( 14 ); } }
	public static string LookupText15 { get { return Key ( 15 ); } }
	public static string LookupText16 { get { return Key ( 16 ); } }
	public static string LookupText17 { get { return Key ( 17 ); } }
	public static string LookupText18 { get { return Key ( 18 ); } }
	public static string LookupText19 { get { return Key ( 19 ); } }
	public static string LookupText20 { get { return Key ( 20 ); } }
	public static string LookupText21 { get { return Key ( 21 ); } }
	public static string LookupText22 { get { return Key ( 22 ); } }
	public static string LookupText23 { get { return Key ( 23 ); } }
	public static string LookupText24 { get { return Key ( 24 ); } }
	public static string LookupText25 { get { return Key ( 25 ); } }
	public static string LookupText26 { get { return Key ( 26 ); } }
	public static string LookupText27 { get { return Key ( 27 ); } }
	public static string LookupText28 { get { return Key ( 28 ); } }
	public static string LookupText29 { get { return Key ( 29 ); } }
	public static string LookupText30 { get { return Key ( 30 ); } }
	public static string LookupText31 { get { return Key ( 31 ); } }
	public static string LookupText32 { get { return Key ( 32 ); } }
	public static string LookupText33 { get { return Key ( 33 ); } }
	public static string LookupText34 { get { return Key ( 34 ); } }
	public static string LookupText35 { get { return Key ( 35 ); } }
	public static string LookupText36 { get { return Key ( 36 ); } }
	public static string LookupText37 { get { return Key ( 37 ); } }
	public static string LookupText38 { get { return Key ( 38 ); } }
	public static string LookupText39 { get { return Key ( 39 ); } }
	public static string LookupText40 { get { return Key ( 40 ); } }
	public static string LookupText41 { get { return Key ( 41 ); } }
	public static string LookupText42 { get { return Key ( 42 ); } }
	public static string LookupText43 { get { return Key ( 43 ); } }
	public static string LookupText44 { get { return Key ( 44 ); } }
	public static string LookupText45 { get { return Key ( 45 ); } }
	public static string LookupText46 { get { return Key ( 46 ); } }
	public static string LookupText47 { get { return Key ( 47 ); } }
	public static string LookupText48 { get { return Key ( 48 ); } }
	public static string LookupText49 { get { return Key ( 49 ); } }
	public static string LookupText50 { get { return Key ( 50 ); } }
	public static string LookupText51 { get { return Key ( 51 ); } }
	public static string LookupText52 { get { return Key ( 52 ); } }
	public static string LookupText53 { get { return Key ( 53 ); } }
	public static string LookupText54 { get { return Key ( 54 ); } }
	public static string LookupText55 { get { return Key ( 55 ); } }
	public static string LookupText56 { get { return Key ( 56 ); } }
	public static string LookupText57 { get { return Key ( 57 ); } }
	public static string LookupText58 { get { return Key ( 58 ); } }
	public static string LookupText59 { get { return Key ( 59 ); } }
	public static string LookupText60 { get { return Key ( 60 ); } }
	public static string LookupText61 { get { return Key ( 61 ); } }
	public static string LookupText62 { get { return Key ( 62 ); } }
	public static string LookupText63 { get { return Key ( 63 ); } }

	static string Key ( int id )
	{
		return "t" + id.ToString ( "00" );
	}
}
