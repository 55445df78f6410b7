/*
 * Represents one group address as a leaf element whose full form is built from the addresses of up
 * to two enclosing EldalorDocGroupRange ancestors. ToString joins them as main/middle/sub, and
 * GetMainGroup and GetMiddleGroup read the same ancestors. Static maps convert the source kind to
 * and from text tokens. All child-management overrides throw.
 */
using System;
using System.Collections.Generic;


namespace BelviVel
{
  [Serializable]
  public class EldalorDocGroupAddress : EldalorDocBase, IEldalorDocElementWithAddress
  {
    public enum eSource
    {
      SYMBOLIC_CONNECTION = 0,
      USER,
      AUTO_GENERATED,
      ETS_IMPORT
    }

    /// <summary>
    /// Exact inverses, filled once in the static constructor. A new eSource member needs an entry
    /// in both maps, or indexer lookups throw KeyNotFoundException.
    /// </summary>
    public static IDictionary<eSource, string> eSourceToTokenMap;
    public static IDictionary<string, eSource> tokenToESourceMap;

    static EldalorDocGroupAddress ()
    {
      eSourceToTokenMap = new Dictionary<eSource, string> ();
      tokenToESourceMap = new Dictionary<string, eSource> ();

      eSourceToTokenMap.Add (eSource.SYMBOLIC_CONNECTION, "symbolic");
      eSourceToTokenMap.Add (eSource.USER, "user");
      eSourceToTokenMap.Add (eSource.AUTO_GENERATED, "auto");
      eSourceToTokenMap.Add (eSource.ETS_IMPORT, "import");

      tokenToESourceMap.Add ("symbolic", eSource.SYMBOLIC_CONNECTION);
      tokenToESourceMap.Add ("user", eSource.USER);
      tokenToESourceMap.Add ("auto", eSource.AUTO_GENERATED);
      tokenToESourceMap.Add ("import", eSource.ETS_IMPORT);
    }

    public string Description
    {
      get;
      set;
    }

    public uint Address
    {
      get;
      set;
    }

    public string Type
    {
      get;
      set;
    }

    public string SubType
    {
      get;
      set;
    }

    public uint DecimalPlaces
    {
      get;
      set;
    }

    public string AccessRights
    {
      get;
      set;
    }

    public bool AutoName
    {
      get;
      set;
    }

    public eSource Source
    {
      get;
      set;
    }

    public string SymbolicConnection
    {
      get;
      set;
    }

    /// <summary>
    /// Starts as a user-sourced address with access rights "r", no decimal places, empty texts,
    /// AutoName off and address 0.
    /// </summary>
    public EldalorDocGroupAddress (EldalorDocBase parent)
      : base ("", parent)
    {
      Description = String.Empty;
      Type = String.Empty;
      SubType = String.Empty;
      DecimalPlaces = 0;
      AccessRights = "r";
      Source = eSource.USER;
      AutoName = false;
    }

    /// <summary>
    /// Null for a detached address.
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
      throw new NotImplementedException();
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
    /// Returns the 1-based position among the parent's children, matched by StrGUID. It returns 1
    /// when the address is detached or not found, which is the same value the first child gets.
    /// </summary>
    public override int GetPosition ()
    {
      if (Parent != null)
      {
        // Throws if the parent is not a EldalorDocContainer.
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

    /// <summary>
    /// Prefixes the address with each enclosing range's address. Sub 5 under range 3 under range 1
    /// gives "1/3/5"; a single range parent gives "3/5"; no range parent gives "5". The outer range
    /// is used only when the direct parent is a range.
    /// </summary>
    public override string ToString ()
    {
      string retVal = Address.ToString ();

      if (Parent != null && Parent is EldalorDocGroupRange)
      {
        EldalorDocGroupRange middleGroupRange = Parent as EldalorDocGroupRange;
        retVal = middleGroupRange.Address + "/" + retVal;

        if (middleGroupRange.Parent != null && middleGroupRange.Parent is EldalorDocGroupRange)
        {
          EldalorDocGroupRange mainGroupRange = middleGroupRange.Parent as EldalorDocGroupRange;
          retVal = mainGroupRange.Address + "/" + retVal;
        }
      }

      return retVal;
    }

    /// <summary>
    /// Returns uint.MaxValue as a marker when the parent is not a EldalorDocGroupRange.
    /// </summary>
    public uint GetMiddleGroup ()
    {
      uint retVal = uint.MaxValue;

      if (Parent is EldalorDocGroupRange)
      {
        retVal = (Parent as EldalorDocGroupRange).Address;
      }

      return retVal;
    }

    /// <summary>
    /// Requires both the parent and the grandparent to be ranges, matching ToString's three-level
    /// case; otherwise it returns uint.MaxValue.
    /// </summary>
    public uint GetMainGroup ()
    {
      uint retVal = uint.MaxValue;

      if (Parent is EldalorDocGroupRange && Parent.Parent is EldalorDocGroupRange)
      {
        retVal = (Parent.Parent as EldalorDocGroupRange).Address;
      }

      return retVal;
    }

    #endregion
  }
}
