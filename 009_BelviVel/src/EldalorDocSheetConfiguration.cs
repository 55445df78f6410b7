/*
 * Groups a sheet's header, functions, footer and favourites, and the constructor creates each of
 * them with this object as parent. CreateEldalorDocFunctions replaces Functions with a new
 * instance and returns it. Project returns the parent only when the parent is an
 * EldalorDocProject.
 */
using System;
using log4net;

namespace BelviVel
{
  [Serializable]
  public class EldalorDocSheetConfiguration : EldalorDocContainer
  {
    public EldalorDocFunctions Functions { get; set; }
    public EldalorDocFavourites Favourites { get; set; }
    public EldalorDocHeader Header { get; set; }
    public EldalorDocFooter Footer { get; set; }

    public EldalorDocSheetConfiguration() 
    {
      CreateHeader();
      CreateEldalorDocFunctions();
      CreateFooter();
      Favourites = new EldalorDocFavourites( this );
    }

    private void CreateFooter()
    {
      // The literal "Footer" equals EldalorDocXml.tokenFooter.
      Footer = new EldalorDocFooter( "Footer", this );
    }

    private void CreateHeader()
    {
      Header = new EldalorDocHeader( this );
    }

    internal EldalorDocFunctions CreateEldalorDocFunctions()
    {
      Functions = new EldalorDocFunctions( this );
      return Functions;
    }
    
    /// <summary>
    /// Null when the parent is not a EldalorDocProject.
    /// </summary>
    public override EldalorDocProject Project 
    {
      get 
      {
        return Parent as EldalorDocProject;
      }
    }
  }
}
