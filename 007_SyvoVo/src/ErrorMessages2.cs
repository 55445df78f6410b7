using System;
using System.Collections.Generic;

/// <summary>
/// A fixed table of messages keyed 0 to 12, filled once when the shared instance is created.
/// </summary>
internal sealed class ErrorMessages2
{
  protected System.Collections.Generic.IDictionary<int, String> messages = new System.Collections.Generic.Dictionary<int, String>();

  public ErrorMessages2()
  {
    AddMessage(0, "not supported");
    AddMessage(1, StringResources.GetString(48001705));
    AddMessage(2, StringResources.GetString(48001705));
    AddMessage(3, "German-Austrian");
    AddMessage(4, StringResources.GetString(48001695));
    AddMessage(5, StringResources.GetString(48001695));
    AddMessage(6, StringResources.GetString(48001705));
    AddMessage(7, "Italian");
    AddMessage(8, "Italian-Swiss");
    AddMessage(9, "English");
    AddMessage(10, "English-UK");
    AddMessage(11, "French");
    AddMessage(12, "French-Swiss");
  }

  private static readonly ErrorMessages2 _instance = new ErrorMessages2();

  public static ErrorMessages2 GetInstance()
  {
    return _instance;
  }

  public IDictionary<int, String> GetMessages()
  {
    return messages;
  }

  public void AddMessage(int id, String message)
  {
    // Dictionary.Add throws ArgumentException for an id that already exists.
    messages.Add(id, message);
  }

  public String GetMessage(int id)
  {
    // Throws KeyNotFoundException for an unknown id; check HasMessage first.
    return messages[id];
  }

  public bool HasMessage(int id)
  {
    return messages.ContainsKey(id);
  }
}
