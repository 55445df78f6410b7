using System;

/// <summary>
/// Defines the couple formed of archive and program's id
/// </summary>
public sealed class GuidPair
{
    #region Private fields
    /// <summary>
    /// Filename's identifier
    /// </summary>
    private Guid mArchiveId;
    /// <summary>
    /// Identifier of the program to start for the specified archive
    /// </summary>
    private Guid mProgramId;
    #endregion

    #region Ctor

    /// <summary>
    /// Initialize a new instance of the <see cref="GuidPair"/> class
    /// </summary>
    /// <param name="archiveId">filename’s Id</param>
    /// <param name="programId">id of the program to start for the filename</param>
    public GuidPair(Guid archiveId, Guid programId)
    {
        this.SetArchiveId(archiveId);
        this.SetProgramId(programId);
    }

    #endregion

    #region Accessors and Mutators

    /// <summary>
    /// Gets the id of the filename
    /// </summary>
    /// <returns> filename's Id</returns>
    public Guid GetArchiveId()
    {
        return this.mArchiveId;
    }

    /// <summary>
    /// Defines the Id of the filename
    /// </summary>
    /// <param name="archiveId">filename's Id</param>
    public void SetArchiveId(Guid archiveId)
    {
        this.mArchiveId = archiveId;
    }

    /// <summary>
    /// Gets the program's Id
    /// </summary>
    /// <returns> program's Id</returns>
    public Guid GetProgramId()
    {
        return this.mProgramId;
    }

    /// <summary>
    /// Defines the program's Id
    /// </summary>
    /// <param name="programId">program's Id</param>
    public void SetProgramId(Guid programId)
    {
        this.mProgramId = programId;
    }
    #endregion

    #region ToString
    /// <summary>
    /// Gets a string conception of the identity
    /// </summary>
    /// <returns>String </returns>
    public override string ToString()
    {
        // The two identifiers are joined with a fixed separator, archive first and program second.
        return this.GetArchiveId().ToString() + StringDecoder.Lookup(-222780563) + this.GetProgramId().ToString();
    }
    #endregion
}
