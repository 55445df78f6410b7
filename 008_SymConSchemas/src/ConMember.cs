/// <summary>
/// A connection attribute of a sym con, as the provider reads it: its flags and texts, and the data
/// point type, sub type, access right and revision set from the common attributes of its element.
/// </summary>
internal interface ConMember
{
	string Name { get; }

	bool GetIsEnabled();

	bool GetIsVisible();

	/// <summary>
	/// True when the attribute serves the status connection.
	/// </summary>
	bool GetUseForStatus();

	bool GetIsReadOnly();

	/// <summary>
	/// The name of the connection attribute used instead of this one for a status connection.
	/// </summary>
	string GetStatusConnectionAttribute();

	string GetDescription();

	string GetLabel();

	string GetDataPointType();

	string GetDataPointSubType();

	string GetAccessRight();

	uint GetRevision();

	void SetSignature(string value);

	void SetAttributes(string value);

	void SetKind(string value);

	void SetToken(uint value);
}

/// <summary>
/// Base of the pool's members: a name and the state a <see cref="ConMember"/> reports. The four
/// flags and two texts are set through the setters below, or through the own setters of
/// MemberDefinition and TypeDefinition; the common attributes (signature, attributes, kind, token) are set here and read back as data point
/// type, data point sub type, access right and revision.
/// </summary>
internal abstract class NamedItem : ConMember
{
	protected bool m_IsEnabled;
	protected bool m_IsVisible;
	protected bool m_UseForStatus;
	protected bool m_IsReadOnly;
	protected string m_StatusConnectionAttribute;
	protected string m_Description;
	protected string m_Label;
	private string m_Signature;
	private string m_Attributes;
	private string m_Kind;
	private uint m_Token;

	protected NamedItem(string name)
	{
		Name = name;
		m_StatusConnectionAttribute = string.Empty;
		m_Description = string.Empty;
		m_Label = string.Empty;
		m_Signature = string.Empty;
		m_Attributes = string.Empty;
		m_Kind = string.Empty;
	}

	public string Name { get; private set; }

	public bool GetIsEnabled()
	{
		return m_IsEnabled;
	}

	public bool GetIsVisible()
	{
		return m_IsVisible;
	}

	public bool GetUseForStatus()
	{
		return m_UseForStatus;
	}

	public bool GetIsReadOnly()
	{
		return m_IsReadOnly;
	}

	public string GetStatusConnectionAttribute()
	{
		return m_StatusConnectionAttribute;
	}

	public string GetDescription()
	{
		return m_Description;
	}

	public string GetLabel()
	{
		return m_Label;
	}

	public string GetDataPointType()
	{
		return m_Signature;
	}

	public string GetDataPointSubType()
	{
		return m_Attributes;
	}

	public string GetAccessRight()
	{
		return m_Kind;
	}

	public uint GetRevision()
	{
		return m_Token;
	}

	public void SetSignature(string value)
	{
		m_Signature = value;
	}

	public void SetAttributes(string value)
	{
		m_Attributes = value;
	}

	public void SetKind(string value)
	{
		m_Kind = value;
	}

	public void SetToken(uint value)
	{
		m_Token = value;
	}

	internal void SetIsEnabled(bool value)
	{
		m_IsEnabled = value;
	}

	internal void SetIsVisible(bool value)
	{
		m_IsVisible = value;
	}

	internal void SetUseForStatus(bool value)
	{
		m_UseForStatus = value;
	}

	internal void SetIsReadOnly(bool value)
	{
		m_IsReadOnly = value;
	}

	internal void SetStatusConnectionAttribute(string value)
	{
		m_StatusConnectionAttribute = value;
	}

	internal void SetDescription(string value)
	{
		m_Description = value;
	}
}

/// <summary>
/// A connection attribute bound to an enum constant: the enum's base value is the main group and
/// the constant's id the middle group of its group address.
/// </summary>
internal sealed class MemberBinding : NamedItem
{
	private EnumDefinition declaringType;
	private ConstantEntry definition;

	public MemberBinding(string name, EnumDefinition declaringType, ConstantEntry definition, string label, string key) : base(name)
	{
		this.declaringType = declaringType;
		this.definition = definition;
		m_Label = label;
	}

	public EnumDefinition GetDeclaringType()
	{
		return declaringType;
	}

	public ConstantEntry GetDefinition()
	{
		return definition;
	}
}

/// <summary>
/// A connection attribute with a fixed group address: major, minor and revision are its main,
/// middle and sub group.
/// </summary>
internal sealed class VersionInfo : NamedItem
{
	private int major;
	private int minor;
	private int revision;

	public VersionInfo(string name, int major, int minor, int revision, string label, string key) : base(name)
	{
		this.major = major;
		this.minor = minor;
		this.revision = revision;
		m_Label = label;
	}

	public int GetMajor()
	{
		return major;
	}

	public int GetMinor()
	{
		return minor;
	}

	/// <summary>
	/// The sub group; the revision a <see cref="ConMember"/> reports is the token of the common
	/// attributes.
	/// </summary>
	public new int GetRevision()
	{
		return revision;
	}
}

/// <summary>
/// A connection attribute of an indexed sym con: line, column and offset are the three groups of
/// its group address, and a negative one (a value that is not a number) is replaced by the index.
/// </summary>
internal sealed class MemberDefinition : NamedItem
{
	private int line;
	private int column;
	private int offset;

	public MemberDefinition(string name, int line, int column, int offset, string label, string key) : base(name)
	{
		this.line = line;
		this.column = column;
		this.offset = offset;
		m_Label = label;
	}

	public int GetLine()
	{
		return line;
	}

	public int GetColumn()
	{
		return column;
	}

	public int GetOffset()
	{
		return offset;
	}

	internal void SetVirtual(bool value)
	{
		m_IsEnabled = value;
	}

	internal void SetAbstract(bool value)
	{
		m_IsVisible = value;
	}

	internal void SetSealed(bool value)
	{
		m_UseForStatus = value;
	}

	internal void SetHidden(bool value)
	{
		m_IsReadOnly = value;
	}

	internal void SetDocumentation(string value)
	{
		m_StatusConnectionAttribute = value;
	}

	internal void SetRemarks(string value)
	{
		m_Description = value;
	}
}

/// <summary>
/// A connection attribute of a sized sym con that has no group address of its own: it is found
/// through the match names of its members.
/// </summary>
internal sealed class TypeDefinition : NamedItem
{
	private System.Collections.Generic.IList<SessionSnapshot> members = new System.Collections.Generic.List<SessionSnapshot>();

	public TypeDefinition(string name) : base(name)
	{
	}

	public System.Collections.Generic.IList<SessionSnapshot> GetMembers()
	{
		return members;
	}

	public bool IsPublic()
	{
		return m_IsEnabled;
	}

	public bool IsStatic()
	{
		return m_IsVisible;
	}

	public bool IsInternal()
	{
		return m_IsReadOnly;
	}

	public string BaseName()
	{
		return m_Description;
	}

	public string FullName()
	{
		return Name;
	}

	internal void SetPublic(bool value)
	{
		m_IsEnabled = value;
	}

	internal void SetStatic(bool value)
	{
		m_IsVisible = value;
	}

	internal void SetReadOnly(bool value)
	{
		m_UseForStatus = value;
	}

	internal void SetInternal(bool value)
	{
		m_IsReadOnly = value;
	}

	internal void SetDeclaringName(string value)
	{
		m_StatusConnectionAttribute = value;
	}

	internal void SetBaseName(string value)
	{
		m_Description = value;
	}
}
