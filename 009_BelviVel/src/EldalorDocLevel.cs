/*
 * Models a level node under a building that holds a font name and a label font size. It creates
 * EldalorDocRoom children that it adds to itself, and passes itself to the visitor's level
 * overload of Visit.
 */
using System;

namespace BelviVel
{
    [Serializable]
    public class EldalorDocLevel : EldalorDocContainer, IHasFont
    {
        #region Attributes

        public string Font { get; set; }

        public int LabelFontSize { get; set; }

        #endregion

        #region constructors

        public EldalorDocLevel(String name, EldalorDocBase parent) : base(name, parent)
        {
        }

        public EldalorDocLevel(EldalorDocBase parent)
            : this("", parent)
        {
        }

        #endregion constructors

        #region inherited

        public override EldalorDocBase CreateChild(String name)
        {
            // A level creates only rooms here, just as a building creates only levels.
            var child = new EldalorDocRoom(name, this);
            Add(child);
            return child;
        }

        public override R Accept<R>(EldalorDocVisitor<R> visitor)
        {
            return visitor.Visit(this);
        }

        #endregion inherited
    }
}
