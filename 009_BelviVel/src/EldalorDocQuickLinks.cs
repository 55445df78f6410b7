/*
 * A container for the quick links of one footer area: left, centre or right. Adding or inserting a
 * link first writes this container's area into the link's Area string and then hands it to the
 * base container.
 */
using System;

namespace BelviVel
{
    [Serializable]
    public class EldalorDocQuickLinks : EldalorDocContainer
    {
        /// <summary>
        /// Creates a container with no name and no parent.
        /// </summary>
        public EldalorDocQuickLinks(QuickLinksArea area) : this(string.Empty, null, area)
        {
        }

        public EldalorDocQuickLinks(string name, EldalorDocBase parent, QuickLinksArea area) : base(name, parent)
        {
            Area = area;
        }

        public enum QuickLinksArea
        {
            Left,
            Center,
            Right
        }

        public QuickLinksArea Area { get; set; }

        /// <summary>
        /// Returns the new link with this as parent but does not add it, so Area is set only when
        /// Add or InsertAt is called.
        /// </summary>
        public override EldalorDocBase CreateChild(string name)
        {
            return new EldalorDocQuickLink(name, this);
        }

        /// <summary>
        /// Checks the element's current Area, not this container's area. For example, a link with
        /// Area "FooterLeft" passes here, and Add then rewrites it to match this container.
        /// </summary>
        public override bool CanPaste(EldalorDocBase element)
        {
            EldalorDocQuickLink quickLink = element as EldalorDocQuickLink;
            return quickLink != null &&
                quickLink.Area != "FooterCenter"; // 'center' is not allowed
        }

        /// <summary>
        /// An element that is not an EldalorDocQuickLink is dropped without error.
        /// </summary>
        public override void Add(EldalorDocBase eldalorDoc)
        {
            EldalorDocQuickLink quickLink = eldalorDoc as EldalorDocQuickLink;
            if (quickLink == null) return;
            switch (this.Area)
            {
                case QuickLinksArea.Left:
                    quickLink.Area = "FooterLeft"; break;
                case QuickLinksArea.Center:
                    quickLink.Area = "FooterCenter"; break;
                case QuickLinksArea.Right:
                    quickLink.Area = "FooterRight"; break;
                }
            base.Add(eldalorDoc);
            }

        /// <summary>
        /// Same area mapping as Add, applied before inserting at the index.
        /// </summary>
        public override void InsertAt(int index, EldalorDocBase eldalorDoc)
        {
            EldalorDocQuickLink quickLink = eldalorDoc as EldalorDocQuickLink;
            if (quickLink == null) return;
            switch (this.Area)
            {
                case QuickLinksArea.Left:
                    quickLink.Area = "FooterLeft"; break;
                case QuickLinksArea.Center:
                    quickLink.Area = "FooterCenter"; break;
                case QuickLinksArea.Right:
                    quickLink.Area = "FooterRight"; break;
                }
            base.InsertAt(index, eldalorDoc);
            }

        }
    }
