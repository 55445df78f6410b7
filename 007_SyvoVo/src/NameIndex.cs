/*
 * Holds lookup tables under one name and id, mapping string keys to document references and
 * control nodes. The constructor creates every table empty, and the setters are private, so the
 * table objects are never replaced. Callers fill the tables through the getters, which return the
 * live dictionaries. The Find methods read them without throwing on null or absent keys.
 */
using System;
using System.Collections.Generic;

internal sealed class NameIndex {
    private string _name;
    private Guid _id;
    /// <summary>
    /// Keys compare ordinally and case-sensitively, as in a default string dictionary.
    /// _lowerCaseItems serves lookups that ignore case, provided its keys are stored lowercased.
    /// </summary>
    private IDictionary<string, DocumentReference> _primaryItems;
    private IDictionary<string, DocumentReference> _lowerCaseItems;
    private IDictionary<string, DocumentReference> _secondaryItems;
    private IDictionary<string, DocumentReference> _tertiaryItems;
    private IDictionary<string, ControlNode> _groups;

    public NameIndex(string pName, Guid pId) {
        SetName(pName);
        SetId(pId);
        SetPrimaryItems(new Dictionary<string, DocumentReference>());
        SetLowerCaseItems(new Dictionary<string, DocumentReference>());
        SetSecondaryItems(new Dictionary<string, DocumentReference>());
        SetTertiaryItems(new Dictionary<string, DocumentReference>());
        SetGroups(new Dictionary<string, ControlNode>());
    }

    public string GetName() {
        return _name;
    }

    private void SetName(string value) {
        _name = value;
    }

    public Guid GetId() {
        return _id;
    }

    private void SetId(Guid value) {
        _id = value;
    }

    public IDictionary<string, DocumentReference> GetPrimaryItems() {
        return _primaryItems;
    }

    private void SetPrimaryItems(IDictionary<string, DocumentReference> value) {
        _primaryItems = value;
    }

    public IDictionary<string, DocumentReference> GetLowerCaseItems() {
        return _lowerCaseItems;
    }

    private void SetLowerCaseItems(IDictionary<string, DocumentReference> value) {
        _lowerCaseItems = value;
    }

    public IDictionary<string, DocumentReference> GetSecondaryItems() {
        return _secondaryItems;
    }

    private void SetSecondaryItems(IDictionary<string, DocumentReference> value) {
        _secondaryItems = value;
    }

    public IDictionary<string, DocumentReference> GetTertiaryItems() {
        return _tertiaryItems;
    }

    private void SetTertiaryItems(IDictionary<string, DocumentReference> value) {
        _tertiaryItems = value;
    }

    public IDictionary<string, ControlNode> GetGroups() {
        return _groups;
    }

    private void SetGroups(IDictionary<string, ControlNode> value) {
        _groups = value;
    }

    /// <summary>
    /// A null key returns null without reaching TryGetValue, which would throw
    /// ArgumentNullException. A missing key also gives null, because TryGetValue sets result to
    /// default.
    /// </summary>
    public DocumentReference FindPrimaryItem(string pKey) {
        DocumentReference result = null;
        if (pKey != null) {
            GetPrimaryItems().TryGetValue(pKey, out result);
        }
        return result;
    }

    public DocumentReference FindSecondaryItem(string pKey) {
        DocumentReference result = null;
        if (pKey != null) {
            GetSecondaryItems().TryGetValue(pKey, out result);
        }
        return result;
    }

    public DocumentReference FindTertiaryItem(string pKey) {
        DocumentReference result = null;
        if (pKey != null) {
            GetTertiaryItems().TryGetValue(pKey, out result);
        }
        return result;
    }

    public ControlNode FindGroup(string pKey) {
        ControlNode result = null;
        if (pKey != null) {
            GetGroups().TryGetValue(pKey, out result);
        }
        return result;
    }

    /// <summary>
    /// The key is lowered with the invariant culture, so "Light_A" finds an entry stored as
    /// "light_a". An entry stored with any uppercase letter can never be found here.
    /// </summary>
    internal DocumentReference FindLowerCaseItem(string pKey) {
        DocumentReference result = null;
        if (pKey != null) {
            GetLowerCaseItems().TryGetValue(pKey.ToLowerInvariant(), out result);
        }
        return result;
    }

    /// <summary>
    /// Number of symbolic connections (group addresses) in the model.
    /// </summary>
    public int GetEntryCount() {
        // Only the primary table is counted; the other tables may hold more or fewer entries.
        return GetPrimaryItems().Count;
    }
}
