/*
 * Declares an analog knob control. Its value range is fixed at 0 to 100 when it is created, and
 * visitors are dispatched to the overload that takes this knob type.
 */
using System;


namespace BelviVel
{
  [Serializable]
  public class EldalorDocAnalogKnob : EldalorDocControlWithMinMaxValue
  {
    public EldalorDocAnalogKnob () : this (string.Empty, null)
    {}

    public EldalorDocAnalogKnob (string name, EldalorDocBase parent)
      :
      base (name, 0, 100, parent, false)
    {}

    #region EldalorDocVisitable_Members

    public override R Accept<R> (EldalorDocVisitor<R> visitor)
    {
      return visitor.Visit (this);
    }

    #endregion
  }
}
