/*
 * Models a chart control with four connection slots, each with a colour string and a name.
 * TempConnections is a four-element array of connections. The name properties read and write these
 * slots, creating, renaming or clearing a connection, and UpdateTempConnections refills the slots
 * from the first children of Connections. The colour properties start from four static defaults,
 * and the Default getters keep returning those defaults after the colours are changed.
 */
namespace BelviVel
{
  using System;

  [System.Serializable]
  public class EldalorDocCsChart : EldalorDocControl
  {
    private static readonly String s_Conn_1_StrColor = "#A528A5";
    
    private static readonly String s_Conn_2_StrColor = "#00CCFF";
    
    private static readonly String s_Conn_3_StrColor = "#FF9900";
    
    private static readonly String s_Conn_4_StrColor = "#5AD75A";

    /// <summary>
    /// Returns the static default, not FirstConnStrColor, so callers can restore the starting
    /// colour after a change.
    /// </summary>
    public String FirstDefaultConnStrColor
    {
      get
      {
        return s_Conn_1_StrColor;
      }
    }

    public String SecondDefaultConnStrColor
    {
      get
      {
        return s_Conn_2_StrColor;
      }
    }

    public String ThirdDefaultConnStrColor
    {
      get
      {
        return s_Conn_3_StrColor;
      }
    }

    public String FourthDefaultConnStrColor
    {
      get
      {
        return s_Conn_4_StrColor;
      }
    }

    public string FirstConnStrColor { 
      get;
      set;
    }

    public string SecondConnStrColor {
      get;
      set;
    }
    
    public string ThirdConnStrColor {
      get;
      set;
    }
    
    public string FourthConnStrColor {
      get;
      set;
    }

    /// <summary>
    /// The getter returns an empty string when the slot is missing or null. In the setter, an empty
    /// slot gets a new EldalorDocConnection built from the value and this chart; a filled slot is
    /// cleared by a null or empty value and renamed by any other value. Example: setting "A" on an
    /// empty slot creates a connection, setting "" then nulls the slot, and the getter returns ""
    /// again.
    /// </summary>
    public string FirstConnectionName
    {
      get
      {
        if( TempConnections.Length < 1 || TempConnections[0] == null)
        {
          return string.Empty;
        }
        else
        {
          return TempConnections[0].Name;
        }
      }
      set
      {
        // Indexes slot 0 without checking the length, so TempConnections must have at least one
        // element. An empty value on an empty slot still creates a connection.
        if (TempConnections[0] == null)
        {
          TempConnections[0] = new EldalorDocConnection(value, this);
        }
        else
        {
          if (string.IsNullOrEmpty(value))
          {
            TempConnections[0] = null;
          }
          else
          {
            TempConnections[0].Name = value;  
          }
        }
      }
    }

    public string SecondConnectionName
    {
      get
      {
        if( TempConnections.Length < 2 || TempConnections[1] == null)
        {
          return string.Empty;
        }
        else
        {
          return TempConnections[1].Name;
        }
      }
      set
      {
        if (TempConnections[1] == null)
        {
          TempConnections[1] = new EldalorDocConnection(value, this);
        }
        else
        {
          if (string.IsNullOrEmpty(value))
          {
            TempConnections[1] = null;
          }
          else
          {
            TempConnections[1].Name = value;  
          }
        }
      }
    }

    public string ThirdConnectionName
    {
      get
      {
        if( TempConnections.Length < 3 || TempConnections[2] == null)
        {
          return string.Empty;
        }
        else
        {
          return TempConnections[2].Name;
        }
      }
      set
      {
        if (TempConnections[2] == null)
        {
          TempConnections[2] = new EldalorDocConnection(value, this);
        }
        else
        {
          if (string.IsNullOrEmpty(value))
          {
            TempConnections[2] = null;
          }
          else
          {
            TempConnections[2].Name = value;  
          }
        }
      }
    }

    public string FourthConnectionName
    {
      get
      {
        // Unlike the other three getters, this one requires a length of exactly 4, so any other
        // length returns an empty string.
        if( TempConnections.Length != 4 || TempConnections[3] == null)
        {
          return string.Empty;
        }
        else
        {
          return TempConnections[3].Name;
        }
      }
      set
      {
        if (TempConnections[3] == null)
        {
          TempConnections[3] = new EldalorDocConnection(value, this);
        }
        else
        {
          if (string.IsNullOrEmpty(value))
          {
            TempConnections[3] = null;  
          }
          else
          {
            TempConnections[3].Name = value;  
          }
        }
      }
    }

    /// <summary>
    /// Slots 0 to 3 back the First to Fourth name properties; the constructor allocates four null
    /// slots.
    /// </summary>
    public EldalorDocBase[] TempConnections { get; set; }

    public EldalorDocCsChart()
      : this(string.Empty
              ,null
              ,EldalorDocCsChart.s_Conn_1_StrColor
              ,EldalorDocCsChart.s_Conn_2_StrColor
              ,EldalorDocCsChart.s_Conn_3_StrColor
              ,EldalorDocCsChart.s_Conn_4_StrColor)
    {
    }

    public EldalorDocCsChart( String name
                        , EldalorDocBase parent
                        , string con1StrColor
                        , string con2StrColor
                        , string con3StrColor
                        , string con4StrColor )
      : base( name, parent )
    {
      FirstConnStrColor = con1StrColor;
      SecondConnStrColor = con2StrColor;
      ThirdConnStrColor = con3StrColor;
      FourthConnStrColor = con4StrColor;
      TempConnections = new EldalorDocBase[4];
    }

    public override R Accept<R>( EldalorDocVisitor<R> visitor )
    {
      return visitor.Visit( this );
    }

    /// <summary>
    /// Slot i takes Connections.Children[i] when there are at least i+1 children, otherwise null.
    /// Example: with two children, slots 0 and 1 hold them and slots 2 and 3 are cleared; a fifth
    /// child is never copied.
    /// </summary>
    public void UpdateTempConnections()
    {
      for(int i = 0; i < TempConnections.Length; i++)
      {
        TempConnections[i] = ( Connections.Children.Count >= i+1 ) ? Connections.Children[i] : null;
      }
    }
  }
}
