/*
 * A configuration node that links connections to a numbered set of channels. Connections holds the
 * connection entries: ConnectionName reads and writes the first entry, and IsConnected checks
 * whether any entry is usable. Channel lookups and edits go through this class's own enumerator
 * over Channels. Each lookup matches channels by number or by connection name, and the clear and
 * activate methods change every channel that matches a connection name.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace BelviVel
{
    [Serializable]
    public class EldalorDocGenericConnectionChannelConf : EldalorDocBase, IEnumerable, IHasConnections
    {
        /// <summary>
        /// A plain string set by the three-argument constructor. ConnectionName does not read it;
        /// that property works on the Connections list.
        /// </summary>
        public string Connection { get; set; }
        public EldalorDocConnections Connections { get; set; }

        public string ConnectionName
        {
            // Returns the first entry's name, or an empty string when the list is empty or its
            // first slot is null.
            get
            {
                string result = "";
                if (Connections.Children.Count > 0 && Connections.Children[0] != null) {
                    result = Connections.Children[0].Name;
                }
                return result;
            }

            // When the list is empty, this adds a new connection owned by this node. Otherwise it
            // renames the first entry, and any other entries are left unchanged.
            set
            {
                if (Connections.Children.Count == 0) {
                    Connections.Add(new EldalorDocConnection(value, this));
                }else {
                    Connections.Children[0].Name = value;
                }
            }
        }

        public bool IsConnected
        {
            // Entries that are null or have no name are skipped. With direct connections, the loop
            // stops at the first entry whose IsValid is true and stays false if none is. Otherwise
            // the first named entry is enough to give true.
            get
            {
                bool result = false;
                foreach (EldalorDocBase eldalorDocBase in Connections.Children)
                {
                    if (eldalorDocBase != null && !string.IsNullOrEmpty(eldalorDocBase.Name))
                    {
                        if (Connections.UsesDirectConnections())
                        {
                            // The cast assumes every child is a EldalorDocKnxGaConnection when direct
                            // connections are used; any other type gives null and the call throws.
                            result = (eldalorDocBase as EldalorDocKnxGaConnection).IsValid();
                            if(result)
                                break;
                        }
                        else
                        {
                            result = true;
                        break;
                    }
                }
                }
                return result;
            }
        } 
        
        /// <summary>
        /// Virtual, so a subclass can use a stricter test; by default it is the same as
        /// IsConnected.
        /// </summary>
        public virtual bool IsValidConnection()
        {
            return IsConnected;
        }

        public EldalorDocChannels Channels { get; set; }

        public EldalorDocGenericConnectionChannelConf():this(string.Empty, null)
        {
        }

        /// <summary>
        /// The parent argument is passed on, so Project follows the given parent.
        /// </summary>
        public EldalorDocGenericConnectionChannelConf(string name, string connectionName, EldalorDocBase parent):this(name, parent)
        {
            Connection = connectionName;
        }

        /// <summary>
        /// Every other constructor goes through this one, so Channels and Connections are never
        /// null after construction.
        /// </summary>
        public EldalorDocGenericConnectionChannelConf(string name, EldalorDocBase parent):base(name, parent)
        {
            Channels = new EldalorDocChannels();
            Connections = new EldalorDocConnections(this);
        }

        /// <summary>
        /// Gives null when there is no parent.
        /// </summary>
        public override EldalorDocProject Project
        {
            get
            {
                return Parent == null ? null : Parent.Project;
            }
        }

        public override void Add(EldalorDocBase eldalorDoc)
        {
            throw new System.NotImplementedException();
        }

        public override void InsertAt(int index, EldalorDocBase eldalorDoc)
        {
            throw new System.NotImplementedException();
        }

        public override void Remove(EldalorDocBase eldalorDoc)
        {
            throw new System.NotImplementedException();
        }

        public override void RemoveByGuid(Guid guid)
        {
            throw new System.NotImplementedException();
        }

        public override EldalorDocBase FindByGuid(Guid guid)
        {
            throw new System.NotImplementedException();
        }

        public override EldalorDocBase FindByName(string name)
        {
            throw new System.NotImplementedException();
        }

        public override EldalorDocBase CreateChild(string name)
        {
            throw new System.NotImplementedException();
        }

        public override EldalorDocBase CreateChild(string ctrlXmlToken, string name)
        {
            throw new NotImplementedException();
        }

        public override R Accept<R>(EldalorDocVisitor<R> visitor)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns a 1-based position matched by GUID, e.g. third child gives 3. No parent, or not
        /// found, gives 1; a parent that is not a EldalorDocContainer makes the cast null and the loop
        /// throws.
        /// </summary>
        public override int GetPosition()
        {
            if (Parent != null)
            {
                EldalorDocContainer container = Parent as EldalorDocContainer;
                for (int i = 0; i < container.Children.Count; i++)
                {
                    if (container.Children[i].StrGUID == this.StrGUID)
                    {
                        return i + 1;
                    }
                }
            }
            return 1;
        }

        public IEnumerator GetEnumerator()
        {
            foreach (EldalorDocChannel channel in Channels)
            {
                yield return channel;
            }
        }

        /// <summary>
        /// Returns the first channel with the number, or null if none has it.
        /// </summary>
        public EldalorDocChannel GetChannelByNumber(int number)
        {
            foreach (EldalorDocChannel channel in this)
            {
                if (channel.Number == number)
                {
                    return channel;
                    }
                }
            return null;
        }

        /// <summary>
        /// Uses string equality, so a channel whose ConnectionName is empty matches a search for
        /// string.Empty.
        /// </summary>
        public EldalorDocChannel GetChannelByConnectionName(string connectionName)
        {
            foreach (EldalorDocChannel channel in this)
            {
                if (channel.ConnectionName == connectionName)
                {
                    return channel;
                }
            }
            return null;
        }

        /// <summary>
        /// Clears the connection name only and leaves Active as it was. Returns false when no
        /// channel has the number.
        /// </summary>
        public bool ClearChannel(int number)
        {
            EldalorDocChannel channel = GetChannelByNumber(number);
            bool result = false;
            if (channel != null)
            {
                channel.ConnectionName = string.Empty;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Clears and reactivates every matching channel, not just the first. For example, two
        /// channels on "A" both become empty and active, and the method returns true. Passing
        /// string.Empty matches channels that are already cleared and sets them active.
        /// </summary>
        public bool ClearChannels(string connection)
        {
            bool result = false;
            foreach (EldalorDocChannel channel in this)
            {
                if (channel.ConnectionName == connection)
                {
                    channel.ConnectionName = string.Empty;
                    channel.Active = true;
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Sets Active on every channel with the given connection name; no match changes nothing.
        /// </summary>
        public void ActivateChannel(string connection, bool isActive)
        {
            foreach (EldalorDocChannel channel in this)
            {
                if (channel.ConnectionName == connection)
                {
                    channel.Active = isActive;
                }
            }

        }
    }
}
