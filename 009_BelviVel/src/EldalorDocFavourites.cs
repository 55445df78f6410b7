/*
 * A container for favourite controls whose name is always set to the favouritePanel default,
 * ignoring the name argument; child controls are created through EldalorDocControlGroup's shared
 * factory.
 */
using System;

namespace BelviVel
{
  [System.Serializable]
  public class EldalorDocFavourites : EldalorDocContainer
  {
    public EldalorDocFavourites() : this("", null) { }

    public EldalorDocFavourites(String name, EldalorDocBase parent)
      : base( name, parent ) 
    {
      Name = EldalorNavDocDefaultValues.favouritePanel;
    }

    public EldalorDocFavourites( EldalorDocBase parent ) 
      : this("", parent){ }

    public override EldalorDocBase CreateChild(String ctrlXmlToken, String name) 
    {
      return EldalorDocControlGroup._DefaultCreateChildControl( this, ctrlXmlToken, name ); 
    }
  }
}
