/*
 * Serializable room node that holds font settings and a filter, creates control-group children and
 * routes visitors to their room overload.
 */
using System;

namespace BelviVel {
    [Serializable]
    public class EldalorDocRoom : EldalorDocContainer, IHasFont {
        public string Font {
            get;
            set;
        }

        public int LabelFontSize {
            get;
            set;
        }

        public string Filter {
            get; set;
        }

        public EldalorDocRoom(string name, EldalorDocBase parent) : base(name, parent) {
        }

        /// <summary>
        /// Delegates with an empty name.
        /// </summary>
        public EldalorDocRoom(EldalorDocBase parent) : this("", parent) {
        }

        public override EldalorDocBase CreateChild(string name) {
            // Children made here are always control groups, added to this room before being
            // returned.
            var child = new EldalorDocControlGroup(name, this);
            Add(child);
            return child;
        }

        public override R Accept<R>(EldalorDocVisitor<R> visitor) {
            return visitor.Visit(this);
        }
    }
}
