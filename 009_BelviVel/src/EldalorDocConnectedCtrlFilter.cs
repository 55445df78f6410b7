/*
 * An iterator filter that accepts only controls whose IsConnected is true.
 */
using System.Runtime.CompilerServices;

namespace BelviVel
{
  public class EldalorDocConnectedCtrlFilter : IEldalorDocControlIteratorFilter
  {
    public bool Match( EldalorDocControl Ctrl ) 
    {
      return Ctrl.IsConnected;
    }
  }
}
