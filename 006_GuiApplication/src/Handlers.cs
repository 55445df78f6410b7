/*
 * Declares event delegate types, each passing the sender and the changed data: a location list, a
 * view state, nodes keyed by name, one location, or names.
 */
using System.Collections.Generic;

public delegate void ListChangedHandler(object sender, IList<NamedLocation> items);

public delegate void StateChangedHandler(object sender, ConverterView.ViewState state);

public delegate void DictionaryChangedHandler(object sender, IDictionary<string, DirectoryNode> items);

public delegate void EntryChangedHandler(object sender, NamedLocation entry);

public delegate void NameChangedHandler(object sender, string name);

public delegate void NamesChangedHandler(object sender, IList<string> names);
