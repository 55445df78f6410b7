/*
 * Groups weather value elements. It creates analog, binary or placeholder children by an eType and
 * adds each one to itself. Creation from an XML token goes to a shared default helper.
 */
using System;


namespace BelviVel
{
  [Serializable]
  public class EldalorDocWeatherValues : EldalorDocContainer
  {
    public const string s_PlaceholderPrefix = "placeholder";

    public enum eType
    {
      eType_Analog = 0,
      eType_Binary,
      eType_Placeholder
    }

    public EldalorDocWeatherValues ()
    {}

    public EldalorDocWeatherValues (EldalorDocBase parent)
      :
      base ("", parent)
    {}

    /// <summary>
    /// Only the binary value receives this container as parent at construction; the analog value
    /// gets only the name and the placeholder gets neither. All three are then passed to Add. An
    /// eType outside the three members leaves createdChild null, and null is passed to Add.
    /// </summary>
    public EldalorDocBase CreateChild (string name, eType type)
    {
      EldalorDocBase createdChild = null;

      switch (type)
      {
        case eType.eType_Binary:
          createdChild = new EldalorDocWeatherBinaryValue (name, this);
          break;
        case eType.eType_Analog:
          createdChild = new EldalorDocWeatherAnalogValue (name);
          break;
        case eType.eType_Placeholder:
          createdChild = new EldalorDocWeatherPlaceholder ();
          break;
      }

      Add (createdChild);
      return createdChild;
    }

    #region EldalorDocBase_Members

    public override EldalorDocBase CreateChild (string ctrlXmlToken, string name)
    {
      return EldalorDocControlGroup._DefaultCreateChildControl (this, ctrlXmlToken, name);
    }

    /// <summary>
    /// Reads the project through the parent, so it assumes the container is attached.
    /// </summary>
    public override EldalorDocProject Project
    {
      get
      {
        return Parent.Project;
      }
    }

    #endregion
  }
}
