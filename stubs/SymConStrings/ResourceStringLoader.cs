// Stand-in for the SymCon library's hidden-string loader (ResourceStringLoader.GetString(int)),
// which is not part of the project's files. The original returns texts the code keeps hidden
// (separators, padding, names of central group-address sets, log messages). This stand-in holds no
// table of texts and decodes nothing: every id gives an opaque key made from the id alone, the id
// in braces (for example GetString(1387524189) gives "{1387524189}"). The keys hold no space, so
// the strings built from them still split on the spaces the parser uses.
internal static class ResourceStringLoader
{
	public static string GetString ( int id )
	{
		return "{" + id + "}";
	}
}
