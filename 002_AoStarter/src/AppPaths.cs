using System;
using System.IO;

/// <summary>
/// Provides the identifiers of the companion programs and the folders of the application
/// </summary>
public sealed class AppPaths
{
    #region Identifiers
    /// <summary>
    /// Identifier of the service program
    /// </summary>
    public static Guid ServiceGuid = new Guid(StringDecoder.Lookup(-222773568));

    /// <summary>
    /// Identifier of the client program
    /// </summary>
    public static Guid ClientGuid = new Guid(StringDecoder.Lookup(-222773451));

    /// <summary>
    /// Identifier of the viewer program
    /// </summary>
    public static Guid ViewerGuid = new Guid(StringDecoder.Lookup(-222773398));

    /// <summary>
    /// Identifier of the editor program
    /// </summary>
    public static Guid EditorGuid = new Guid(StringDecoder.Lookup(-222773409));

    /// <summary>
    /// Identifier of the log program
    /// </summary>
    public static Guid LogGuid = new Guid(StringDecoder.Lookup(-222773324));
    #endregion

    #region Fields - Properties
    /// <summary>
    /// Base directory
    /// </summary>
    private string mBaseDirectory;

    /// <summary>
    /// Company folder
    /// </summary>
    private string mCompanyFolder;

    /// <summary>
    /// Product folder
    /// </summary>
    private string mProductFolder;
    #endregion

    #region Ctor
    /// <summary>
    /// Initialize a new instance of the <see cref="AppPaths"/> class
    /// </summary>
    public AppPaths()
    {
        // The base directory is the host name read from the machine settings, empty when it is not
        // registered.
        this.setBaseDirectory(AutoStartRegistry.GetHostName());
        this.setCompanyFolder(StringDecoder.Lookup(-222773536));
        this.setProductFolder(StringDecoder.Lookup(-222773518));
    }
    #endregion

    #region Accessors and Mutators
    /// <summary>
    /// Gets the base directory
    /// </summary>
    /// <returns>Base directory</returns>
    public string GetBaseDirectory()
    {
        return this.mBaseDirectory;
    }

    private void setBaseDirectory(string baseDirectory)
    {
        this.mBaseDirectory = baseDirectory;
    }

    /// <summary>
    /// Gets the company folder
    /// </summary>
    /// <returns>Company folder</returns>
    public string GetCompanyFolder()
    {
        return this.mCompanyFolder;
    }

    private void setCompanyFolder(string companyFolder)
    {
        this.mCompanyFolder = companyFolder;
    }

    /// <summary>
    /// Gets the product folder
    /// </summary>
    /// <returns>Product folder</returns>
    public string GetProductFolder()
    {
        return this.mProductFolder;
    }

    private void setProductFolder(string productFolder)
    {
        this.mProductFolder = productFolder;
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Gets the full path made of the base directory, the company folder and the product folder
    /// </summary>
    /// <returns>Full path</returns>
    public string GetFullPath()
    {
        // With an empty base directory the combined path is relative, made of only the company and
        // product folders.
        string fullPath = Path.Combine(this.GetBaseDirectory(), this.GetCompanyFolder());
        fullPath = Path.Combine(fullPath, this.GetProductFolder());
        return fullPath;
    }
    #endregion
}
