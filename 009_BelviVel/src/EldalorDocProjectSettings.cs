/*
 * Holds project-wide defaults: a font name, a placeholder site text, a default connection type and
 * a label font size, attached to a project as parent. The element is a leaf whose child, lookup,
 * visitor and position members all throw. Only Project is usable, and it returns the parent when
 * that parent is a EldalorDocProject.
 */
using System;
using BelviVel;

namespace BelviVel
{
  [Serializable]
  public class EldalorDocProjectSettings : EldalorDocBase, IHasFont
  {
    private const string DEFAULT_FONT_VALUE = "Verdana";

    public string Font
    {
      get;
      set;
    }

    public string PlaceholderSiteText
    {
      get; 
      set;
    }

    public EldalorDocConnection.eConnectionType DefaultConnectionType
    {
      get; 
      set;
    }

    public int LabelFontSize
    {
      get;
      set;
    }

    /// <summary>
    /// The default placeholder text stores line breaks as the literal characters backslash r
    /// backslash n; the Replace turns them into real CR LF pairs. LabelFontSize is left at 0.
    /// </summary>
    public EldalorDocProjectSettings (EldalorDocProject project) : base(String.Empty, project)
    {
      this.Font = DEFAULT_FONT_VALUE;
      this.PlaceholderSiteText = EldalorNavDocDefaultValues.placeholderText;
      PlaceholderSiteText = PlaceholderSiteText.Replace ("\\r\\n", "\r\n");

      DefaultConnectionType = EldalorDocConnection.eConnectionType.Symbolic;
    }

    #region EldalorDocBase
    /// <summary>
    /// Null when the parent is not a EldalorDocProject.
    /// </summary>
    public override EldalorDocProject Project
    {
      get
      {
        return this.Parent as EldalorDocProject;
      }
    }

    public override void Add (EldalorDocBase eldalorDoc)
    {
      throw new NotImplementedException ();
    }

    public override void InsertAt (int index, EldalorDocBase eldalorDoc)
    {
      throw new NotImplementedException ();
    }

    public override void Remove (EldalorDocBase eldalorDoc)
    {
      throw new NotImplementedException ();
    }

    public override void RemoveByGuid (Guid guid)
    {
      throw new NotImplementedException ();
    }

    public override EldalorDocBase FindByGuid (Guid guid)
    {
      throw new NotImplementedException ();
    }

    public override EldalorDocBase FindByName (string name)
    {
      throw new NotImplementedException ();
    }

    public override EldalorDocBase CreateChild (string name)
    {
      throw new NotImplementedException ();
    }

    public override EldalorDocBase CreateChild (string ctrlXmlToken, string name)
    {
      throw new NotImplementedException ();
    }

    public override R Accept<R> (EldalorDocVisitor<R> visitor)
    {
      throw new NotImplementedException();
    }

    public override int GetPosition ()
    {
      throw new NotImplementedException ();
    }
    #endregion
  }
}
