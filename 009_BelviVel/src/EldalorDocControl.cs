using System;
using System.Drawing;
using System.Collections.Generic;
using log4net;

namespace BelviVel
{
    /// <summary>
    /// Control bound to bus connections; also holds runtime channel maps that are rebuilt outside
    /// persistence.
    /// </summary>
    [Serializable]
    public class EldalorDocControl : EldalorDocControlBase, IHasConnections
    {
        #region public setup

        public const string RUNTIME_CHN_CON_TIMESWITCH_PROP_NAME = "RuntimeChannelConnections_TimeSwitch";
        public const string RUNTIME_CHN_CON_STORESCENE_PROP_NAME =  "RuntimeChannelConnections_StoreScene";

        /// <summary>
        /// Attribute names under which a control's connection, font and label font size are handed
        /// to the converter's templates.
        /// </summary>
        public const string C_TAG_CONNECTION = "connection";
        public const string C_TAG_FONT = "font";
        public const string C_TAG_LABEL_FONT_SIZE = "labelFontSize";

        #endregion

        #region members

        // In order to write defaults
        private static System.Drawing.Color s_DefaultValueColor = System.Drawing.Color.White;

        #endregion

        #region IsDynamic property

        /// <summary>
        /// Takes into account if channel connections are used. 
        /// </summary>
        public bool IsConnected
        {
            get
            {
                bool isConnected = false;

                foreach (var item in Connections.Children)
                {
                    if (item != null && !(String.IsNullOrEmpty(item.Name)))
                    {
                        // In direct mode, a control counts as connected only if some named
                        // connection passes IsValid. Otherwise any named connection is enough.
                        if(Connections.UsesDirectConnections())
                        {
                            // Throws if Connections holds a child that is not a
                            // EldalorDocKnxGaConnection while direct connections are in use.
                            isConnected = (item as EldalorDocKnxGaConnection).IsValid();
                            if (!isConnected)
                                continue;
                            break;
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

        #endregion

		#region properties

        /// <summary>
        /// Link to a group address containing all connections of a Control instead of an individual GA.
		/// All connections are aggregated if multiple connections are set up.
		/// Can be ignored if the button uses individual GAs.
        /// </summary>
        public EldalorDocConnections Connections { get; set; }

        public System.Collections.Generic.IDictionary<string, int> RuntimeChannelConnections_TimeSwitch { get; private set; }
        public System.Collections.Generic.IDictionary<string, int> RuntimeChannelConnections_StoreScene { get; private set; }
        public System.Collections.Generic.HashSet<string> RuntimeSet_StatusSite { get; private set; }
        public System.Collections.Generic.HashSet<string> RuntimeSet_CentralSite { get; private set; }
 
        /// <summary>
		/// Compatiblity to older versions (before connection was a EldalorDocConnections object)
        /// Only member of this structure instead of the "real" connection.
		/// Should get/set the name of the first element in Connections.Children if
		/// connection is individual GAs
		/// If not, "" is returned if it is resetted with another reference it's name should probaply be put into Connections.
        /// </summary>
        public string ConnectionName
        {
            get
            {
                string name = "";

                // Returns "" when there are no connections, so callers never receive null from an
                // empty list.
                if (Connections.Children.Count > 0 && Connections.Children[0] != null)
                {
                    name = Connections.Children[0].Name;
                }

                return name;
            }
            set
            {
                // Creating the first connection on set keeps ConnectionName and Children[0] in
                // sync.
                if (Connections.Children.Count == 0)
                {
                    Connections.Add(new EldalorDocConnection(value, this));
                }
                else
                {
                    Connections.Children[0].Name = value;
                }
            }
        }
        
        public virtual string ConnectionNameForGenericConnectionChannel
        {
            get { return ConnectionName; }
        }

        public int ValueFontSize { get; set; }

        /// <summary>
        /// To force equal height of all controls within one group in 4u ctrl size.
        /// Default height for all controls in 4 unit width group when Force4uHeightForAllInGroup == true: 151
        /// </summary>
        public bool Force4uHeightForAllInGroup { get; set; }

        /// <summary>
        /// If TRUE, the slider is directly activated for e.g. dimming and blind control when using ML13 operation (no tapping needed)
        /// </summary>
        public bool RequestSliderActivation { get; set; }

        /// <summary>
        /// Backed by the label block built in Init; a null block throws.
        /// </summary>
        public string TextColor
        {
            get
            {
                return m_CommonLabelTextBlock.Color;
            }
            set
            {
                m_CommonLabelTextBlock.Color = value;
            }
        }

        private EldalorDocTextBlock m_CommonLabelTextBlock;

        #endregion

        #region constructor

        public EldalorDocControl(string name, EldalorDocBase parent)
            : base(name, parent)
        {
            Connections = new EldalorDocConnections(this);
            Init();
        }

        #endregion

        private void Init()
        {
            // Sorted by the number after the first space in the key, via
            // RuntimeChannelConnectionComparer.
            RuntimeChannelConnections_TimeSwitch = new System.Collections.Generic.SortedDictionary<string, int>(RuntimeChannelConnectionComparer.Instance);
            RuntimeChannelConnections_StoreScene = new System.Collections.Generic.SortedDictionary<string, int>(RuntimeChannelConnectionComparer.Instance);
            RuntimeSet_StatusSite = new HashSet<string>();
            RuntimeSet_CentralSite = new HashSet<string>();

            // Init must run after the base constructor has created CtrlDisplayStates. This
            // "common" state is the one later FindByName lookups return.
            var commonDisplaystate = CtrlDisplayStates.CreateChild(EldalorDocControlBase.s_CtrlDisplayStateCommon) as EldalorDocCtrlDisplayState;
            var labelElement = commonDisplaystate.CreateChild(s_CtrlDisplayElementLabel) as EldalorDocCtrlDisplayElement;
            m_CommonLabelTextBlock = labelElement.CreateChild("", typeof(EldalorDocTextBlock).Name) as EldalorDocTextBlock;

            ValueFontSize = 16;
            Force4uHeightForAllInGroup = false;
            RequestSliderActivation = true;
        }

        public void ClearRuntimeChannelConnections()
        {
            RuntimeChannelConnections_TimeSwitch.Clear();
            RuntimeChannelConnections_StoreScene.Clear();
        }


        public void ClearRuntimeSets()
        {
            RuntimeSet_StatusSite.Clear();
            RuntimeSet_CentralSite.Clear();
        }

        ///<summary>
        ///Returnes the string representation of the color in #XxXxXx. Is used for conversion
        ///into EldalorDoc structure.
        ///</summary>
        ///<param name="color">The color which will be converted.</param>
        public static string ToColorString(Color color)
        {
            // Alpha is dropped. For example, Color.FromArgb(128, 255, 0, 16) gives "#FF0010".
            return String.Format("#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
        }

        ///<summary>
        ///Returns the Color representation of the color string. Is used for the conversion back 
        ///from the EldalorDoc structure. Format #XxXxXx is required.
        ///</summary>
        ///<param name="color">The color string which will be converted.</param>
        public static Color ToColor(string color)
        {
            // Also accepts named colors such as "White". A malformed string throws.
            return System.Drawing.ColorTranslator.FromHtml(color);
        }

        /// <summary>
        /// Intendend for color default handling. The value color
        /// of the color property grid editor has difficulties
        /// Using a default Color (ex. set color in c_tor) there is
        /// always a contrast between two adjacent controls.
        /// description text.
        /// </summary>
        public virtual Color GetDefaultValueColor()
        {
            return s_DefaultValueColor;
        }

        #region IHasChannelConnections members

        public System.Collections.IEnumerable GetEldalorDocConnections()
        {
            foreach(EldalorDocConnection item in Connections.Children)
            {
                if (item != null)
                {
                        yield return item;
                }
            }
        }

        public bool HasConnectionsWithNames(HashSet<string> connectionNames)
        {
            bool hasConnectionsWithNames = false;

            if (connectionNames != null && connectionNames.Count > 0)
            {
                if (Connections.UsesDirectConnections())
                {
                    // Direct mode: every requested name must be among the connection names. Empty
                    // or null sets always give false.
                    hasConnectionsWithNames = connectionNames.IsSubsetOf(Connections.GetConnectionNamesSet());
                }
                else if (connectionNames.Count == 1 && connectionNames.Contains(ConnectionName))
                {
                    hasConnectionsWithNames = true;
                }
            }
            return hasConnectionsWithNames;
        }

        #endregion

        public virtual void CopySettings(EldalorDocControl sourceControl)
        {
            this.Font = sourceControl.Font;
            this.LabelFontSize = sourceControl.LabelFontSize;
            // Copies the colour only; the label block itself stays this control's own.
            this.TextColor = sourceControl.TextColor; 
            this.ValueFontSize = sourceControl.ValueFontSize;
        }

        [Serializable]
        public sealed class RuntimeChannelConnectionComparer : IComparer<string>
        {
            private static readonly RuntimeChannelConnectionComparer s_Instance = new RuntimeChannelConnectionComparer();

            private RuntimeChannelConnectionComparer() { }

            public static RuntimeChannelConnectionComparer Instance
            {
                get { return s_Instance; }
            }

            /// <summary>
            /// Keys are expected to look like "&lt;text&gt; &lt;int&gt;": "Ch 10" sorts after "Ch
            /// 2" (10 − 2 = 8 &gt; 0). A key without a space returns −1 in both directions, so the
            /// order is inconsistent. A non-numeric second part throws FormatException.
            /// </summary>
            public int Compare(string x, string y)
            {
                string[] xParts = x.Split(' ');
                string[] yParts = y.Split(' ');

                if (xParts.Length < 2 || yParts.Length < 2)
                {
                    return -1;
                }

                // Subtraction can overflow for values of opposite sign near int limits and give
                // the wrong sign.
                return Convert.ToInt32(xParts[1]) - Convert.ToInt32(yParts[1]);
            }
        }
    }
}
