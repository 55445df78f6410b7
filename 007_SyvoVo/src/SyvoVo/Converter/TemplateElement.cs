using SyvoVo.Converter.Generators;
using BelviVel;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Linq;

namespace SyvoVo.Converter
{
    /// <summary>
    /// Defines a template element.
    /// </summary>
    [Serializable]
    public class TemplateElement
    {
        public const string s_TemplateLabelButton = "TemplateLabelButton";

        public const string s_TemplateChangeTabPanelPort = "TemplateChangeTabPanelPort";

        public const string s_TemplateTabPanel = "TemplateTabPanel";

        public const string s_TemplatePosition = "TemplatePosition";

        public const string s_TemplateImageControl = "TemplateImageControl";

        public const string s_TemplateEmbeddedUrlControl = "TemplateEmbeddedUrlControl";

        public const string s_Attrib_Target = "Target";

        public const string s_Attrib_TargetPort = "TargetPort";

        public const string s_Attrib_ActionTemplate = "ActionTemplate";

        public const string s_Attrib_ActionArg0 = "ActionArg0";

        public const string s_Attrib_ActionArg1 = "ActionArg1";

        public const string s_Attrib_Url = "Url";

        public const string s_Attrib_UpdateIntervalInMillis = "UpdateIntervalInMillis";

        public const string s_Attrib_AddTimestamp = "AddTimestamp";

        public const string s_Attrib_TimestampSeparator = "TimestampSeparator";

        public const string s_Attrib_Value_RadioButton = "radioButton";


        /// <summary>
        /// Default Constrcutor.
        /// </summary>
        public TemplateElement()
        {
            // Sets the defaults that attributes from XML then overwrite.
            this.Ctor();
        } // Constructor


        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="child">Reference to the LINQ template element.</param>
        public TemplateElement(XElement child)
        {
            this.Ctor();

            Type thisType = this.GetType();
            // The element name itself is the template name, e.g. <TemplateLabelButton .../> gives
            // "TemplateLabelButton".
            this.TemplateName = child.Name.LocalName;

            PropertyInfo liT;
            foreach (XAttribute a in child.Attributes())
            {
                if (a.Name.LocalName == "Identifier")
                {
                    this.Identifier = a.Value;
                }
                else
                {
                    // Property lookup is case-sensitive and public only. Every matched property
                    // here is a string; an attribute naming a non-string property such as InPort,
                    // AttribValues or Children makes SetValue throw, which aborts the whole
                    // configuration load.
                    liT = thisType.GetProperty(a.Name.LocalName);
                    if (liT != null)
                    {
                        liT.SetValue(this, a.Value, null);
                    }
                    else
                    {
                        // Add throws on a duplicate key, but XML does not allow repeated attribute
                        // names on one element, so each name arrives once.
                        this.AttribValues.Add(a.Name.LocalName, a.Value);
                    } // if
                } // if
            } // foreach

            // Setting a SelectionGroup in XML always switches the type to radio button, overriding
            // any SelectionGroupType attribute given alongside it.
            if (!string.IsNullOrEmpty(this.SelectionGroup))
            {
                this.SelectionGroupType = "RadioButton";
            } // if
        } // Constructor


        /// <summary>
        /// Gets or sets the control identifier.
        /// </summary>
        public string Identifier
        {
            get;
            set;
        } // Identifier


        /// <summary>
        /// Gets or sets the template name.
        /// </summary>
        public string TemplateName
        {
            get;
            set;
        } // TemplateName


        /// <summary>
        /// Gets or sets the flag indicating whether the Template ist Port related.
        /// </summary>
        public bool InPort
        {
            get;
            set;
        } // InPort


        /// <summary>
        /// Gets or sets the Port name if it is defined.
        /// </summary>
        public string PortName
        {
            get;
            set;
        } // PortName


        /// <summary>
        /// Gets or sets the X position.
        /// </summary>
        public string X
        {
            get;
            set;
        } // X


        /// <summary>
        /// Gets or sets the Y position.
        /// </summary>
        public string Y
        {
            get;
            set;
        } // Y


        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        public string W
        {
            get;
            set;
        } // W


        /// <summary>
        /// Gets or sets the height.
        /// </summary>
        public string H
        {
            get;
            set;
        } // H


        /// <summary>
        /// Gets or sets the marging left.
        /// </summary>
        public string MarginLeft
        {
            get;
            set;
        } // MarginLeft


        /// <summary>
        /// Gets or sets the marging right.
        /// </summary>
        public string MarginRight
        {
            get;
            set;
        } // MarginRight


        /// <summary>
        /// Gets or sets the marging top.
        /// </summary>
        public string MarginTop
        {
            get;
            set;
        } // MarginTop


        /// <summary>
        /// Gets or sets the marging bottom.
        /// </summary>
        public string MarginBottom
        {
            get;
            set;
        } // MarginBottom


        /// <summary>
        /// Gets or sets the layout handler. 
        /// </summary>
        public string LayoutHandler
        {
            get;
            set;
        } // LayoutHandler


        /// <summary>
        /// Gets or sets the Label to show.
        /// </summary>
        public string Label
        {
            get;
            set;
        } // Label


        /// <summary>
        /// Gets or sets the selection group type.
        /// </summary>
        public string SelectionGroupType
        {
            get;
            set;
        } // SelectionGroupType


        /// <summary>
        /// Gets or sets the selection group.
        /// </summary>
        public string SelectionGroup
        {
            get;
            set;
        } // SelectionGroup


        /// <summary>
        /// Gets or sets the load state.
        /// </summary>
        public string LoadState
        {
            get;
            set;
        } // LoadState


        /// <summary>
        /// Gets or sets the Font.
        /// </summary>
        public string Font
        {
            get;
            set;
        } // Font


        /// <summary>
        /// Gets or sets the label font size.
        /// </summary>
        public string LabelFontSize
        {
            get;
            set;
        } // LabelFontSize


        /// <summary>
        /// Gets or sets the NormalBackground.
        /// </summary>
        public string NormalBackground
        {
            get;
            set;
        } // NormalBackground


        /// <summary>
        /// Gets or sets the SelectedBackground.
        /// </summary>
        public string SelectedBackground
        {
            get;
            set;
        } // SelectedBackground


        /// <summary>
        /// Gets or sets the color if an image is not availbale.
        /// </summary>
        public string BgHexColor
        {
            get;
            set;
        } // BgHexColor


        /// <summary>
        /// Gets or sets the alpha value for fading.
        /// </summary>
        public string BgAlpha
        {
            get;
            set;
        } // BgAlpha


        /// <summary>
        /// Gets or sets a special Element.
        /// </summary>
        public string Element
        {
            get;

            set;
        } // Element


        /// <summary>
        /// Gets or sets a flag stating whether the sub elemnts sould be inserted here!
        /// </summary>
        public string InsertElements
        {
            get;

            set;
        } // InsertElements


        /// <summary>
        /// Gets or sets a flag stating whether the element's label shoud be from the element.
        /// </summary>
        public string LabelFromElement
        {
            get;

            set;
        } // LabelFromElement


        /// <summary>
        /// Gets or sets all other attributes
        /// </summary>
        public Dictionary<string, object> AttribValues
        {
            // Values are typed object because UseValuesFrom stores non-string values such as the
            // update interval.
            get;
            set;
        } // AttribValue


        /// <summary>
        /// Gets or sets the (sub) child elements.
        /// </summary>
        public IList<object> Children
        {
            get;
            set;
        } // Children


        /// <summary>
        /// Set the backgrounds depening on the icon size. 
        /// </summary>
        /// <param name="buttonPath">The button path ('../Common/Generic/')</param>
        public void SetBackgrounds(string buttonPath)
        {
            int width = 0;
            if (Int32.TryParse(this.W, out width))
            {
                string addPath = this.GetIconPath(width);
                if (string.IsNullOrEmpty(this.NormalBackground))
                {
                    this.NormalBackground = buttonPath + "Icons/" + addPath + "icon_home.svg";
                } // if

                if (string.IsNullOrEmpty(this.SelectedBackground))
                {
                    this.SelectedBackground = buttonPath + "Icons/" + addPath + "icon_home_selected.svg";
                } // if
            } // if
        } // SetBackgrounds


        /// <summary>
        /// Chooses the icon folder by width band: below 2540 gives Size_1, below 8096 Size_2, below
        /// 19208 Size_28, otherwise Size_57; e.g. 5000 gives Size_2.
        /// </summary>
        private string GetIconPath(int value)
        {
            string path = "Size_57/";
            if (value < 2540)
            {
                path = "Size_1/";
            }
            else if (value < 8096)
            {
                path = "Size_2/";
            }
            else if (value < 19208)
            {
                path = "Size_28/";
            } // fi

            return path;
        } // GetIconPath


        /// <summary>
        /// Initializes the instance.
        /// </summary>
        private void Ctor()
        {
            this.InPort = false;

            this.AttribValues = new Dictionary<string, object>();
            this.Children = new List<object>();

            this.LayoutHandler = "StaticPositionLayoutHandler";

            // Geometry and margins are kept as text; "0" is the default so SetBackgrounds can
            // always parse W unless XML overwrites it.
            this.X = this.Y = this.W = this.H = "0";

            this.MarginLeft = this.MarginRight = this.MarginTop = this.MarginBottom = "0";

            this.LoadState = "Destroyed";

            this.Label = string.Empty;

            this.SelectionGroupType = "Checkbox";
            this.SelectionGroup = null;

            this.Font = string.Empty;
            this.LabelFontSize = string.Empty;

            this.NormalBackground = string.Empty;
            this.SelectedBackground = string.Empty;
            this.BgHexColor = "FFFFFF";
            this.BgAlpha = "0";
        } // Ctor


        /// <summary>
        /// Does a deep copy of this element.
        /// </summary>
        /// <returns>The copy of this class instance.</returns>
        public TemplateElement Clone()
        {
            // MemberwiseClone copies every string property; only the dictionary and the child list
            // need fresh instances.
            TemplateElement te = (TemplateElement)this.MemberwiseClone();

            // The dictionary copy is shallow, so mutable values inside it stay shared with the
            // source.
            te.AttribValues = (this.AttribValues != null) ? new Dictionary<string, object>(this.AttribValues) : null;

            if (this.Children != null)
            {
                te.Children = new List<object>();
                foreach (object child in this.Children)
                {
                    TemplateElement childElement = child as TemplateElement;
                    // Nested TemplateElements are cloned recursively; any other child object is
                    // shared between copy and source.
                    te.Children.Add((childElement != null) ? childElement.Clone() : child);
                } // foreach
            } // if

            return te;
        } // Clone


        /// <summary>
        /// Uses the control's data to set current values.
        /// </summary>
        /// <param name="control">The control this template is build on.</param>
        public void UseValuesFrom(Object control)
        {
            // Controls of any other type leave the template unchanged.
            if (control is EldalorDocEmbeddedUrlControl)
            {
                this.InitFromEldalorDocEmbeddedUrlControl(control as EldalorDocEmbeddedUrlControl);
            } // if
        } // UseValuesFrom


        private void InitFromEldalorDocEmbeddedUrlControl(EldalorDocEmbeddedUrlControl ctrl)
        {
            // For a URL control the Url goes into AttribValues; for an image control it becomes
            // the background instead. Other types change nothing.
            if (ctrl.Type == EldalorDocEmbeddedUrlControl.eType.EMBEDDED_URL)
            {
                this.TemplateName = "TemplateEmbeddedUrlControl";
                this.AttribValues["Url"] = ctrl.Url;
            }
            else if (ctrl.Type == EldalorDocEmbeddedUrlControl.eType.DYNAMIC_IMAGE)
            {
                this.TemplateName = TemplateElement.s_TemplateImageControl;
                this.NormalBackground = ctrl.Url;

                this.AttribValues[TemplateElement.s_Attrib_UpdateIntervalInMillis] = ctrl.UpdateIntervalInMillis;
                this.AttribValues[TemplateElement.s_Attrib_AddTimestamp] = ctrl.AddTimestamp;
                this.AttribValues[TemplateElement.s_Attrib_TimestampSeparator] = ctrl.TimestampSeparator;
            } // if
        } // InitFromEldalorDocEmbeddedUrlControl
    } // class TemplateElement
} // namespace SyvoVo.Converter
