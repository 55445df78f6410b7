/*
 * Pairs a name with a list of controls. Both are kept exactly as passed to the constructor and can
 * be replaced through the setters.
 */
using System.Collections.Generic;
using BelviVel;

internal sealed class NamedControlList
{
    public NamedControlList(IList<EldalorDocBase> controls, string name)
    {
        this.Name = name;
        // The list reference is stored as given and not copied, so later changes to the caller's
        // list show up here. Null is not rejected.
        this.Controls = controls;
    }

    public string Name
    {
        get
        {
            return this.name;
        }
        set
        {
            this.name = value;
        }
    }

    public IList<EldalorDocBase> Controls
    {
        get
        {
            return this.controls;
        }
        set
        {
            this.controls = value;
        }
    }

    private string name;
    private IList<EldalorDocBase> controls;
}
