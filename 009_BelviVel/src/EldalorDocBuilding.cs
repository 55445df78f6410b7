/*
 * Models a building node in the document tree that carries a font name and a label font size. Its
 * CreateChild makes an EldalorDocLevel with the building as parent, and Accept hands the building
 * to a visitor.
 */
using System;
using log4net;

namespace BelviVel
{
    [Serializable]
    public class EldalorDocBuilding : EldalorDocContainer, IHasFont
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(EldalorDocBuilding));

        #region Attributes

        public string Font { get; set; }

        public int LabelFontSize { get; set; }

        #endregion

        #region constructors

        public EldalorDocBuilding()
        {
        }

        public EldalorDocBuilding(string name, EldalorDocBase parent)
            : base(name, parent)
        {
        }

        public EldalorDocBuilding(EldalorDocBase parent)
            : this("", parent)
        {
        }

        #endregion constructors

        #region inherited

        public override EldalorDocBase CreateChild(String name)
        {
            var child = new EldalorDocLevel(name, this);
            // Add places the new level among this building's children before the caller gets it.
            Add(child);
            return child;
        }

        public override R Accept<R>(EldalorDocVisitor<R> visitor)
        {
            // Overload resolution picks the visitor's Visit for EldalorDocBuilding, so each node
            // type reaches its own handler.
            return visitor.Visit(this);
        }

        #endregion inherited
    }
}
