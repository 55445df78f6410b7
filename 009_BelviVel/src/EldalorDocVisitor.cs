/*
 * A generic visitor over the document tree that returns R from each visit. Each node's Accept
 * calls visitor.Visit(this), and overload resolution on the node's static type picks the matching
 * method here. The five structural overloads are abstract. The control overloads forward to
 * _Visit, which returns default(R), so a single override of _Visit handles all of them.
 */
using System.Runtime.CompilerServices;
// ReSharper disable CheckNamespace
namespace BelviVel
{
  public abstract class EldalorDocVisitor<R>
  {
        
    #region Abstract members 
    /// <summary>
    /// Every concrete visitor must implement these five; EldalorDocDefaultVisitor implements them
    /// as no-ops.
    /// </summary>
    public abstract R Visit( EldalorDocProject eldalorDocProject );
    public abstract R Visit( EldalorDocBuilding eldalorDocBuilding );
    public abstract R Visit( EldalorDocLevel eldalorDocLevel );
    public abstract R Visit( EldalorDocRoom eldalorDocRoom );
    public abstract R Visit( EldalorDocControlGroup eldalorDocControlGroup );
    #endregion

    #region virtual members 
    /// <summary>
    /// These nineteen overloads only forward to _Visit. Override one to handle that control type
    /// differently; the others still go through _Visit.
    /// </summary>
    public virtual R Visit( EldalorDocSwitch eldalorDocControl )
    {
      return _Visit( eldalorDocControl );
    }

    public virtual R Visit( EldalorDocSlatBlind eldalorDocControl )
    {
      return _Visit( eldalorDocControl );
    }

    public virtual R Visit( EldalorDocBasicRefValue eldalorDocControl )
    {
      return _Visit( eldalorDocControl );
    }

    public virtual R Visit( EldalorDocBasicRefValueOffset eldalorDocControl )
    {
      return _Visit( eldalorDocControl );
    }

    public virtual R Visit( EldalorDocControlMode eldalorDocControl )
    {
      return _Visit( eldalorDocControl );
    }

    public virtual R Visit( EldalorDocDimmer eldalorDocControl )
    {
      return _Visit( eldalorDocControl );
    }

    public virtual R Visit( EldalorDocMultiReadOnly eldalorDocControl )
    {
      return _Visit( eldalorDocControl );
    }

    public virtual R Visit( EldalorDocBlindControl eldalorDocControl )
    {
      return _Visit( eldalorDocControl );
    }

    public virtual R Visit( EldalorDocBinaryDisplay eldalorDocControl )
    {
      return _Visit( eldalorDocControl );
    }

    public virtual R Visit( EldalorDocTimeSwitch eldalorDocControl )
    {
      return _Visit( eldalorDocControl );
    }

    public virtual R Visit( EldalorDocCsChart eldalorDocControl )
    {
      return _Visit( eldalorDocControl );
    }

    public virtual R Visit( EldalorDocColourControl eldalorDocControl )
    {
      return _Visit( eldalorDocControl );
    }

    public virtual R Visit( EldalorDocTunableWhiteControl eldalorDocControl )
    {
      return _Visit( eldalorDocControl );
    }

    public virtual R Visit( EldalorDocAnalogKnob eldalorDocControl )
    {
      return _Visit( eldalorDocControl );
    }

    public virtual R Visit( EldalorDocDimmerKnob eldalorDocControl )
    {
      return _Visit( eldalorDocControl );
    }

    public virtual R Visit( EldalorDocStoreScene eldalorDocControl )
    {
      return _Visit( eldalorDocControl );
    }

    public virtual R Visit( EldalorDocAnalogDisplayControl eldalorDocControl )
    {
      return _Visit( eldalorDocControl );
    }

    public virtual R Visit( EldalorDocColourDisplay eldalorDocControl )
    {
      return _Visit( eldalorDocControl );
    }

    public virtual R Visit( EldalorDocControlModeSwitchOver eldalorDocControl )
    {
      return _Visit( eldalorDocControl );
    }
    /// <summary>
    /// These four return default(R) directly and skip _Visit, so an override of _Visit does not
    /// reach quick links, group ranges, group addresses or embedded URL controls.
    /// </summary>
    public virtual R Visit( EldalorDocQuickLink quickLink )
    {
      return default( R );
    }
    public virtual R Visit(EldalorDocGroupRange groupRange)
    {
      return default( R );
    }
    public virtual R Visit(EldalorDocGroupAddress groupAddress)
    {
      return default( R );
    }
    public virtual R Visit(EldalorDocEmbeddedUrlControl embeddedUrlControl)
    {
      return default(R);
    }
    
    /// <summary>
    /// The shared fallback for the forwarding overloads. default(R) is null for reference types and
    /// the zero value for value types.
    /// </summary>
    public virtual R _Visit(EldalorDocControl eldalorDocControl)
    {
      return default( R );
    }
    #endregion 
  }
}
