using System;
using System.Linq;
using log4net;

namespace BelviVel {
/// <summary>
/// This class represents a ELDALOR navigator document store scene control. A store scene control can be activated in different ways.
/// So it was easier to split this control into a GUI part (this class) and an execution part (EldalorDocExecStoreScene).
/// </summary>
[Serializable]
public class EldalorDocStoreScene : EldalorDocControl {
    /// <summary>
/// This is the symbolic control name prefix which starts a store scene.
/// </summary>
public const string s_ExecStoreSceneSymCon_Prefix = "@default-knx-0 SwitchControl exec_store_scene";
    /// <summary>
/// File name prefix of a store scene's connection sheet.
/// </summary>
public const string C_PREFIX_STORE_CONNECTION_FILENAME = "store_connection_";
    //---------------------------------------------
public EldalorDocStoreScene()
    : this(string.Empty) {
}
    //---------------------------------------------
public EldalorDocStoreScene(string name)
    : this(name, null) {
}
    //---------------------------------------------
public EldalorDocStoreScene(string name, EldalorDocBase parent)
    : base(name, parent) {
        // Name is set again here, after the base constructor has run with the same value.
        Name = name;
}
    //---------------------------------------------
public override R Accept<R>(EldalorDocVisitor<R> visitor) {
    return visitor.Visit(this);
}
    //---------------------------------------------
/// <summary>
/// Because a store scene control's symconname won't change, the connection name is derived from its connection name.
/// </summary>
public override string ConnectionNameForGenericConnectionChannel {
    // Returns an empty string, never null, when ConnectionName is empty or does not split into
    // exactly two parts.
    get {
        string symCon = string.Empty;
        string storeSceneCon = ConnectionName;
        if (false == string.IsNullOrEmpty(storeSceneCon)) {
            // For example, a ConnectionName of "scene 5" yields the prefix followed by " 5".
            string execSceneSymCon = _GetSymConForStoreSceneActivation(storeSceneCon);
            if (null != execSceneSymCon) {
                symCon = execSceneSymCon;
            }
        }
        return symCon;
    }
}
    //---------------------------------------------
/// <summary>
/// Return a symbolic control name from the given storeSceneCon which can be sent to open DSL2 to execute a store scene control.
/// </summary>
public static string _GetSymConForStoreSceneActivation(string storeSceneCon) {
    string symSconToSendToDsl = null;
    // The result is null when the connection name does not contain exactly one space, and the
    // prefix is then not used.
    string storeSceneConNumber = _GetStoreSceneConNumber(storeSceneCon);
    if (null != storeSceneConNumber) {
        symSconToSendToDsl = s_ExecStoreSceneSymCon_Prefix + " " + storeSceneConNumber;
    }
    return symSconToSendToDsl;
}
    //---------------------------------------------
private static string _GetStoreSceneConNumber(string storeSceneCon) {
    string storeSceneConNumber = null;
    // storeSceneCon must not be null, because Split is called on it directly. The split uses
    // single spaces, so "a  b" gives three parts and no number.
    string[] splittedStoreSceneCon = storeSceneCon.Split(' ');
    // Requires exactly two tokens, and the second token is returned unchecked. "x 12" gives "12",
    // while "x" or "x 1 2" give null.
    if (2 == splittedStoreSceneCon.Length) {
        storeSceneConNumber = splittedStoreSceneCon[1];
    }
    return storeSceneConNumber;
}
    //---------------------------------------------
} // end of class
} // end of namespace
