/*
 * Stores a referenced document's id and six strings through private setters that only the
 * constructor calls, so the values cannot change after construction. Arguments are not checked,
 * and null strings are stored and returned as given.
 */
using System;

internal class DocumentReference
{
	#region Constructors
	public DocumentReference(Guid id, string name, string title, string code, string note, string tag, string label)
	{
		SetId(id);
		SetName(name);
		SetTitle(title);
		SetCode(code);
		SetNote(note);
		SetTag(tag);
		SetLabel(label);
	}
	#endregion

	private Guid m_id;

	public Guid GetId()
	{
		return m_id;
	}

	private void SetId(Guid id)
	{
		m_id = id;
	}

	private string _mName;

	public string GetName()
	{
		return _mName;
	}

	private void SetName(string name)
	{
		_mName = name;
	}

	private string _mTitle;

	public string GetTitle()
	{
		return _mTitle;
	}

	private void SetTitle(string title)
	{
		_mTitle = title;
	}

	private string _mCode;

	public string GetCode()
	{
		return _mCode;
	}

	private void SetCode(string code)
	{
		_mCode = code;
	}

	private string _mLabel;

	public string GetLabel()
	{
		return _mLabel;
	}

	private void SetLabel(string label)
	{
		_mLabel = label;
	}

	private string _mNote;

	public string GetNote()
	{
		return _mNote;
	}

	private void SetNote(string note)
	{
		_mNote = note;
	}

	private string _mTag;

	public string GetTag()
	{
		return _mTag;
	}

	private void SetTag(string tag)
	{
		_mTag = tag;
	}
}
