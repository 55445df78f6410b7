using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// A folder of the template tree on disk; its children are its subfolders by name
/// </summary>
public sealed class DirectoryNode
{
    private DirectoryInfo directory;
    private IDictionary<string, DirectoryNode> children;

    /// <summary>
    /// Constructor of DirectoryNode
    /// </summary>
    /// <param name="path">path of the folder</param>
    public DirectoryNode(string path)
    {
        this.directory = new DirectoryInfo(path);
    }

    /// <summary>
    /// Returns the folder name
    /// </summary>
    /// <returns>name of the folder</returns>
    public string GetName()
    {
        return this.directory.Name;
    }

    /// <summary>
    /// Returns the full path of the folder
    /// </summary>
    /// <returns>full path</returns>
    public string GetPath()
    {
        return this.directory.FullName;
    }

    /// <summary>
    /// Returns the subfolders by name, in ordinal name order; read from disk on the first call
    /// </summary>
    /// <returns>subfolders by name</returns>
    public IDictionary<string, DirectoryNode> GetChildren()
    {
        if (this.children == null)
        {
            this.children = new SortedDictionary<string, DirectoryNode>(StringComparer.Ordinal);
            if (this.directory.Exists)
            {
                foreach (DirectoryInfo child in this.directory.GetDirectories())
                {
                    this.children[child.Name] = new DirectoryNode(child.FullName);
                }
            }
        }

        return this.children;
    }
}
