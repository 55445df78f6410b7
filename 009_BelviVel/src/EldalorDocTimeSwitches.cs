using System;
using log4net;
using System.Collections;
using System.Collections.Generic;

namespace BelviVel {
/// <summary>
/// This class implements a container for ELDALOR navigator document time switches.
/// </summary>
[Serializable]
public class EldalorDocTimeSwitches : EldalorDocContainer, IEnumerable<EldalorDocTimeSwitch> {
    //------------------------------------------------
public EldalorDocTimeSwitches()
    : this(string.Empty, null)
{
}
    //------------------------------------------------
public EldalorDocTimeSwitches(EldalorDocBase parent)
    : base(string.Empty, parent) {
}
    //------------------------------------------------
public EldalorDocTimeSwitches(string name, EldalorDocBase parent)
    : base(name, parent) {
}

    //------------------------------------------------
public override EldalorDocBase CreateChild(string ctrlXmlToken, string name) {
    return EldalorDocControlGroup._DefaultCreateChildControl(this, ctrlXmlToken, name);
}

    //------------------------------------------------
public override bool CanPaste(EldalorDocBase element) {
    // Only time switches can be pasted into this container, which keeps the children of one type
    // for enumeration.
    return element is EldalorDocTimeSwitch;
}
    //------------------------------------------------
// Implements the IEnumerable interface so that you can
// use the foreach statement with this class.
//------------------------------------------------
IEnumerator System.Collections.IEnumerable.GetEnumerator() {
    return GetEnumerator();
}
    //------------------------------------------------
public IEnumerator<EldalorDocTimeSwitch> GetEnumerator() {
    // Each child is cast to EldalorDocTimeSwitch. A child of any other type makes the enumeration
    // throw InvalidCastException.
    foreach(EldalorDocTimeSwitch timeswitch in Children) {
        yield return timeswitch;
    }
}
    //------------------------------------------------
public EldalorDocTimeSwitch GetTimeswitchByConnectionName(string connectionName) {
    // The first match in child order wins, and later duplicates are never returned. A null
    // connectionName matches a switch whose ConnectionName is null.
    foreach(EldalorDocTimeSwitch timeswitch in this) {
        if (timeswitch.ConnectionName == connectionName) {
            return timeswitch;
        }
    }
    return null;
}
    //------------------------------------------------
} // end of class
} // end of namespace
