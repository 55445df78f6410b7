using System;
using System.Collections.Generic;

/// <summary>
/// The template group names by generator or object type id, keyed 0 to 12, filled once when the shared instance is created.
/// </summary>
internal sealed class TemplateNames
{
  protected System.Collections.Generic.IDictionary<int, String> names = new System.Collections.Generic.Dictionary<int, String>();

  public TemplateNames()
  {
    AddName(0, "not supported");
    AddName(1, StringResources.GetString(48001705));
    AddName(2, StringResources.GetString(48001705));
    AddName(3, "German-Austrian");
    AddName(4, StringResources.GetString(48001695));
    AddName(5, StringResources.GetString(48001695));
    AddName(6, StringResources.GetString(48001705));
    AddName(7, "Italian");
    AddName(8, "Italian-Swiss");
    AddName(9, "English");
    AddName(10, "English-UK");
    AddName(11, "French");
    AddName(12, "French-Swiss");
  }

  private static readonly TemplateNames _instance = new TemplateNames();

  public static TemplateNames GetInstance()
  {
    return _instance;
  }

  public IDictionary<int, String> GetNames()
  {
    return names;
  }

  public void AddName(int id, String name)
  {
    // Dictionary.Add throws ArgumentException for an id that already exists.
    names.Add(id, name);
  }

  public String GetName(int id)
  {
    // Throws KeyNotFoundException for an unknown id; check HasName first.
    return names[id];
  }

  public bool HasName(int id)
  {
    return names.ContainsKey(id);
  }
}
