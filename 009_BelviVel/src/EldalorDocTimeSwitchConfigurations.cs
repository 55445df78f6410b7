namespace BelviVel
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// The EldalorDocTimeSwitchConfigurations class represents a collection of zero-to-many <see cref="BelviVel.EldalorDocTimeSwitchConfiguration"/> objects.
    /// </summary>
    [Serializable]
    public class EldalorDocTimeSwitchConfigurations : EldalorDocGenericConnectionChannelConfs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EldalorDocTimeSwitchConfigurations"/> class.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "Not a problem.")]
        public EldalorDocTimeSwitchConfigurations()
            : base(string.Empty, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EldalorDocTimeSwitchConfigurations"/> class.
        /// </summary>
        /// <param name="parent">An instance of the <see cref="EldalorDocBase"/> class.</param>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "Not a problem.")]
        public EldalorDocTimeSwitchConfigurations(EldalorDocBase parent)
            : base(string.Empty, parent)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EldalorDocTimeSwitchConfigurations"/> class.
        /// </summary>
        /// <param name="name">Name of the new instance.</param>
        /// <param name="parent">An instance of the <see cref="EldalorDocBase"/> class.</param>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "Not a problem.")]
        public EldalorDocTimeSwitchConfigurations(string name, EldalorDocBase parent)
            : base(name, parent)
        {
        }

        /// <summary>
        /// Creates a new time switch configuration element and adds it as a child to the element.
        /// The element is returned.
        /// 
        /// Does not support undo, redo.
        /// </summary>
        /// <param name="name">Not used.</param>
        /// <returns>The newly created element.</returns>
        public override EldalorDocBase CreateChild(string name)
        {
            // The name argument is ignored. The child is built with its parameterless constructor,
            // so it starts unnamed and without a parent, and the Add call below is its only link
            // to this container.
            var csvConf = new EldalorDocTimeSwitchConfiguration();
            this.Add(csvConf);
            // The same instance that was added is returned, so the caller can set its name or
            // other properties after creation.
            return csvConf;
        }
    }
}
