/*
 * A user function entry whose symbol is stored as the Source of an image block. The block is
 * created in the common state when the entry is constructed.
 */
using System;

namespace BelviVel
{
    [Serializable]
    public class EldalorDocFunction : EldalorDocControlBase
    {
        /// <summary>
        /// Type prefix of the user functions, e.g. "user_func_1".
        /// </summary>
        public const string C_DIM_PRE = "user_func_";

        private EldalorDocImageBlock m_ImageBlock;
        public EldalorDocImageBlock ImageBlock
        {
            get {
                return m_ImageBlock;
            }

            set {
                m_ImageBlock = value;
            }
        }

        /// <summary>
        /// Reads and writes through whatever block ImageBlock currently holds, so replacing
        /// ImageBlock changes which block Symbol reads.
        /// </summary>
        public string Symbol
        {
            get
            {
                return m_ImageBlock.Source;
            }

            set {
                m_ImageBlock.Source = value;
            }
        }

        public EldalorDocFunction(string name, string type, EldalorDocBase parent) : base(name, parent)
        {
            // Type is set before the symbol element is created.
            this.Type = type;
            CreateSymbolElementWithImageBlockInCommonState(out m_ImageBlock);
        }
        public EldalorDocFunction(string name, EldalorDocBase parent) : this(name, string.Empty, parent) {}

        /// <summary>
        /// Resolves the project through the grandparent, so both Parent and Parent.Parent must be
        /// set.
        /// </summary>
        public override EldalorDocProject Project
        {
            get
            {
                return Parent.Parent.Project;
            }
        }
    }
}
