/*
 * A leaf element that holds a text string and a colour string; the colour defaults to "#FFFFFF".
 * Both are plain strings and are not checked for format.
 */
using System;

namespace BelviVel
{
    [Serializable]
    public class EldalorDocTextBlock : EldalorDocBase
    {
        public string Text { get; set; }

        public string Color { get; set; }

        /// <summary>
        /// Empty text, white, no name and no parent.
        /// </summary>
        public EldalorDocTextBlock()
            : this("", "#FFFFFF", "", null)
        {
        }

        public EldalorDocTextBlock(string text)
            : this(text, "#FFFFFF", "", null)
        {
        }

        /// <summary>
        /// Both shorter constructors chain here, so text and colour are always set.
        /// </summary>
        public EldalorDocTextBlock(string text, string color, string name, EldalorDocBase parent)
            : base(name, parent)
        {
            this.Text = text;
            this.Color = color;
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

        public override EldalorDocBase CreateChild(string name)
        {
            throw new System.NotImplementedException();
        }

        public override EldalorDocBase CreateChild(string ctrlXmlToken, string name)
        {
            throw new System.NotImplementedException();
        }

        public override R Accept<R>(EldalorDocVisitor<R> visitor)
        {
            throw new System.NotImplementedException();
        }

        public override EldalorDocBase FindByName(string name)
        {
            throw new System.NotImplementedException();
        }

        public override int GetPosition()
        {
            throw new System.NotImplementedException();
        }

        public override EldalorDocProject Project
        {
            get { throw new System.NotImplementedException(); }
        }
    }
}
