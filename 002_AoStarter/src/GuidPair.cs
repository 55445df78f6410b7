using System;

/// <summary>
/// Defines the couple formed of archive and project's id
/// </summary>
public sealed class GuidPair
{
    #region Private fields
    /// <summary>
    /// Filename's identifier
    /// </summary>
    private Guid mArchID;
    /// <summary>
    /// Project's identifier of the specified archive
    /// </summary>
    private Guid mProjID;
    #endregion

    #region Ctor

    /// <summary>
    /// Initialize a new instance of the <see cref="GuidPair"/> class
    /// </summary>
    /// <param name="archID">filename’s Id</param>
    /// <param name="projID">project’s id into the filename</param>
    public GuidPair(Guid archID, Guid projID)
    {
        this.SetFirstId(archID);
        this.SetSecondId(projID);
    }

    #endregion

    #region Accessors and Mutators

    /// <summary>
    /// Gets the id of the filename
    /// </summary>
    /// <returns> filename's Id</returns>
    public Guid GetFirstId()
    {
        return this.mArchID;
    }

    /// <summary>
    /// Defines the Id of the filename
    /// </summary>
    /// <param name="guidArchID">filename's Id</param>
    public void SetFirstId(Guid guidArchID)
    {
        this.mArchID = guidArchID;
    }

    /// <summary>
    /// Gets the project's Id
    /// </summary>
    /// <returns> project's Id</returns>
    public Guid GetSecondId()
    {
        return this.mProjID;
    }

    /// <summary>
    /// Defines the project's Id
    /// </summary>
    /// <param name="guidProjID">project's Id</param>
    public void SetSecondId(Guid guidProjID)
    {
        this.mProjID = guidProjID;
    }
    #endregion

    #region ToString
    /// <summary>
    /// Gets a string conception of the identity
    /// </summary>
    /// <returns>String </returns>
    public override string ToString()
    {
        // The two identifiers are joined with a fixed separator, archive first and project second.
        return this.GetFirstId().ToString() + StringDecoder.Lookup(-222780563) + this.GetSecondId().ToString();
    }
    #endregion
}
