/*
 * Defines a min/max-value control that starts with a range of 7 to 40, a symmetric offset size of
 * 3, a step size of 1 and a default value color. CopySettings carries the base settings plus the
 * step and offset sizes, but only between instances of this type.
 */
using System;


namespace BelviVel
{
  [Serializable]
  public class EldalorDocBasicRefValueOffset : EldalorDocControlWithMinMaxValue
  {
    /// <summary>
    /// Parsed once for the type. The constructor stores its string form in ValueColor and
    /// GetDefaultValueColor returns the same Color, so the two agree unless this static field is
    /// reassigned.
    /// </summary>
    private static System.Drawing.Color s_DefaultValueColor = System.Drawing.ColorTranslator.FromHtml ("#CA5826");

    private int m_SymmetricOffsetSize;
    private double m_StepSize;

    public EldalorDocBasicRefValueOffset ()
      : this ("")
    {}

    /// <summary>
    /// The parent is passed as null, so a new instance starts detached from any container.
    /// </summary>
    public EldalorDocBasicRefValueOffset (string name)
      : base (name, 7, 40, null, true)
    {
      SymmetricOffsetSize = 3;
      StepSize = 1;

      ValueColor = EldalorDocControl.ToColorString (s_DefaultValueColor);
    }

    public override void CopySettings (EldalorDocControl sourceControl)
    {
      // Settings are copied only from another EldalorDocBasicRefValueOffset; any other source type
      // leaves this control unchanged, including the base settings.
      var basicRefValueOffset = sourceControl as EldalorDocBasicRefValueOffset;
      if (basicRefValueOffset != null)
      {
        base.CopySettings (sourceControl);
        StepSize = basicRefValueOffset.StepSize;
        SymmetricOffsetSize = basicRefValueOffset.SymmetricOffsetSize;
      }
    }

    public int SymmetricOffsetSize
    {
      get { return m_SymmetricOffsetSize; }
      set { m_SymmetricOffsetSize = value; }
    }

    public double StepSize
    {
      get { return m_StepSize; }
      set { m_StepSize = value; }
    }

    #region EldalorDocVisitable_Members

    public override R Accept<R> (EldalorDocVisitor<R> visitor)
    {
      return visitor.Visit (this);
    }

    #endregion

    public override System.Drawing.Color GetDefaultValueColor()
    {
      return s_DefaultValueColor;
    }
  }
}
