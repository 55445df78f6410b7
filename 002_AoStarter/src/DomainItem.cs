using System;

/// <summary>
/// Describes an item by its name and its identifier
/// </summary>
public sealed class DomainItem
{
    #region Fields - Properties
    /// <summary>
    /// Name of the item
    /// </summary>
    private string mName;

    /// <summary>
    /// Identifier of the item
    /// </summary>
    private Guid mId;
    #endregion

    #region Ctor
    /// <summary>
    /// Initialize a new instance of the <see cref="DomainItem"/> class
    /// </summary>
    /// <param name="name">Name of the item</param>
    public DomainItem(string name)
    {
        // This constructor leaves the identifier as the empty Guid.
        this.SetName(name);
    }

    /// <summary>
    /// Initialize a new instance of the <see cref="DomainItem"/> class
    /// </summary>
    /// <param name="name">Name of the item</param>
    /// <param name="id">Identifier of the item</param>
    public DomainItem(string name, Guid id)
    {
        this.SetName(name);
        this.SetId(id);
    }
    #endregion

    #region Accessors and Mutators
    /// <summary>
    /// Gets the name of the item
    /// </summary>
    /// <returns>Name of the item</returns>
    public string GetName()
    {
        return this.mName;
    }

    /// <summary>
    /// Defines the name of the item
    /// </summary>
    /// <param name="name">Name of the item</param>
    public void SetName(string name)
    {
        this.mName = name;
    }

    /// <summary>
    /// Gets the identifier of the item
    /// </summary>
    /// <returns>Identifier of the item</returns>
    public Guid GetId()
    {
        return this.mId;
    }

    /// <summary>
    /// Defines the identifier of the item
    /// </summary>
    /// <param name="id">Identifier of the item</param>
    public void SetId(Guid id)
    {
        this.mId = id;
    }
    #endregion

    #region ToString
    /// <summary>
    /// Gets the name of the item
    /// </summary>
    /// <returns>Name of the item</returns>
    public override string ToString()
    {
        // The name is what list controls display for the item, and may be empty.
        return this.GetName();
    }
    #endregion
}
