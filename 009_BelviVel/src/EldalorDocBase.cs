/*
 * Defines the common base of every node in the document tree. Each node has a GUID identity, which
 * can also be read and written as a string, plus a name and a link to its parent node. Tree
 * operations such as adding, finding and removing children, creating children and visitor dispatch
 * are left to subclasses. Cloning works by a BinaryFormatter round trip through a memory stream,
 * so every object reachable from the node must be serializable. Deep cloning detaches the parent
 * first, which keeps ancestors out of the copy.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace BelviVel
{
    [Serializable]
    public abstract class EldalorDocBase
    {
        /// <summary>
        /// Attribute name under which a node's name is handed to the converter's templates.
        /// </summary>
        public const string C_TAG_NAME = "name";

        #region Abstract Members

        public abstract EldalorDocProject Project { get; }
        public abstract void Add(EldalorDocBase eldalorDoc);
        public abstract void InsertAt(int index, EldalorDocBase eldalorDoc);
        public abstract void Remove(EldalorDocBase eldalorDoc);
        public abstract void RemoveByGuid(Guid guid);
        public abstract EldalorDocBase FindByGuid(Guid guid);
        public abstract EldalorDocBase FindByName(string name);
        public abstract EldalorDocBase CreateChild(string name);
        public abstract EldalorDocBase CreateChild(string ctrlXmlToken, string name);
        public abstract R Accept<R>(EldalorDocVisitor<R> visitor);
        
        public abstract int GetPosition();

        #endregion

        private Guid m_guid;
        public Guid GUID
        {
            get { return m_guid; } 
            set { m_guid = value; }
        }
        /// <summary>
        /// Setting this parses the string with the Guid constructor, which throws on null or on
        /// text that is not in a GUID format.
        /// </summary>
        public string StrGUID 
        {
            get
            { 
                return GUID.ToString();
            }
            set
            {
                GUID = new Guid(value);
            }
        }

        public virtual string Name { get; set; }
        public EldalorDocBase Parent { get; set; }

        /// <summary>
        /// Each new node gets a fresh GUID. Deserialized clones skip this constructor and keep the
        /// GUID stored in the stream.
        /// </summary>
        protected EldalorDocBase(string name, EldalorDocBase parent)
        {
            this.GUID = Guid.NewGuid();
            this.Name = name;
            this.Parent = parent;
        }

        #region Tree Search

        /// <summary>
        /// A node without children has nothing to search, so the base version throws; containers
        /// override it.
        /// </summary>
        public virtual EldalorDocBase FindByGuidRecursive(Guid guid)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region Operations

        public virtual EldalorDocOp Apply(EldalorDocOp operation)
        {
            return null;
        }

        #endregion

        #region Cloning

        public virtual EldalorDocBase ShallowClone()
        {
            EldalorDocBase clone;

            using (MemoryStream memoryStream = new MemoryStream())
            {
                BinaryFormatter binaryFormatter = new BinaryFormatter();

                // Parent is not cleared here, so the serialized graph includes whatever the Parent
                // link reaches.
                binaryFormatter.Serialize(memoryStream, this);

                memoryStream.Position = 0;
                clone = (EldalorDocBase)binaryFormatter.Deserialize(memoryStream);
            }

            return clone;
        }

        public virtual EldalorDocBase DeepClone()
        {
            // cache Parent reference during clone, as clone will not have a reference to the parent elements
            // -> shallow clone would not contain parent reference!
            EldalorDocBase parent = Parent;
            // Clearing Parent keeps ancestors, and through them the rest of the tree, out of the
            // serialized graph. The clone ends up with a null Parent, and the original's link is
            // restored after deserialization.
            Parent = null;

            EldalorDocBase clone;

            using (MemoryStream memoryStream = new MemoryStream())
            {
                BinaryFormatter binaryFormatter = new BinaryFormatter();

                binaryFormatter.Serialize(memoryStream, this);

                memoryStream.Position = 0;
                clone = (EldalorDocBase) binaryFormatter.Deserialize(memoryStream);
            }

            Parent = parent;
            return clone;
        }

        /// <summary>
        /// Dispatches to the virtual DeepClone. Containers override both methods, because their
        /// DeepClone gives descendants new GUIDs.
        /// </summary>
        public virtual EldalorDocBase DeepCloneKeepChildrenGuids()
        {
            return this.DeepClone();
        }

        #endregion

        public virtual bool CanPaste(EldalorDocBase element)
        {
            return false;
        }
    }
}        
