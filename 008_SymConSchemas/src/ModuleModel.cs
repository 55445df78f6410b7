using System.Collections.Generic;

/// <summary>
/// A SymCon pool as read by SymConReader: its installation variants (fields), data point types
/// (scopes), access rights (aliases), connection attribute sources (events), enums, pattern sets
/// and the sym cons of each type group, by name and by namespace (category).
/// </summary>
internal sealed class ModuleModel
{
	private string name;
	private IDictionary<string, ScopeNode> scopes = new Dictionary<string, ScopeNode>();
	private IDictionary<string, TypeAlias> aliases = new Dictionary<string, TypeAlias>();
	private IDictionary<string, AttributeSource> events = new Dictionary<string, AttributeSource>();
	private IDictionary<string, FieldDefinition> fields = new Dictionary<string, FieldDefinition>();
	private IDictionary<string, EnumDefinition> enums = new Dictionary<string, EnumDefinition>();
	private IDictionary<string, IPatternSet> patternSets = new Dictionary<string, IPatternSet>();
	private IDictionary<string, IDictionary<string, Declaration>> typesByName = new Dictionary<string, IDictionary<string, Declaration>>();
	private IDictionary<string, IDictionary<string, NamespaceNode>> namespaces = new Dictionary<string, IDictionary<string, NamespaceNode>>();

	/// <param name="schemaType">The schema the pool was read as (not kept).</param>
	/// <param name="name">The pool's name, its symbolic type.</param>
	/// <param name="author">The pool's author (not kept).</param>
	/// <param name="createdOn">The pool's creation date (not kept).</param>
	public ModuleModel(string schemaType, string name, string author, string createdOn)
	{
		this.name = name;
	}

	/// <summary>
	/// The pool's name, which is the symbolic type of the sym cons it defines.
	/// </summary>
	public string GetSourcePath()
	{
		return name;
	}

	public IDictionary<string, ScopeNode> GetScopes()
	{
		return scopes;
	}

	public IDictionary<string, TypeAlias> GetAliases()
	{
		return aliases;
	}

	public IDictionary<string, AttributeSource> GetEvents()
	{
		return events;
	}

	public IDictionary<string, FieldDefinition> GetFields()
	{
		return fields;
	}

	public IDictionary<string, EnumDefinition> GetEnums()
	{
		return enums;
	}

	public IDictionary<string, IPatternSet> GetPatternSets()
	{
		return patternSets;
	}

	public IDictionary<string, IDictionary<string, Declaration>> GetTypesByName()
	{
		return typesByName;
	}

	public IDictionary<string, IDictionary<string, NamespaceNode>> GetNamespaces()
	{
		return namespaces;
	}

	/// <summary>
	/// Gives every pattern set the schema prefix the sym con strings start with.
	/// </summary>
	public void SetPatternPrefixes(string prefix)
	{
		foreach (IPatternSet patternSet in patternSets.Values)
		{
			patternSet.SetPrefix(prefix);
		}
	}
}
