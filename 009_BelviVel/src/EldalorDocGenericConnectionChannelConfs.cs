/*
 * Answers lookups over a container of connection channel configurations, keyed by connection
 * strings. Every query walks the children through GetEnumerator. Some queries match a
 * configuration's own Connection. Others ask each configuration for a channel bound to a
 * controller connection, and return the first hit, every hit, or configuration–channel pairs. The
 * mutators forward clear and activate requests to the matching configurations. OccupyChannelIfFree
 * chains a lookup by connection with a lookup by channel number before it assigns.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace BelviVel {

  /// <summary>
  /// Holds generic connection channel configurations. Enumeration casts every child to
  /// EldalorDocGenericConnectionChannelConf, so every child must be one.
  /// </summary>
  [Serializable]
  public class EldalorDocGenericConnectionChannelConfs : EldalorDocContainer, IEnumerable {

    public EldalorDocGenericConnectionChannelConfs()
      : this(string.Empty, null) {
    }

    public EldalorDocGenericConnectionChannelConfs(EldalorDocBase parent)
      : this(string.Empty, parent) {
    }

    public EldalorDocGenericConnectionChannelConfs(string name, EldalorDocBase parent)
      : base(name, parent) {
    }

    /// <summary>
    /// Children are yielded in the container's own order, and that order decides which match the
    /// first-match methods return.
    /// </summary>
    public IEnumerator GetEnumerator() {
      foreach (EldalorDocGenericConnectionChannelConf conf in Children) {
        yield return conf;
      }
    }

    public EldalorDocGenericConnectionChannelConf GetGenericConnectionChannelConfByConnectionName(string connection) {
      // A null or empty connection skips the search and gives null, even when some configuration
      // has an empty Connection.
      if (!string.IsNullOrEmpty(connection)) {
        foreach (EldalorDocGenericConnectionChannelConf conf in this) {
          // String == is an ordinal, case-sensitive comparison.
          if (conf.Connection == connection) {
            return conf;
          }
        }
      }
      return null;
    }

    public EldalorDocGenericConnectionChannelConf GetFirstGenericConnectionChannelConfByCtrlConnectionName(string connection) {
      EldalorDocGenericConnectionChannelConf result = null;
      // Same test as GetGenericConnectionChannelConfsByCtrlConnectionName, but it stops at the
      // first configuration that reports a channel.
      if (!string.IsNullOrEmpty(connection)) {
        foreach (EldalorDocGenericConnectionChannelConf conf in this) {
          if (conf.GetChannelByConnectionName(connection) != null) {
            result = conf;
            break;
          }
        }
      }
      return result;
    }

    public IList<EldalorDocGenericConnectionChannelConf> GetGenericConnectionChannelConfsByCtrlConnectionName(string connection) {
      IList<EldalorDocGenericConnectionChannelConf> result = new List<EldalorDocGenericConnectionChannelConf>();
      if (!string.IsNullOrEmpty(connection)) {
        foreach (EldalorDocGenericConnectionChannelConf conf in this) {
          if (conf.GetChannelByConnectionName(connection) != null) {
            result.Add(conf);
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Both out parameters are assigned on every path: inside the loop on a hit, otherwise null at
    /// the end, with false returned.
    /// </summary>
    public bool GetFirstGenericConnectionChannelByCtrlConnectionName(string connection, out EldalorDocGenericConnectionChannelConf conf, out EldalorDocChannel channel) {
      bool result = false;
      if (!string.IsNullOrEmpty(connection)) {
        foreach (EldalorDocGenericConnectionChannelConf cfg in this) {
          // Channel is overwritten on each iteration, so after a hit it holds exactly the channel
          // that matched.
          channel = cfg.GetChannelByConnectionName(connection);
          if (channel != null) {
            conf = cfg;
            result = true;
            return result;
          }
        }
      }

      conf = null;
      channel = null;
      return result;
    }

    /// <summary>
    /// Each configuration adds at most one pair, because it is asked for a channel only once. A
    /// null or empty connection gives an empty list rather than null.
    /// </summary>
    public IList<KeyValuePair<EldalorDocGenericConnectionChannelConf, EldalorDocChannel>> GetGenericConnectionChannelsByCtrlConnectionName(string connection) {
      IList<KeyValuePair<EldalorDocGenericConnectionChannelConf, EldalorDocChannel>> list =
        new List<KeyValuePair<EldalorDocGenericConnectionChannelConf, EldalorDocChannel>>();
      if (!string.IsNullOrEmpty(connection)) {
        foreach (EldalorDocGenericConnectionChannelConf conf in this) {
          EldalorDocChannel channel = conf.GetChannelByConnectionName(connection);
          if (channel != null) {
            list.Add(new KeyValuePair<EldalorDocGenericConnectionChannelConf, EldalorDocChannel>(conf, channel));
          }
        }
      }
      return list;
    }

    /// <summary>
    /// This method has no null-or-empty guard, so an empty connection can match a configuration
    /// whose Connection is empty. When nothing matches it returns string.Empty instead of null.
    /// </summary>
    public string GetGenericConnectionChannelConfNameByConnectionName(string connection) {
      foreach (EldalorDocGenericConnectionChannelConf conf in this) {
        if (conf.Connection == connection) {
          return conf.Name;
        }
      }
      return string.Empty;
    }

    /// <summary>
    /// Forwards to every configuration without checking its Connection.
    /// </summary>
    public void ClearChannelsByConnection(string symConnection) {
      foreach (EldalorDocGenericConnectionChannelConf conf in this) {
        conf.ClearChannels(symConnection);
      }
    }

    public void ClearChannelsByConnection(string genericConfConnection, string symConnection) {
      foreach (EldalorDocGenericConnectionChannelConf conf in this) {
        // Several configurations may share a Connection, and each matching one is cleared.
        if (conf.Connection == genericConfConnection) {
          conf.ClearChannels(symConnection);
        }
      }
    }

    public void ActivateChannelByConnection(string genericConfConnection, string symConnection, bool isActive) {
      foreach (EldalorDocGenericConnectionChannelConf conf in this) {
        // Every configuration whose Connection matches is updated, not just the first.
        if (conf.Connection == genericConfConnection) {
          conf.ActivateChannel(symConnection, isActive);
        }
      }
    }

    /// <summary>
    /// The new default configuration is added to this container before it is returned, so
    /// enumeration and lookups see it at once.
    /// </summary>
    public override EldalorDocBase CreateChild(string name) {
      EldalorDocGenericConnectionChannelConf res = new EldalorDocGenericConnectionChannelConf();
      Add(res);
      return res;
    }

    /// <summary>
    /// Assigns only a channel reporting IsFree. A missing or occupied channel is left unchanged,
    /// and the result is false.
    /// </summary>
    public bool OccupyChannelIfFree(string genericConnection, int channelNumber, string ctrlSymConnection) {
      bool occupied = false;
      EldalorDocGenericConnectionChannelConf conf = GetGenericConnectionChannelConfByConnectionName(genericConnection);
      if (conf != null) {
        EldalorDocChannel channel = conf.GetChannelByNumber(channelNumber);
        // The null check comes first, so IsFree is read only on a channel that exists.
        if (channel != null && channel.IsFree) {
          channel.ConnectionName = ctrlSymConnection;
          occupied = true;
        }
      }
      return occupied;
    }
  }
}
