using System;
using System.Collections.Generic;
using System.Collections;

namespace BelviVel
{

    /// <summary>
    /// Enumerating a site yields its direct children in list order, typed as EldalorDocBase; deeper
    /// descendants are not visited.
    /// </summary>
    [Serializable]
    public class EldalorDocCentralSite : EldalorDocContainer, IEnumerable
    {
        public string FunctionName { get; set; }

        public EldalorDocCentralSite(EldalorDocBase parent)
            : base("", parent)
        {
            // Starts empty rather than null so callers can read it without a null check.
            this.FunctionName = string.Empty;
        }
        

        public System.Collections.IEnumerator GetEnumerator()
        {
            foreach (EldalorDocBase control in Children)
                yield return control;
        }


        /// <summary>
        /// Child creation is delegated to the control group's default factory, with this site as
        /// parent.
        /// </summary>
        public override EldalorDocBase CreateChild(string ctrlXmlToken, string name)
        {
            return EldalorDocControlGroup._DefaultCreateChildControl(this, ctrlXmlToken, name);
        }

        /// <summary>
        /// Nothing can ever be pasted into a central site, whatever the element.
        /// </summary>
        public override bool CanPaste(EldalorDocBase element)
        {
            return false;
        }
    }
    
}
