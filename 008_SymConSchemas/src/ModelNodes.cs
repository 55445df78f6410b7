using System.Collections.Generic;

/// <summary>
/// A category (or, nested, a subcategory) of a type group, with its sym cons.
/// </summary>
internal sealed class NamespaceNode
{
	private string qualifiedName;
	private string sourceFile;
	private IDictionary<string, Declaration> types = new Dictionary<string, Declaration>();
	private IDictionary<string, NamespaceNode> nestedNodes = new Dictionary<string, NamespaceNode>();

	/// <param name="name">The category name.</param>
	/// <param name="qualifiedName">The translated name.</param>
	/// <param name="key">The resource key of the translated name.</param>
	/// <param name="sourceFile">The icon references, separated by '|', or null.</param>
	public NamespaceNode(string name, string qualifiedName, string key, string sourceFile)
	{
		Name = name;
		this.qualifiedName = qualifiedName;
		this.sourceFile = sourceFile;
	}

	public string Name { get; private set; }

	public string GetQualifiedName()
	{
		return qualifiedName;
	}

	public string GetSourceFile()
	{
		return sourceFile;
	}

	public IDictionary<string, Declaration> GetTypes()
	{
		return types;
	}

	public IDictionary<string, NamespaceNode> GetNestedNodes()
	{
		return nestedNodes;
	}
}

/// <summary>
/// A data point type with its sub types; inside a connection attribute, a required attribute
/// configuration and its data point type.
/// </summary>
internal sealed class ScopeNode
{
	private string scopeName;
	private string scopeKind;
	private IDictionary<string, LinkEntry> entries = new Dictionary<string, LinkEntry>();

	/// <param name="name">The name.</param>
	/// <param name="scopeName">The translated name.</param>
	/// <param name="scopeKind">The default sub type, or the data point type name.</param>
	/// <param name="key">The resource key of the translated name.</param>
	public ScopeNode(string name, string scopeName, string scopeKind, string key)
	{
		Name = name;
		this.scopeName = scopeName;
		this.scopeKind = scopeKind;
	}

	public string Name { get; private set; }

	public string GetScopeName()
	{
		return scopeName;
	}

	public string GetScopeKind()
	{
		return scopeKind;
	}

	public IDictionary<string, LinkEntry> GetEntries()
	{
		return entries;
	}
}

/// <summary>
/// A data point sub type.
/// </summary>
internal sealed class LinkEntry
{
	private string sourceName;

	/// <param name="name">The name.</param>
	/// <param name="sourceName">The translated name.</param>
	/// <param name="key">The resource key of the translated name.</param>
	/// <param name="link">The link of the sub type (not kept).</param>
	public LinkEntry(string name, string sourceName, string key, string link)
	{
		Name = name;
		this.sourceName = sourceName;
	}

	public string Name { get; private set; }

	public string GetSourceName()
	{
		return sourceName;
	}
}

/// <summary>
/// An access right.
/// </summary>
internal sealed class TypeAlias
{
	private string aliasName;

	public TypeAlias(string name, string aliasName, string key)
	{
		Name = name;
		this.aliasName = aliasName;
	}

	public string Name { get; private set; }

	public string GetAliasName()
	{
		return aliasName;
	}
}

/// <summary>
/// An installation variant (also listed as a room type): the sub groups from size to alignment
/// give its sym cons, one per number.
/// </summary>
internal sealed class FieldDefinition
{
	private string fieldName;
	private int size;
	private int alignment;

	/// <param name="name">The name.</param>
	/// <param name="fieldName">The translated name.</param>
	/// <param name="key">The resource key of the translated name.</param>
	/// <param name="size">The first sub group.</param>
	/// <param name="alignment">The last sub group.</param>
	public FieldDefinition(string name, string fieldName, string key, int size, int alignment)
	{
		Name = name;
		this.fieldName = fieldName;
		this.size = size;
		this.alignment = alignment;
	}

	public string Name { get; private set; }

	public string GetFieldName()
	{
		return fieldName;
	}

	public int GetSize()
	{
		return size;
	}

	public int GetAlignment()
	{
		return alignment;
	}
}

/// <summary>
/// A function category; its base value is a main group, its constants are middle groups.
/// </summary>
internal sealed class EnumDefinition
{
	private string displayName;
	private int baseValue;
	private IDictionary<string, ConstantEntry> enumMembers = new Dictionary<string, ConstantEntry>();

	public EnumDefinition(string name, string displayName, string key, int baseValue)
	{
		Name = name;
		this.displayName = displayName;
		this.baseValue = baseValue;
	}

	public string Name { get; private set; }

	public string GetDisplayName()
	{
		return displayName;
	}

	public int GetBaseValue()
	{
		return baseValue;
	}

	public IDictionary<string, ConstantEntry> GetEnumMembers()
	{
		return enumMembers;
	}
}

/// <summary>
/// A function of a function category; its id is a middle group.
/// </summary>
internal sealed class ConstantEntry
{
	private string translatedName;
	private int id;

	public ConstantEntry(string name, string translatedName, string key, int id)
	{
		Name = name;
		this.translatedName = translatedName;
		this.id = id;
	}

	public string Name { get; private set; }

	public string GetTranslatedName()
	{
		return translatedName;
	}

	public int GetId()
	{
		return id;
	}
}

/// <summary>
/// The connection attribute configurations of one sym con.
/// </summary>
internal sealed class AttributeSource
{
	private IDictionary<string, AttributeGroup> attributeGroups = new Dictionary<string, AttributeGroup>();

	public AttributeSource(string name)
	{
	}

	public IDictionary<string, AttributeGroup> GetAttributeGroups()
	{
		return attributeGroups;
	}
}

/// <summary>
/// One connection attribute configuration: its connection attributes.
/// </summary>
internal sealed class AttributeGroup
{
	private IList<SessionRecord> records = new List<SessionRecord>();

	public AttributeGroup(string name)
	{
	}

	public IList<SessionRecord> GetRecords()
	{
		return records;
	}
}
