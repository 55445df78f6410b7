/*
 * An iterator filter that accepts EldalorDocTimeSwitch controls and their subclasses; a null
 * control gives false.
 */
using System.Runtime.CompilerServices;

namespace BelviVel
{
  public class EldalorDocTimeSwitchControlFilter : IEldalorDocControlIteratorFilter
  {
    #region IEldalorDocControlIteratorFilter members
    public bool Match(EldalorDocControl Ctrl)
    {
      return (Ctrl as EldalorDocTimeSwitch) != null;
    }
    #endregion
  }
}
