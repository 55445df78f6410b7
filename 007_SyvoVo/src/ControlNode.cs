/*
 * A document reference that holds child references in a list. The list is created empty in the
 * constructor and is replaced nowhere else, so GetChildren never returns null.
 */
using System;
using System.Collections.Generic;
using BelviVel;

internal sealed class ControlNode : DocumentReference
{
    private List<DocumentReference> children;

    /// <summary>
    /// The base constructor gets null for three of its arguments; only id, name, path and title are
    /// supplied.
    /// </summary>
    public ControlNode(Guid id, string name, string path, string title) : base(id, name, null, path, null, null, title)
    {
        SetChildren(new List<DocumentReference>());
    }

    /// <summary>
    /// This returns the live list, so a caller's changes to it change this node's children.
    /// </summary>
    public List<DocumentReference> GetChildren()
    {
        return this.children;
    }

    private void SetChildren(List<DocumentReference> value)
    {
        this.children = value;
    }

    public void AddChild(DocumentReference child)
    {
        GetChildren().Add(child);
    }
}
