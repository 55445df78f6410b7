/*
 * A binary control with the display states "active" and "inactive", whose one and zero labels
 * default to the time switch texts in EldalorNavDocDefaultValues.
 */
using System;
using log4net;

namespace BelviVel {
/// <summary>
/// This class represents a ELDALOR navigator document time switch.
/// </summary>
[Serializable]
public class EldalorDocTimeSwitch : EldalorDocBinaryControl {
    //----------------------------------------
public EldalorDocTimeSwitch()
    : this(string.Empty)
{
}
    //----------------------------------------
public EldalorDocTimeSwitch(string name)
    : this(name, null)
{
}
    //----------------------------------------
public EldalorDocTimeSwitch(string name, EldalorDocBase parent)
    : base(name, s_CtrlDisplayStateActive, s_CtrlDisplayStateInactive, parent) {

    Name              = name;
    LabelOne          = EldalorNavDocDefaultValues.timeswitchActive;
    LabelZero         = EldalorNavDocDefaultValues.timeswitchInactive;
}

    //----------------------------------------
private static readonly string s_CtrlDisplayStateActive   = "active";
/// <summary>
/// These static fields are initialized before any instance is constructed, so the constructor can
/// pass them to the base even though they are declared below it.
/// </summary>
private static readonly string s_CtrlDisplayStateInactive = "inactive";

    //----------------------------------------
public override R Accept<R>(EldalorDocVisitor<R> visitor) {
    // The overload chosen is the visitor's Visit for EldalorDocTimeSwitch.
    return visitor.Visit(this);
}
    //----------------------------------------
} // end of class
} // end of namespace
