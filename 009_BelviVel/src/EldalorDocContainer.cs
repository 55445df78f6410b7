/*
 * Implements a node that holds an ordered list of child nodes and points each added child's Parent
 * at itself. Lookups by GUID or by name search only the direct children, while FindByGuidRecursive
 * walks the whole subtree depth first. Positions used by InsertAt and GetPosition are 1-based,
 * while the list itself is 0-based. Cloning overrides the base in three ways. ShallowClone copies
 * the node without its children. DeepClone copies the whole subtree and gives every descendant a
 * new GUID. DeepCloneKeepChildrenGuids copies the subtree with its GUIDs unchanged.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;

namespace BelviVel
{
    [Serializable]
    public class EldalorDocContainer : EldalorDocBase
    {
        public List<EldalorDocBase> Children { get; set; }

        public EldalorDocContainer() : this("", null) { }

        public EldalorDocContainer(string name, EldalorDocBase parent)
            : base(name, parent)
        {
            this.Children = new List<EldalorDocBase>();
        }

        #region Container Manipulation

        /// <summary>
        /// Null is ignored. The child is appended even if it is already present. Its Parent is
        /// repointed to this container, but the child is not removed from a previous parent's list.
        /// </summary>
        public override void Add(EldalorDocBase eldalorDoc)
        {
            if (eldalorDoc != null)
            {
                Children.Add(eldalorDoc);
                if (eldalorDoc.Parent != this) 
                {
                    eldalorDoc.Parent = this;
                }
            }
        }

        public override void InsertAt(int index, EldalorDocBase eldalorDoc)
        {
            _InsertAt(index, eldalorDoc);
        }

        /// <summary>
        /// The index is 1-based, matching GetPosition. After the decrement, a value from 1 to
        /// Count+1 maps to list slots 0 to Count, and anything else, such as 0 or a negative
        /// number, inserts at the front. Example: with three children, index 4 appends, while index
        /// 1 or index 9 puts the node first.
        /// </summary>
        protected void _InsertAt(int index, EldalorDocBase eldalorDoc)
        {
            index--;

            if (eldalorDoc != null)
            {
                if (index > -1 && index <= Children.Count)
                {
                    Children.Insert(index, eldalorDoc);
                }
                else
                {
                    Children.Insert(0, eldalorDoc);
                }
                eldalorDoc.Parent = this;
            }
        }

        /// <summary>
        /// Only takes the node out of the list; its Parent link is left as it was.
        /// </summary>
        public override void Remove(EldalorDocBase eldalorDoc)
        {
            if (eldalorDoc != null)
            {
                Children.Remove(eldalorDoc);
            }
        }

        public override void RemoveByGuid(Guid guid)
        {
            EldalorDocBase operand = FindByGuid(guid);
            if (operand != null)
            {
                Remove(operand);
            }
        }

        /// <summary>
        /// Searches direct children only and returns the first match, or null.
        /// </summary>
        public override EldalorDocBase FindByGuid(Guid guid)
        {
            foreach (EldalorDocBase child in Children)
            {
                if (child.GUID.Equals(guid))
                {
                    return child;
                }
            }

            return null;
        }

        #endregion

        #region Tree Search

        public override EldalorDocBase FindByGuidRecursive(Guid guid)
        {
            return FindByGuidRecursive(this, guid);
        }


        /// <summary>
        /// Searches depth first in pre-order: each child is compared before its own subtree is
        /// searched, and the first hit stops the loop. The container passed in is never compared
        /// itself, only its descendants.
        /// </summary>
        public static EldalorDocBase FindByGuidRecursive(EldalorDocContainer container, Guid guid)
        {
            EldalorDocBase eldalorDoc = null;

            foreach (EldalorDocBase child in container.Children)
            {
                if (child.GUID.Equals(guid))
                {
                    eldalorDoc = child;
                    break;
                }
                if (child is EldalorDocContainer)
                {
                    // Goes through the virtual instance method, so a nested container that
                    // overrides FindByGuidRecursive decides how its own subtree is searched.
                    eldalorDoc = (child as EldalorDocContainer).FindByGuidRecursive(guid);
                    if (eldalorDoc != null)
                    {
                        break;
                    }
                }
            }

            return eldalorDoc;
        }

        #endregion

        #region EldalorDocBase Members

        /// <summary>
        /// Containers cannot not create EldalorDocBase child objects itselfs. 
        /// This must be done by derived classes.
        /// </summary>
        public override EldalorDocBase CreateChild(string name)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Containers cannot not create EldalorDocBase child objects itselfs. 
        /// This must be done by derived classes.
        /// </summary>
        public override EldalorDocBase CreateChild(string ctrlXmlToken, string name)
        {
            throw new System.NotSupportedException();
        }

        public override R Accept<R>(EldalorDocVisitor<R> visitor)
        {
            throw new System.NotSupportedException();
        }

        #endregion

        public override EldalorDocBase FindByName(string name)
        {
            foreach (EldalorDocBase child in Children)
            {
                if (child.Name.Equals(name))
                {
                    return child;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the 1-based index of this node in its parent's Children, matching GUIDs by their
        /// string form. A node without a parent, or one not found in the list, reports 1.
        /// </summary>
        public override int GetPosition()
        {
            if (Parent != null)
            {
                EldalorDocContainer parentContainer = Parent as EldalorDocContainer;

                for (int i = 0; i < parentContainer.Children.Count; i++ )
                {
                    if (parentContainer.Children[i].StrGUID == StrGUID)
                    {
                        return i + 1;
                    }
                }
            }
            return 1;
        }

        /// <summary>
        /// Returns the EldalorDocProject object, which is root of the EldalorDocBase tree
        /// or null if it can't be found because no root node is set. 
        /// </summary>
        public override EldalorDocProject Project
        {
            // Each step is a virtual call on the parent. The recursion ends at the first ancestor
            // that overrides Project, as EldalorDocProject does by returning itself.
            get
            {
                if (Parent != null)
                {
                    return Parent.Project;
                }
                return null;
            }
        }

        public override EldalorDocBase ShallowClone()
        {
            EldalorDocBase clone;

            List<EldalorDocBase> currentChildren = this.Children;
            List<EldalorDocBase> newChildren = new List<EldalorDocBase>();

            using (MemoryStream memoryStream = new MemoryStream())
            {
                // Swapping in an empty list keeps the children out of the serialized graph, so the
                // clone starts with no children. The original list is put back once the clone has
                // been read.
                this.Children = newChildren;
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                binaryFormatter.Serialize(memoryStream, this);
                memoryStream.Position = 0;
                clone = (EldalorDocBase)binaryFormatter.Deserialize(memoryStream);

                this.Children = currentChildren;
            }

            return clone;
        }

        public override EldalorDocBase DeepCloneKeepChildrenGuids()
        {
            // Calls EldalorDocBase.DeepClone directly, skipping this class's override, so
            // descendants keep their GUIDs.
            EldalorDocContainer clone = base.DeepClone() as EldalorDocContainer;

            return clone;
        }
        

        public override EldalorDocBase DeepClone()
        {
            EldalorDocContainer clone = base.DeepClone() as EldalorDocContainer;
            
            // set new guids of all childrena and childrens children
            clone.MakeNewGuid();

            return clone;
        }

        /// <summary>
        /// Assigns a new GUID to every descendant, recursing into nested containers. The node it is
        /// called on keeps its GUID, so a clone made by DeepClone shares its own GUID with the
        /// original.
        /// </summary>
        private void MakeNewGuid()
        {
            foreach (EldalorDocBase child in this.Children)
            {
                child.GUID = System.Guid.NewGuid();

                if (child is EldalorDocContainer)
                {
                    (child as EldalorDocContainer).MakeNewGuid();
                }
            }
        }

        public bool Contains(EldalorDocBase eldalorDoc)
        {
            return Children.Contains(eldalorDoc);
        }
    }
}
