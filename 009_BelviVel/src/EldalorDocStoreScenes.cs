/*
 * Groups store scenes in a container that yields its children typed as EldalorDocStoreScene. The
 * same typed enumeration backs a lookup by connection name, and new children come from the control
 * group's shared factory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using log4net;

namespace BelviVel
{
    [Serializable]
    public class EldalorDocStoreScenes : EldalorDocContainer, IEnumerable<EldalorDocStoreScene>
    {
        /// <summary>
        /// Chains to the named constructor with an empty name and no parent.
        /// </summary>
        public EldalorDocStoreScenes() : this(string.Empty, null)
        {
        }

        public EldalorDocStoreScenes(EldalorDocBase parent) : base(string.Empty, parent)
        {
        }

        public EldalorDocStoreScenes(string name, EldalorDocBase parent) : base(name, parent)
        {
        }

        #region abstract members

        public override EldalorDocBase CreateChild(string ctrlXmlToken, string name)
        {
            // Passes this container, the control's XML token and the name to the shared factory,
            // which decides what type the token yields.
            return EldalorDocControlGroup._DefaultCreateChildControl(this, ctrlXmlToken, name);
        }

        public override bool CanPaste(EldalorDocBase element)
        {
            return element is EldalorDocStoreScene;
        }

        #endregion

        #region IEnumerable implementation

        /// <summary>
        /// The non-generic enumerator forwards to the typed one, so both forms of foreach see the
        /// same sequence.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IEnumerator<EldalorDocStoreScene> GetEnumerator()
        {
            // The cast in this foreach throws InvalidCastException if any child is not a
            // EldalorDocStoreScene. CanPaste admits only store scenes.
            foreach (EldalorDocStoreScene child in Children)
            {
                yield return child;
            }
        }

        #endregion

        /// <summary>
        /// Scans children in order, so with duplicate connection names the first match wins, and it
        /// returns null when nothing matches. The string == comparison is ordinal and
        /// case-sensitive, and a null argument matches only a scene whose ConnectionName is null.
        /// </summary>
        public EldalorDocStoreScene GetStoreSceneByConnectionName(string connectionName)
        {
            foreach (EldalorDocStoreScene storeScene in this)
            {
                if (storeScene.ConnectionName == connectionName)
                {
                    return storeScene;
                }
            }

            return null;
        }
    }
}
