using System.Collections.Generic;

/// <summary>
/// A sym con of a category: its translated name (path), default switch type (alias), share group
/// (summary), icon references (doc comment) and connection attributes (members). The subclasses
/// decide which numbered sym cons it gives.
/// </summary>
internal abstract class Declaration
{
	private string path;
	private string alias;
	private string summary;
	private string docComment;
	private IList<ConMember> members = new List<ConMember>();

	/// <param name="name">The sym con name, e.g. BL.</param>
	/// <param name="path">The translated name.</param>
	/// <param name="key">The resource key of the translated name.</param>
	/// <param name="alias">The default switch type.</param>
	/// <param name="summary">The name of the pattern set of its share group, or empty.</param>
	/// <param name="docComment">The icon references, separated by '|', or empty.</param>
	protected Declaration(string name, string path, string key, string alias, string summary, string docComment)
	{
		Name = name;
		this.path = path;
		this.alias = alias;
		this.summary = summary;
		this.docComment = docComment;
	}

	public string Name { get; private set; }

	public string GetPath()
	{
		return path;
	}

	public string GetAlias()
	{
		return alias;
	}

	public string GetSummary()
	{
		return summary;
	}

	public string GetDocComment()
	{
		return docComment;
	}

	public IList<ConMember> GetMembers()
	{
		return members;
	}
}

/// <summary>
/// A sym con numbered per installation variant; its members are bound to enum constants.
/// </summary>
internal sealed class SimpleDeclaration : Declaration
{
	public SimpleDeclaration(string name, string path, string key, string alias, string summary, string docComment)
		: base(name, path, key, alias, summary, docComment)
	{
	}
}

/// <summary>
/// A sym con without number; its members have fixed group addresses.
/// </summary>
internal sealed class PlainDeclaration : Declaration
{
	public PlainDeclaration(string name, string path, string key, string alias, string summary, string docComment)
		: base(name, path, key, alias, summary, docComment)
	{
	}
}

/// <summary>
/// A sym con numbered from its start index to its end index.
/// </summary>
internal sealed class IndexedDeclaration : Declaration
{
	private int startIndex;
	private int endIndex;

	public IndexedDeclaration(string name, string path, string key, int startIndex, int endIndex, string alias, string summary, string docComment)
		: base(name, path, key, alias, summary, docComment)
	{
		this.startIndex = startIndex;
		this.endIndex = endIndex;
	}

	public int GetStartIndex()
	{
		return startIndex;
	}

	public int GetEndIndex()
	{
		return endIndex;
	}
}

/// <summary>
/// A sym con numbered from its width to its height.
/// </summary>
internal sealed class SizedDeclaration : Declaration
{
	private int width;
	private int height;

	public SizedDeclaration(string name, string path, string key, int width, int height, string alias, string summary, string docComment)
		: base(name, path, key, alias, summary, docComment)
	{
		this.width = width;
		this.height = height;
	}

	public int GetWidth()
	{
		return width;
	}

	public int GetHeight()
	{
		return height;
	}
}
