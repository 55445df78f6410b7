/*
 * Describes a plugin by name, author, description and a Guid identifier. All are plain properties
 * without validation; the strings start null, and GID is Guid.Empty until assigned.
 */
using System;

internal sealed class PluginManifest
{
    private string _Name;

    private string _Author;

    private string _Description;

    /// <summary>
    /// No Guid is generated here, so callers must supply the identifier.
    /// </summary>
    private Guid _GID;

    public string Name
    {
        get
        {
            return _Name;
        }
        set
        {
            _Name = value;
        }
    }

    public string Author
    {
        get
        {
            return _Author;
        }
        set
        {
            _Author = value;
        }
    }

    public string Description
    {
        get
        {
            return _Description;
        }
        set
        {
            _Description = value;
        }
    }

    public Guid GID
    {
        get
        {
            return _GID;
        }
        set
        {
            _GID = value;
        }
    }
}
