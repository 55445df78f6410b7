using System;
using log4net;

namespace BelviVel {
/// <summary>
/// This class represents a ELDALOR navigator document control group.
/// </summary>
[Serializable]
public class EldalorDocControlGroup : EldalorDocContainer, IHasFont {
    //------------------------------------------
    /// <summary>
/// Font name of the control group label.
/// </summary>
public string Font { get; set; }
    //------------------------------------------
    /// <summary>
/// Font size of the control group label.
/// </summary>
public int LabelFontSize { get; set; }
    //------------------------------------------
public EldalorDocControlGroup(string name, EldalorDocBase parent)
    : base(name, parent) {
}
    //------------------------------------------
public EldalorDocControlGroup(EldalorDocBase parent)
    : this("", parent) {
}

    //------------------------------------------
public override EldalorDocBase CreateChild(string ctrlXmlToken, string name) {
    // This helper is shared with EldalorDocTimeSwitches, which creates its children the same way.
    return _DefaultCreateChildControl(this, ctrlXmlToken, name);
}

    //------------------------------------------
public static EldalorDocBase _DefaultCreateChildControl(EldalorDocContainer container, string ctrlXmlToken, string name) {
    // The factory maps the type token to a new control. It may return null, so name and parent are
    // set only on a real control.
    EldalorDocBase ctrl = EldalorDocControlFactory.Instance.Create(ctrlXmlToken);
    if (null != ctrl) {
        ctrl.Name = name;
        ctrl.Parent = container;
    }

    container.Add(ctrl);

    return ctrl;
}
    //------------------------------------------
public override R Accept<R>(EldalorDocVisitor<R> visitor) {
    return visitor.Visit(this);
}
    //------------------------------------------
} // end of class
} // end of namespace
