namespace BelviVel
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// The EldalorDocCsChartConfiguration class represents one connection.
    /// It has multiple properties like connection name, status, is active, is connected.
    /// </summary>
    [Serializable]
    public class EldalorDocCsChartConfiguration : EldalorDocBase, IHasConnections
    {
        #region Public Properties

        /// <summary>
        /// Connections.
        /// </summary>
        public EldalorDocConnections Connections { get; set; }

        #region Derived Properties

        /// <summary>
        /// Name of the connection.
        /// </summary>
        public string ConnectionName
        {
            // Only the first connection child gives the name, and any further connections are
            // ignored. Returns an empty string when there are no children or the first child is
            // null; otherwise returns whatever Name the first child holds.
            get
            {
                var name = "";

                // The Count test must stay first: && short-circuits, so index 0 is never read on
                // an empty list.
                if (this.Connections.Children.Count > 0 && this.Connections.Children[0] != null)
                {
                    name = this.Connections.Children[0].Name;
                }

                return name;
            }

            set
            {
                // The setter adds a connection only when none exists and otherwise renames the
                // first one. Repeated sets therefore never add a second connection.
                if (this.Connections.Children.Count == 0)
                {
                    // The new connection is given this chart configuration as its parent, not the
                    // Connections container.
                    this.Connections.Add(new EldalorDocConnection(value, this));
                }
                else
                {
                    this.Connections.Children[0].Name = value;
                }
            }
        }

        /// <summary>
        /// Number of the connection.
        /// </summary>
        public int Number { get; set; }

        /// <summary>
        /// Indicates if this connection is active or not.
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// Indicates if this connection is connected or not.
        /// </summary>
        public bool IsConnected
        {
            // An empty list, or one holding only null or unnamed connections, gives false. The
            // loop stops at the first connection that qualifies.
            get
            {
                bool isConnected = false;

                foreach (EldalorDocBase connection in this.Connections.Children)
                {
                    if (connection != null && !string.IsNullOrEmpty(connection.Name))
                    {
                        // With direct connections a name alone is not enough. Each named
                        // connection is checked with IsValid, and the search goes on until one is
                        // valid. Without direct connections the first named connection counts as
                        // connected.
                        if (this.Connections.UsesDirectConnections())
                        {
                            // The value is overwritten for each named connection, but the break on
                            // true means the result is true exactly when some named connection is
                            // valid.
                            isConnected = (connection as EldalorDocKnxGaConnection).IsValid();
                            if (isConnected)
                            {
                                break;
                            }
                        }
                        else
                        {
                            isConnected = true;
                            break;
                        }
                    }
                }

                return isConnected;
            }
        }

        #endregion Derived Properties
        #endregion Public Properties

        #region Construction/Destruction/Cleanup

        /// <summary>
        /// Instantiates a new instance of the <see cref="EldalorDocCsChartConfiguration"/> class.
        /// </summary>
        /// <param name="number">Number of the object.</param>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "Not a problem.")]
        public EldalorDocCsChartConfiguration(int number)
            : this(string.Empty)
        {
            // Number is assigned after the chained constructors have run, so Connections already
            // exists at this point. GetPosition reports this value.
            this.Number = number;
        }

        /// <summary>
        /// Instantiates a EldalorDocCsChartConfiguration.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "Not a problem.")]
        public EldalorDocCsChartConfiguration()
            : this(string.Empty)
        {
        }

        /// <summary>
        /// Instantiates a named EldalorDocCsChartConfiguration.
        /// </summary>
        /// <param name="name">Name of the csv chart config.</param>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "Not a problem.")]
        public EldalorDocCsChartConfiguration(string name)
            : this(name, null)
        {
        }

        /// <summary>
        /// Instanciates and links the group config to its parent
        /// </summary>
        /// <param name="name">Name of the node object.</param>
        /// <param name="parent">Parent object to add as child.</param>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "Not a problem.")]
        public EldalorDocCsChartConfiguration(string name, EldalorDocBase parent)
            : base(name, parent)
        {
            // Every other constructor chains into this one. It is the only place Connections is
            // created, and ConnectionName and IsConnected read it without null checks.
            this.Connections = new EldalorDocConnections(this);
        }
        #endregion Construction/Destruction/Cleanup

        /// <summary>
        /// Reference to the parent project.
        /// </summary>
        public override EldalorDocProject Project
        {
            get
            {
                // Needs Parent to be set. The name-only, number and parameterless constructors all
                // pass a null parent, so those instances must be attached before Project is read.
                return this.Parent.Project;
            }
        }

        #region Container Functions
        /// <summary>
        /// Not supported for this element.
        /// </summary>
        /// <param name="eldalorDoc">The element to add.</param>
        public override void Add(EldalorDocBase eldalorDoc)
        {
            // This element has no children of its own. Connections are reached through the
            // Connections property, and every container function here throws.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Not supported for this element.
        /// </summary>
        /// <param name="index">NOT SUPPORTED.</param>
        /// <param name="eldalorDoc">NOT SUPPORTED.</param>
        public override void InsertAt(int index, EldalorDocBase eldalorDoc)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Not supported for this element.
        /// </summary>
        /// <param name="eldalorDoc">The element to be removed.</param>
        public override void Remove(EldalorDocBase eldalorDoc)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Not supported for this element.
        /// </summary>
        /// <param name="guid">To be removed element guid.</param>
        public override void RemoveByGuid(Guid guid)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Not supported for this element.
        /// </summary>
        /// <param name="guid">Search element guid.</param>
        /// <returns>NOT SUPPORTED.</returns>
        public override EldalorDocBase FindByGuid(Guid guid)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Not supported for this element.
        /// </summary>
        /// <param name="name">Search element name.</param>
        /// <returns>NOT SUPPORTED.</returns>
        public override EldalorDocBase FindByName(string name)
        {
            throw new NotImplementedException();
        }

        #endregion

        /// <summary>
        /// Not supported for this element.
        /// </summary>
        /// <param name="name">NOT SUPPORTED.</param>
        /// <returns>NOT SUPPORTED.</returns>
        public override EldalorDocBase CreateChild(string name)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Not supported for this element.
        /// </summary>
        /// <param name="ctrlXmlToken">NOT SUPPORTED.</param>
        /// <param name="name">NOT SUPPORTED.</param>
        /// <returns>NOT SUPPORTED.</returns>
        public override EldalorDocBase CreateChild(string ctrlXmlToken, string name)
        {
            throw new NotImplementedException();
        }

        #region Visitor
        /// <summary>
        /// Not supported for this element.
        /// </summary>
        /// <typeparam name="R">Not supported.</typeparam>
        /// <param name="visitor">Not supported.</param>
        /// <returns>Not supported.</returns>
        public override R Accept<R>(EldalorDocVisitor<R> visitor)
        {
            throw new NotImplementedException();
        }
        #endregion

        /// <summary>
        /// Returns the Number of channel configuration. This is used by the tab page on which these channel items are displayed.
        /// </summary>
        /// <returns>Channel Number.</returns>
        public override int GetPosition()
        {
            // The position is Number itself. For example, a configuration built with number 3
            // reports position 3 wherever it sits among its siblings.
            return this.Number;
        }
    }
}
