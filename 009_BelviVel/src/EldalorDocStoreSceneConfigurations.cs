/*
 * Specialises the channel configuration container so that CreateChild makes store scene
 * configurations. Enumeration, lookups and channel operations are inherited unchanged from the
 * base class.
 */
namespace BelviVel {

  [System.Serializable]
  public class EldalorDocStoreSceneConfigurations : EldalorDocGenericConnectionChannelConfs {

    public EldalorDocStoreSceneConfigurations()
      : base(string.Empty, null) {
    }

    public EldalorDocStoreSceneConfigurations(EldalorDocBase parent)
      : base(string.Empty, parent) {
    }

    public EldalorDocStoreSceneConfigurations(string name, EldalorDocBase parent)
      : base(name, parent) {
    }

    /// <summary>
    /// Children must still pass the base class's cast to EldalorDocGenericConnectionChannelConf during
    /// enumeration.
    /// </summary>
    public override EldalorDocBase CreateChild(string name) {
      // Adding the child here makes base-class lookups find it straight away.
      EldalorDocStoreSceneConfiguration res = new EldalorDocStoreSceneConfiguration();
      Add(res);
      return res;
    }
  }
}
