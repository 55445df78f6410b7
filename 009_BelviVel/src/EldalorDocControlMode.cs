/*
 * A binary control for a mode selection, with the display states "active" and "inactive" and with
 * a mode type, an evaluation type and a KNX flag, all kept as strings. The static constructor
 * fills s_Types with the mode type tokens, and the instance constructor sets the defaults.
 * CopySettings and Accept connect the control to settings copying and to visitor dispatch.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace BelviVel
{
  [Serializable]
  public class EldalorDocControlMode : EldalorDocBinaryControl
  {
    #region Members
    private static readonly String s_CtrlDisplayStateActive = "active";
    private static readonly String s_CtrlDisplayStateInactive = "inactive";
    /// <summary>
    /// The static constructor fills this set once with comfort, standby, night and antifreeze. The
    /// eberle and knx tokens are not in it.
    /// </summary>
    public static readonly HashSet<String> s_Types = new HashSet<String>();
    public static readonly String s_TypeComfort = "comfort";
    public static readonly String s_TypeStandby = "standby";
    public static readonly String s_TypeNight = "night";
    public static readonly String s_TypeAntifreeze = "antifreeze";
    public static readonly String s_TypeEberle = "eberle";
    public static readonly String s_TypeKnx = "knx";
    private static Color s_DefaultValueColor = Color.White;

    static EldalorDocControlMode(){
      s_Types.Add( s_TypeComfort );
      s_Types.Add( s_TypeStandby );
      s_Types.Add( s_TypeNight );
      s_Types.Add( s_TypeAntifreeze );
    }
    /// <summary>
    /// Holds the text token from EldalorDocXml, "true" or "false", rather than a bool. The
    /// constructor sets it to tokenFalse.
    /// </summary>
    public String UseKnxStandard{ get; set; }
    private String m_ControlModeType;
    public String ControlModeType 
    {
      get {
        return m_ControlModeType;
      }
      set {
        m_ControlModeType = value;
      }
    }
    public String EvaluationType { get; set; }
    #endregion

    public EldalorDocControlMode() : this("") {}
    
    public EldalorDocControlMode( String name) : base( name
                                                 , s_CtrlDisplayStateActive
                                                 , s_CtrlDisplayStateInactive
                                                 , null)
    {
      UseKnxStandard     = EldalorDocXml.tokenFalse;
      ControlModeType    = s_TypeComfort;
      EvaluationType     = s_TypeEberle;
      // ColorOne and ColorZero both get the same white default, so until one is changed the two
      // states differ only by their labels.
      ColorOne = ToColorString( s_DefaultValueColor );
      ColorZero = ToColorString(s_DefaultValueColor);
      LabelOne = EldalorNavDocDefaultValues.controlModeActive;
      LabelZero = EldalorNavDocDefaultValues.controlModeInactive;
    }

    /// <summary>
    /// Copies only when the source is also a EldalorDocControlMode. For any other type nothing is
    /// copied, not even the base settings.
    /// </summary>
    public override void CopySettings(EldalorDocControl sourceControl)
    {
      EldalorDocControlMode sourceCtrl = sourceControl as EldalorDocControlMode;
      if (sourceCtrl != null)
      {
        // Copies the base settings first, then the three mode-specific strings on top of them.
        base.CopySettings(sourceControl);
        UseKnxStandard  = sourceCtrl.UseKnxStandard;
        ControlModeType = sourceCtrl.ControlModeType;
        EvaluationType  = sourceCtrl.EvaluationType;
      }
    }

    public override R Accept<R>( EldalorDocVisitor<R> visitor )
    {
      return visitor.Visit( this );
    }
  }
}
