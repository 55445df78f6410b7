using System;

/// <summary>
/// A named place on disk (a project file or an output folder) the conversion dialog offers
/// </summary>
public sealed class NamedLocation
{
    private Guid id;
    private string name;
    private string path;

    /// <summary>
    /// Constructor of an empty location; its id is Guid.Empty, which counts as nothing selected
    /// </summary>
    public NamedLocation()
        : this(Guid.Empty, string.Empty, string.Empty)
    {
    }

    /// <summary>
    /// Constructor of NamedLocation
    /// </summary>
    /// <param name="id">id of the location</param>
    /// <param name="name">name shown in the dialog</param>
    /// <param name="path">full path of the file or folder</param>
    public NamedLocation(Guid id, string name, string path)
    {
        this.id = id;
        this.name = name;
        this.path = path;
    }

    /// <summary>
    /// Returns the id
    /// </summary>
    /// <returns>id of the location</returns>
    public Guid GetId()
    {
        return this.id;
    }

    /// <summary>
    /// Returns the name
    /// </summary>
    /// <returns>name of the location</returns>
    public string GetName()
    {
        return this.name;
    }

    /// <summary>
    /// Returns the path
    /// </summary>
    /// <returns>full path of the file or folder</returns>
    public string GetPath()
    {
        return this.path;
    }

    /// <summary>
    /// The name is what the dialog's lists show
    /// </summary>
    /// <returns>name of the location</returns>
    public override string ToString()
    {
        return this.name;
    }
}
