/*
 * Defines a serializable min/max control that passes the fixed values 7.0, 40.0, null and true to
 * its base constructor and has one static default value colour. The constructor stores that colour
 * as ValueColor and GetDefaultValueColor returns the same value, so the initial and default
 * colours agree. Accept sends visitors to their EldalorDocBasicRefValue overload.
 */
using System;

namespace BelviVel
{
  [Serializable]
  public class EldalorDocBasicRefValue : EldalorDocControlWithMinMaxValue
  {
    private static System.Drawing.Color s_DefaultValueColor 
        = System.Drawing.ColorTranslator.FromHtml( "#CA5826" );
    public EldalorDocBasicRefValue() : this("") {}
    
    public EldalorDocBasicRefValue( String name) : base( name
                                                   , 7.0
                                                   , 40.0
                                                   , null
                                                   , true )
    {
      ValueColor      = ToColorString( s_DefaultValueColor );
    }
    public override R Accept<R>( EldalorDocVisitor<R> visitor )
    {
      return visitor.Visit( this );
    }

    public override System.Drawing.Color GetDefaultValueColor()
    {
      return s_DefaultValueColor;
    }
  }
}
