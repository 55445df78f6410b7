using System;
using System.Collections;

namespace BelviVel
{
  /// <summary>
  /// Always starts with 16 channels, numbered 1 to 16.
  /// </summary>
  [Serializable]
  public class EldalorDocChannels : EldalorDocContainer, IEnumerable
  {
    private const int CHANNEL_NUMBER = 16;

    public EldalorDocChannels()
    {
      for (int i = 1; i <= CHANNEL_NUMBER; i++)
      {
        Add(new EldalorDocChannel(i));
      }
    }

    /// <summary>
    /// Casts each child to EldalorDocChannel, so a child of any other type throws InvalidCastException
    /// during enumeration.
    /// </summary>
    public IEnumerator GetEnumerator()
    {
      foreach (EldalorDocChannel channel in Children)
      {
        yield return channel;
      }
    }
  }
}
