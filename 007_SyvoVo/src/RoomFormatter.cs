using log4net;
using BelviVel;
using System.Globalization;

sealed class RoomFormatter : RendererBase {
    #region Attributes
    //Logger
    private static readonly ILog logger = LogManager.GetLogger(typeof(RoomFormatter));
    #endregion

    #region Constructor	

    public RoomFormatter(SheetDocumentBuilder builder)
        : base(builder) {
    }
    #endregion

    /// <summary>
    /// Returns a string that represents structure.
    /// </summary>
    /// <returns>A <see cref="System.String"/> that represents a structure.</returns>
    ///
    public override string ToString(object obj, string format, CultureInfo formatProvider) {
        // Throws InvalidCastException if handed anything other than a EldalorDocRoom.
        var doc = (EldalorDocRoom)obj;
        // The control-group counter is used only when control groups are generated and the control
        // config has no right-side list; otherwise the button counter drives the render state.
        if (context.GetSettings().GenerateControlGroups && !context.GetOptionsSource().GetSettings().HasRightSideList) {
            SetRenderState(context.GetControlGroupCounter());
        } else {
            SetRenderState(context.GetButtonCounter());
        }
        // Label and sheet name come from the context, the name from the room itself.
        string strOutput = RenderAttribute(obj, format, context.GetLabel(doc),
            doc.Name, context.GetSheetName(doc));
        return strOutput;
    }


}
