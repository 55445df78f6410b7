/*
 * Describes a connection to a group address split into main, middle and sub group. Its name is
 * computed from those numbers plus a connection attribute. The nested comparer treats two
 * connections as equal when all three group parts match, ignoring the attribute, so a set keyed
 * with it holds one entry per address. The child, lookup, visitor, position and Project members
 * all throw.
 */
using System;
using System.Collections.Generic;


namespace BelviVel
{
  [Serializable]
  public class EldalorDocKnxGaConnection : EldalorDocConnection
  {
    /// <summary>
    /// First part of every name that GetDirectConnectionName builds.
    /// </summary>
    public const string s_DirectDefault_Knx_0_Prefix = "@directdefault-knx-0";

    /// <summary>
    /// Connection attributes of a direct connection: the group address that outputs a value, and
    /// the one a button sets a bit value on.
    /// </summary>
    public const string C_CONNECTION_ATTRIBUTE_KNX_VALUE_OUTPUT = "value_output";
    public const string C_CONNECTION_ATTRIBUTE_KNX_E_BUTTON_SET_BIT_VALUE = "e_button_set_bit_value";

    public static EldalorDocKnxGaConnectionEqualityComparer EqualityComparerInstance
    {
      get
      {
        return s_Instance;
      }
    }

    private static readonly EldalorDocKnxGaConnectionEqualityComparer s_Instance = new EldalorDocKnxGaConnectionEqualityComparer();

    /// <summary>
    /// Two nulls are equal and one null is not. The XOR hash uses only the three parts that Equals
    /// compares, so equal connections get equal hashes.
    /// </summary>
    public class EldalorDocKnxGaConnectionEqualityComparer : IEqualityComparer<EldalorDocKnxGaConnection>
    {
      public bool Equals (EldalorDocKnxGaConnection x, EldalorDocKnxGaConnection y)
      {
        if (x == null && y == null)
        {
          return true;
        }
        else if (x == null || y == null)
        {
          return false;
        }

        return x.MainGroup == y.MainGroup && x.MiddleGroup == y.MiddleGroup && x.SubGroup == y.SubGroup;
      }

      public int GetHashCode (EldalorDocKnxGaConnection x)
      {
        return x.MainGroup.GetHashCode() ^ x.MiddleGroup.GetHashCode () ^ x.SubGroup.GetHashCode ();
      }
    }

    public string ConnectionAttribute { get; set; }

    public uint MainGroup
    {
      get;
      set;
    }

    public uint MiddleGroup
    {
      get;
      set;
    }

    public uint SubGroup
    {
      get;
      set;
    }

    public static string GetDirectConnectionName (string conAttribute, uint mainGroup, uint middleGroup, uint subGroup)
    {
      return s_DirectDefault_Knx_0_Prefix + " " + conAttribute + " " + mainGroup + "/" + middleGroup + "/" + subGroup;
    }

    /// <summary>
    /// The setter discards its value, so assigning Name has no effect; the name always follows the
    /// group parts and the attribute.
    /// </summary>
    public override string Name
    {
      get
      {
        return GetDirectConnectionName (ConnectionAttribute, MainGroup, MiddleGroup, SubGroup);
      }

      set
      {}
    }

    public EldalorDocKnxGaConnection ()
      :
      this ("", null)
    {
    }

    /// <summary>
    /// All three parts start at uint.MaxValue, which IsValid rejects, so a new connection is
    /// invalid until its parts are set.
    /// </summary>
    public EldalorDocKnxGaConnection (string name, EldalorDocBase parent)
      :
      base (name, parent)
    {
      MainGroup = uint.MaxValue;
      MiddleGroup = uint.MaxValue;
      SubGroup = uint.MaxValue;
      ConnectionAttribute = string.Empty;
    }

    /// <summary>
    /// Accepts a main group of 0 to 31, a middle group of 0 to 7 and a sub group of 0 to 255. For
    /// example, 31/7/255 passes and 32/0/0 fails.
    /// </summary>
    public bool IsValid ()
    {
      return MainGroup < 32 && MiddleGroup < 8 && SubGroup < 256;
    }

    #region EldalorDocVisitable_Members

    #region EldalorDocBase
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
      throw new NotImplementedException();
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

    public override R Accept<R> (EldalorDocVisitor<R> visitor)
    {
      throw new NotImplementedException();
    }

    public override EldalorDocBase FindByName (string name)
    {
      throw new NotImplementedException ();
    }

    public override int GetPosition ()
    {
     throw new NotImplementedException ();
    }

    public override EldalorDocProject Project
    {
      get { throw new NotImplementedException(); }
    }
    #endregion
    #endregion
  }
}
