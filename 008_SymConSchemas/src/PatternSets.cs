using System.Collections.Generic;

/// <summary>
/// A share group of sym cons: group addresses (sym con strings) that belong together. A sym con
/// names its share group by its summary.
/// </summary>
internal interface IPatternSet
{
	void AddPattern(string pattern);

	/// <summary>
	/// Sets the schema prefix the sym con strings of the group start with.
	/// </summary>
	void SetPrefix(string prefix);

	/// <summary>
	/// All sym con strings of the group of the given one, or an empty set when it is not in the
	/// group.
	/// </summary>
	HashSet<string> GetGaSet(string ga);
}

/// <summary>
/// The patterns and the schema prefix both kinds of share group keep.
/// </summary>
internal abstract class PatternSet : IPatternSet
{
	protected List<string> patterns = new List<string>();
	protected string prefix = string.Empty;

	public void AddPattern(string pattern)
	{
		patterns.Add(pattern);
	}

	public void SetPrefix(string prefix)
	{
		this.prefix = prefix;
	}

	public abstract HashSet<string> GetGaSet(string ga);
}

/// <summary>
/// A share group of fixed sym cons: each pattern is a whole sym con string after the schema prefix,
/// e.g. "light BL 1 OG-WZ".
/// </summary>
internal sealed class ObjectBinding : PatternSet
{
	public ObjectBinding(string name)
	{
	}

	public override HashSet<string> GetGaSet(string ga)
	{
		HashSet<string> gaSet = new HashSet<string>();
		List<string> members = patterns.ConvertAll(pattern => prefix + " " + pattern);
		if (members.Contains(ga))
		{
			gaSet.UnionWith(members);
		}
		return gaSet;
	}
}

/// <summary>
/// A share group of sym cons that goes with the number and variant: each pattern is a category and
/// a sym con, e.g. "light BL", and the number and variant of the queried sym con string are added
/// to every pattern.
/// </summary>
internal sealed class PatternExpander : PatternSet
{
	public PatternExpander(string name)
	{
	}

	public override HashSet<string> GetGaSet(string ga)
	{
		HashSet<string> gaSet = new HashSet<string>();
		// prefix, category, sym con, then the rest (number and variant)
		string[] parts = ga.Split(new char[] { ' ' }, 4);
		if (parts.Length >= 3 && parts[0] == prefix && patterns.Contains(parts[1] + " " + parts[2]))
		{
			string rest = parts.Length == 4 ? " " + parts[3] : string.Empty;
			foreach (string pattern in patterns)
			{
				gaSet.Add(prefix + " " + pattern + rest);
			}
		}
		return gaSet;
	}
}
