using System;
using log4net;

namespace BelviVel {
/// <summary>
/// This class represents a ELDALOR navigator document channel which wraps up a faceplate. 
/// </summary>
[Serializable]
public class EldalorDocChannel : EldalorDocBase {
    //--------------------------------------------------------------------
    /// <summary>
/// This property indicates whether this channel has already been reserved.
/// </summary>
public bool        Active         { get; set; }
    //--------------------------------------------------------------------
    /// <summary>
/// This property sets/returns a faceplate's connection name.
/// </summary>
public string      ConnectionName { get; set; }
    //--------------------------------------------------------------------
    /// <summary>
/// This method returns the channel number.
/// </summary>
public int         Number         { get; set; }
    //--------------------------------------------------------------------
    /// <summary>
/// This property only returns true if the channel has no no connectionName.
/// </summary>
public bool        IsFree         { get { return string.IsNullOrEmpty(ConnectionName); } }
    //--------------------------------------------------------------------
    /// <summary>
/// This property sets/returns all connections used by controls in this channel.
/// </summary>
public EldalorDocConnections Connections { get; set; }
    //--------------------------------------------------------------------
public EldalorDocChannel()
    : this(string.Empty)
{
}
    //--------------------------------------------------------------------
public EldalorDocChannel(int number)
    : this(string.Empty)
{
    // Set after the chained constructors run. Channels built without a number keep the default of
    // 0.
    Number = number;
}

    //--------------------------------------------------------------------
public EldalorDocChannel(string name)
    : this(name, null)
{
}

    //--------------------------------------------------------------------
public EldalorDocChannel(string name, EldalorDocBase parent)
    : base(name, parent) {
    // New channels start out active. Whether a channel is free depends only on ConnectionName, not
    // on this flag.
    Active           = true;
    // The connection list is created with this channel as its owner, so Connections is not null
    // right after construction.
    Connections      = new EldalorDocConnections(this);
}
    //--------------------------------------------------------------------
    /// <summary>
/// A channel is a leaf: it has no child tree, so the container operations below throw
/// NotImplementedException, as in EldalorDocGenericConnectionChannelConf.
/// </summary>
public override EldalorDocProject Project
{
    get { return Parent == null ? null : Parent.Project; }
}
    //--------------------------------------------------------------------
public override void Add(EldalorDocBase eldalorDoc)
{
    throw new NotImplementedException();
}
    //--------------------------------------------------------------------
public override void InsertAt(int index, EldalorDocBase eldalorDoc)
{
    throw new NotImplementedException();
}
    //--------------------------------------------------------------------
public override void Remove(EldalorDocBase eldalorDoc)
{
    throw new NotImplementedException();
}
    //--------------------------------------------------------------------
public override void RemoveByGuid(Guid guid)
{
    throw new NotImplementedException();
}
    //--------------------------------------------------------------------
public override EldalorDocBase FindByGuid(Guid guid)
{
    throw new NotImplementedException();
}
    //--------------------------------------------------------------------
public override EldalorDocBase FindByName(string name)
{
    throw new NotImplementedException();
}
    //--------------------------------------------------------------------
public override EldalorDocBase CreateChild(string name)
{
    throw new NotImplementedException();
}
    //--------------------------------------------------------------------
public override EldalorDocBase CreateChild(string ctrlXmlToken, string name)
{
    throw new NotImplementedException();
}
    //--------------------------------------------------------------------
public override R Accept<R>(EldalorDocVisitor<R> visitor)
{
    throw new NotImplementedException();
}
    //--------------------------------------------------------------------
    /// <summary>
/// Returns the 1-based position in the parent's channel list, matched by GUID; 1 without a parent
/// or when not found.
/// </summary>
public override int GetPosition()
{
    if (Parent != null) {
        EldalorDocContainer container = Parent as EldalorDocContainer;
        for (int i = 0; i < container.Children.Count; i++) {
            if (container.Children[i].StrGUID == this.StrGUID) {
                return i + 1;
            }
        }
    }
    return 1;
}
    //--------------------------------------------------------------------
}
} // end of namespace
