namespace BelviVel
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// This element represents a NaviCharts element.
    ///
    /// A <seealso cref="EldalorDocCsCharts"/> contains those NaviCharts elements.
    /// </summary>
    [Serializable]
    public class EldalorDocCsCharts : EldalorDocContainer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EldalorDocCsCharts"/> class.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "Not a problem.")]
        public EldalorDocCsCharts()
            : this(string.Empty, null)
        {
        }

        /// <summary>
        /// Instantiates a named EldalorDocCsCharts.
        /// </summary>
        /// <param name="name">Name of the instance.</param>
        /// <param name="parent">Parent of the instance.</param>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "Not a problem.")]
        public EldalorDocCsCharts(string name, EldalorDocBase parent)
            : base(name, parent)
        { }

        /// <summary>
        /// Creates a new control element base on the xml token, sets its name and links the new element as a child to this element.
        /// The element is also returned for further usage.
        /// </summary>
        /// <param name="ctrlXmlToken">Xml token needed to determine control element to create.</param>
        /// <param name="name">Name of the new element.</param>
        /// <returns>Newly created element.</returns>
        public override EldalorDocBase CreateChild(string ctrlXmlToken, string name)
        {
            // Creation is handed to the shared control-group factory, with this container as the
            // target. The type of the new element depends on ctrlXmlToken. Any linking happens in
            // that factory, because this method adds nothing itself.
            EldalorDocBase eldalorDoc = EldalorDocControlGroup._DefaultCreateChildControl(this, ctrlXmlToken, name);

            return eldalorDoc;
        }

        /// <summary>
        /// Determines if your container is compatible with the command.
        /// </summary>
        /// <param name="element">Element check.</param>
        /// <returns>If element can be pasted into container.</returns>        
        public override bool CanPaste(EldalorDocBase element) 
        {
            // Only EldalorDocCsChart elements, including derived types, can be pasted here. Any
            // other element gives false, and so does null, because 'is' is false for null.
            return element is EldalorDocCsChart;
        }
    }
}
