/*
 * A container for status controls that cannot be pasted into. New children are created from an XML
 * control token by the shared EldalorDocControlGroup helper, with this site as owner.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace BelviVel
{
    [Serializable]
    public class EldalorDocStatusSite : EldalorDocContainer, IEnumerable
    {
        public string FunctionName { get; set; }

        public EldalorDocStatusSite(EldalorDocBase parent) : base("", parent)
        {
            FunctionName = string.Empty;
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

        public override EldalorDocBase CreateChild(string ctrlXmlToken, string name)
        {
            var ctrl = EldalorDocControlGroup._DefaultCreateChildControl(this, ctrlXmlToken, name);
            return ctrl;
        }

        /// <summary>
        /// Always false, so paste never adds anything here.
        /// </summary>
        public override bool CanPaste(EldalorDocBase element)
        {
            return false;
        }
    }
}
