/*
 * A container for embedded URL controls that is full at MAX_CHILDREN children. CreateChild builds
 * and adds a new control, and CanPaste accepts only EldalorDocEmbeddedUrlControl items while there
 * is room. The preferred visible count starts at 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace BelviVel
{
    [Serializable]
    public class EldalorDocEmbeddedUrlSite : EldalorDocContainer, IEnumerable
    {
        public const int MAX_CHILDREN = 4;

        public string FunctionName { get; set; }
        public uint PreferredCountOfVisibleElementsAtOnce { get;  set; }

        public EldalorDocEmbeddedUrlSite(EldalorDocBase parent) : base("", parent)
        {
            FunctionName = string.Empty;
            PreferredCountOfVisibleElementsAtOnce = 1;
        }
        /// <summary>
        /// The new control gets this site as its parent and is added right away.
        /// </summary>
        public override EldalorDocBase CreateChild(string name)
        {
            var newControl = new EldalorDocEmbeddedUrlControl(this);
            newControl.Name = name;
            Add(newControl);
            return newControl;
        }
        /// <summary>
        /// Hides the base enumerator with one that yields each child in order.
        /// </summary>
        public new IEnumerator GetEnumerator()
        {
            foreach (EldalorDocBase control in Children)
            {
                yield return control;
            }
        }
        public override bool CanPaste(EldalorDocBase element)
        {
            bool result = ! IsFull();
            return result && element is EldalorDocEmbeddedUrlControl;
        }
        /// <summary>
        /// True once Children.Count reaches 4; for example, 3 children gives false and 4 gives
        /// true.
        /// </summary>
        public bool IsFull()
        {
            bool result = false;
            if (Children.Count >= MAX_CHILDREN)
            {
                result = true;
            }
            return result;
        }

    }
}
