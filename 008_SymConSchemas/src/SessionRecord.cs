/*
 * Two mutable data holders, each a NamedItem and ConMember, keep a session's flags, text fields
 * and counters behind Get/Set method pairs that do no validation or change tracking. Each
 * constructor fills most fields with defaults, takes a few values from its arguments, and loads
 * one string through ResourceStringLoader using the same numeric id in both classes. Fields a
 * constructor skips keep the language defaults, null for strings and 0 for numbers, until a setter
 * runs. The Get methods return the stored references directly.
 */
using System.Collections.Generic;

internal sealed class SessionRecord : NamedItem, ConMember
{
	private bool isEnabled;
	private bool isVisible;
	private bool isLocked;
	private bool isReadOnly;
	private string title;
	private string description;
	private string label;
	private string path;
	private string template;
	private uint version;
	private string comment;
	private string tag;
	/// <summary>
	/// The constructor creates this list, and SetItems is private and called only there, so it is
	/// never replaced or null. GetItems returns this same list, so callers add or remove nodes on
	/// it directly.
	/// </summary>
	private IList<ScopeNode> items;
	/// <summary>
	/// Unlike items, this set can be replaced through the public SetKeys. A set obtained earlier
	/// from GetKeys may then no longer be the one the record holds.
	/// </summary>
	private HashSet<string> keys;
	private string token;
	private uint revision;

	/// <summary>
	/// The name goes to the base, and label and path are stored as given, including null. Version,
	/// comment, tag and token are not set here, so they stay 0 or null until their setters run.
	/// </summary>
	public SessionRecord(string name, string label, string path) : base(name)
	{
		SetItems(new List<ScopeNode>());
		SetIsEnabled(false);
		SetIsVisible(false);
		SetIsLocked(false);
		SetIsReadOnly(false);
		SetTitle(string.Empty);
		SetLabel(label);
		SetPath(path);
		// Template starts as a resource string looked up by id, the same lookup SessionSnapshot
		// uses for its signature.
		SetTemplate(ResourceStringLoader.GetString(1387524181));
		SetKeys(new HashSet<string>());
		// Revision starts at 0, while version is left at its default of 0 without a call.
		SetRevision(0u);
		SetDescription(string.Empty);
	}

	public bool GetIsEnabled()
	{
		return isEnabled;
	}

	internal void SetIsEnabled(bool value)
	{
		isEnabled = value;
	}

	public bool GetIsVisible()
	{
		return isVisible;
	}

	internal void SetIsVisible(bool value)
	{
		isVisible = value;
	}

	public bool GetIsLocked()
	{
		return isLocked;
	}

	internal void SetIsLocked(bool value)
	{
		isLocked = value;
	}

	public bool GetIsReadOnly()
	{
		return isReadOnly;
	}

	internal void SetIsReadOnly(bool value)
	{
		isReadOnly = value;
	}

	public string GetTitle()
	{
		return title;
	}

	internal void SetTitle(string value)
	{
		title = value;
	}

	public string GetDescription()
	{
		return description;
	}

	internal void SetDescription(string value)
	{
		description = value;
	}

	public string GetLabel()
	{
		return label;
	}

	internal void SetLabel(string value)
	{
		label = value;
	}

	public string GetPath()
	{
		return path;
	}

	internal void SetPath(string value)
	{
		path = value;
	}

	public string GetTemplate()
	{
		return template;
	}

	internal void SetTemplate(string value)
	{
		template = value;
	}

	public uint GetVersion()
	{
		return version;
	}

	internal void SetVersion(uint value)
	{
		version = value;
	}

	public string GetComment()
	{
		return comment;
	}

	public void SetComment(string value)
	{
		comment = value;
	}

	public string GetTag()
	{
		return tag;
	}

	public void SetTag(string value)
	{
		tag = value;
	}

	public IList<ScopeNode> GetItems()
	{
		return items;
	}

	private void SetItems(IList<ScopeNode> value)
	{
		items = value;
	}

	public HashSet<string> GetKeys()
	{
		return keys;
	}

	public void SetKeys(HashSet<string> value)
	{
		keys = value;
	}

	public string GetToken()
	{
		return token;
	}

	public void SetToken(string value)
	{
		token = value;
	}

	public uint GetRevision()
	{
		return revision;
	}

	public void SetRevision(uint value)
	{
		revision = value;
	}
}

internal sealed class SessionSnapshot : NamedItem, ConMember
{
	private bool isOpen;
	private bool isDirty;
	private bool isHidden;
	private bool isClosed;
	private string header;
	private string footer;
	private string prefix;
	private string body;
	private string note;
	private string hint;
	private string signature;
	private uint generation;

	/// <summary>
	/// Note and hint are not set here and stay null until SetNote or SetHint runs.
	/// </summary>
	public SessionSnapshot(string name) : base(name)
	{
		SetIsOpen(false);
		SetIsDirty(false);
		SetIsHidden(false);
		SetIsClosed(false);
		SetHeader(string.Empty);
		SetFooter(string.Empty);
		// Prefix starts as the same name passed to the base, so the two match until SetPrefix
		// changes it.
		SetPrefix(name);
		SetBody(string.Empty);
		// Signature gets the same resource string that SessionRecord uses for its template.
		SetSignature(ResourceStringLoader.GetString(1387524181));
		SetGeneration(0u);
	}

	public bool GetIsOpen()
	{
		return isOpen;
	}

	internal void SetIsOpen(bool value)
	{
		isOpen = value;
	}

	public bool GetIsDirty()
	{
		return isDirty;
	}

	internal void SetIsDirty(bool value)
	{
		isDirty = value;
	}

	public bool GetIsHidden()
	{
		return isHidden;
	}

	internal void SetIsHidden(bool value)
	{
		isHidden = value;
	}

	public bool GetIsClosed()
	{
		return isClosed;
	}

	internal void SetIsClosed(bool value)
	{
		isClosed = value;
	}

	public string GetHeader()
	{
		return header;
	}

	internal void SetHeader(string value)
	{
		header = value;
	}

	public string GetFooter()
	{
		return footer;
	}

	internal void SetFooter(string value)
	{
		footer = value;
	}

	public string GetPrefix()
	{
		return prefix;
	}

	internal void SetPrefix(string value)
	{
		prefix = value;
	}

	public string GetBody()
	{
		return body;
	}

	/// <summary>
	/// This setter is private and only the constructor calls it, with string.Empty, so GetBody
	/// always returns an empty string.
	/// </summary>
	private void SetBody(string value)
	{
		body = value;
	}

	public string GetNote()
	{
		return note;
	}

	public void SetNote(string value)
	{
		note = value;
	}

	public string GetHint()
	{
		return hint;
	}

	public void SetHint(string value)
	{
		hint = value;
	}

	public string GetSignature()
	{
		return signature;
	}

	public void SetSignature(string value)
	{
		signature = value;
	}

	public uint GetGeneration()
	{
		return generation;
	}

	public void SetGeneration(uint value)
	{
		generation = value;
	}
}
