/*
 * Holds the settings of a leaf element that shows a URL: its kind, the address, an update interval
 * in milliseconds, and whether a timestamp is appended after a separator. Two static dictionaries
 * translate the kind to and from its text token and are filled once in the static constructor. The
 * element has no children, so every child-management override throws. Project and GetPosition are
 * answered through the parent.
 */
using System;
using System.Collections.Generic;


namespace BelviVel
{
  [Serializable]
  public class EldalorDocEmbeddedUrlControl : EldalorDocBase
  {
    /// <summary>
    /// The two maps are exact inverses. A new eType member needs an entry in each, or indexer
    /// lookups by type or by token throw KeyNotFoundException.
    /// </summary>
    public static IDictionary<eType, string> eTypeToTokenMap;
    public static IDictionary<string, eType> tokenToETypeMap;

    static EldalorDocEmbeddedUrlControl ()
    {
      eTypeToTokenMap = new Dictionary <eType, string> ();
      tokenToETypeMap = new Dictionary <string, eType> ();

      eTypeToTokenMap.Add (eType.EMBEDDED_URL, "embeddedUrl");
      eTypeToTokenMap.Add (eType.DYNAMIC_IMAGE, "dynamicImage");

      tokenToETypeMap.Add ("embeddedUrl", eType.EMBEDDED_URL);
      tokenToETypeMap.Add ("dynamicImage", eType.DYNAMIC_IMAGE);
    }

    public enum eType
    {
      EMBEDDED_URL             = 0,
      DYNAMIC_IMAGE            = 1
    }

    public eType Type { get; set; }

    public string Url { get; set; }

    public uint UpdateIntervalInMillis { get; set; }

    public bool AddTimestamp { get; set; }

    public string TimestampSeparator { get; set; }

    /// <summary>
    /// Defaults are the embedded-URL kind, an empty address, an interval of 1000 ms, and
    /// timestamping on with "?" as the separator. The name starts empty.
    /// </summary>
    public EldalorDocEmbeddedUrlControl (EldalorDocBase parent)
      :
      base ("", parent)
    {
      Type = eType.EMBEDDED_URL;
      Url = String.Empty;
      UpdateIntervalInMillis = 1000;
      
      AddTimestamp = true;
      TimestampSeparator = "?";
    }

    /// <summary>
    /// Returns null for a detached element instead of throwing.
    /// </summary>
    public override EldalorDocProject Project
    {
      get
      {
        if (Parent != null)
        {
          return Parent.Project;
        }

        return null;
      }
    }

    #region EldalorDocVisitable_Members

    public override R Accept<R> (EldalorDocVisitor<R> visitor)
    {
      return visitor.Visit (this);
    }

    #endregion

    #region EldalorDocBase_Members

    public override void Add (EldalorDocBase eldalorDoc)
    {
      throw new NotImplementedException ();
    }

    public override void InsertAt (int index, EldalorDocBase eldalorDoc)
    {
      throw new NotImplementedException ();
    }

    public override void Remove (EldalorDocBase eldalorDoc)
    {
      throw new NotImplementedException ();
    }

    public override void RemoveByGuid (Guid guid)
    {
      throw new NotImplementedException ();
    }

    public override EldalorDocBase FindByGuid (Guid guid)
    {
      throw new NotImplementedException ();
    }

    public override EldalorDocBase CreateChild (string name)
    {
      throw new NotImplementedException ();
    }

    public override EldalorDocBase CreateChild (string ctrlXmlToken, string name)
    {
      throw new NotImplementedException ();
    }

    public override EldalorDocBase FindByName (string name)
    {
      throw new NotImplementedException ();
    }

    /// <summary>
    /// Returns the 1-based index among the parent's children, matched by the StrGUID text; as the
    /// third child it returns 3. A detached element, or one not found among the children, also
    /// reports 1. If the parent is not a EldalorDocContainer, the as-cast yields null and the loop
    /// throws.
    /// </summary>
    public override int GetPosition ()
    {
      if (Parent != null)
      {
        var parent = Parent as EldalorDocContainer;
        for (int i = 0; i < parent.Children.Count; i++)
        {
          if (parent.Children[i].StrGUID == StrGUID)
          {
            return i + 1;
          }
        }
      }

      return 1;
    }
    #endregion
  }
}
