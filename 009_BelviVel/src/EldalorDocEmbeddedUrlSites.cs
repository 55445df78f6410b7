/*
 * A container that starts with two site children, given function names ending in 1 and 2. It looks
 * sites up by function name through its own enumerator over Children.
 */
using System;
using System.Collections;


namespace BelviVel
{
  [Serializable]
  public class EldalorDocEmbeddedUrlSites : EldalorDocContainer, IEnumerable
  {
    /// <summary>
    /// Equals the number of sites the constructor creates.
    /// </summary>
    public const int CAMERA_AND_WEB_SITES_COUNT = 2;

    public EldalorDocEmbeddedUrlSites (EldalorDocBase parent)
      : base ("", parent)
    {
      var site = CreateChild ("") as EldalorDocEmbeddedUrlSite;
      site.FunctionName = "camera_and_websites_1";

      site = CreateChild ("") as EldalorDocEmbeddedUrlSite;
      site.FunctionName = "camera_and_websites_2";
    }

    #region EldalorDocBase_Members

    /// <summary>
    /// Creates a site parented to this container and appends it through Add. The constructor relies
    /// on this to get non-null sites back from its casts.
    /// </summary>
    public override EldalorDocBase CreateChild (string name)
    {
      var docEmbeddedUrlSite = new EldalorDocEmbeddedUrlSite (this);
      docEmbeddedUrlSite.Name       = name;
      Add (docEmbeddedUrlSite);
      return docEmbeddedUrlSite;
    }

    #endregion

    public IEnumerator GetEnumerator ()
    {
      foreach (var site in Children)
      {
        yield return site;
      }
    }

    /// <summary>
    /// Returns the first site whose FunctionName equals the argument by ordinal string comparison,
    /// or null if none matches.
    /// </summary>
    public EldalorDocEmbeddedUrlSite GetSiteByFunctionName (string functionName)
    {
      EldalorDocEmbeddedUrlSite site = null;
      // The cast in the loop throws if a child is not a EldalorDocEmbeddedUrlSite.
      foreach (EldalorDocEmbeddedUrlSite site_container in this)
      {
        if (functionName == site_container.FunctionName)
        {
          site = site_container;
          break;
        }
      }

      return site;
    }
  }
}
