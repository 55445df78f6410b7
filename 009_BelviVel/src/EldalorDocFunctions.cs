using System;


namespace BelviVel
{
  [Serializable]
  public class EldalorDocFunctions : EldalorDocContainer
  {
    public EldalorDocFunctions ()
    {
      Name = EldalorNavDocDefaultValues.functionPanel;
    }

    public EldalorDocFunctions (EldalorDocBase parent)
      : base ("", parent)
    {
      Name = EldalorNavDocDefaultValues.functionPanel;
    }

    #region EldalorDocBase_Members

    public override EldalorDocBase CreateChild (string name)
    {
      var docFunction = new EldalorDocFunction (name, this);
      Add (docFunction);
      return docFunction;
    }

    #endregion

    public override EldalorDocProject Project
    {
      // Throws if there is no parent.
      get { return Parent.Project; }
    }

    /// <summary>
    /// Returns the first function with an exactly matching Type, or null; every child must be a
    /// EldalorDocFunction or the cast throws.
    /// </summary>
    public EldalorDocFunction FindByType (string type)
    {
      EldalorDocFunction retVal = null;
      foreach (EldalorDocFunction func in Children)
      {
        if (func.Type == type)
        {
          retVal = func;
          break;
        }
      }

      return retVal;
    }
  }
}
