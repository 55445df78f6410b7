/*
 * A visitor with no result (MyVoid) whose five structural Visit overloads do nothing and return
 * MyVoid.Void. Subclasses override only the overloads they need, and the control overloads keep
 * EldalorDocVisitor's defaults.
 */
using System.Runtime.CompilerServices;
using log4net;
// ReSharper disable CheckNamespace

namespace BelviVel
{
  public abstract class EldalorDocDefaultVisitor : EldalorDocVisitor<MyVoid>
  {
    #region EldalorDocVisitor members 
    public override MyVoid Visit( EldalorDocProject eldalorDocProject )
    {
      return MyVoid.Void;
    }

    public override MyVoid Visit( EldalorDocBuilding eldalorDocBuilding )
    {
      return MyVoid.Void;
    }
    
    public override MyVoid Visit( EldalorDocLevel eldalorDocLevel )
    {
      return MyVoid.Void;
    }

    public override MyVoid Visit( EldalorDocRoom eldalorDocRoom )
    {
      return MyVoid.Void;
    }

    public override MyVoid Visit( EldalorDocControlGroup eldalorDocControlGroup )
    {
      return MyVoid.Void;
    }
    #endregion 
  }
}
