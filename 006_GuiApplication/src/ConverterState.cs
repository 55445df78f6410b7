using SyvoVo.Converter;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Holds the current state of the conversion dialog
/// </summary>
public sealed class ConverterState
{
    #region Properties
    private IList<NamedLocation> entries;
    private IList<NamedLocation> candidates;
    private IDictionary<string, DirectoryNode> entryLookup;
    private string sourceName;
    private NamedLocation selectedCandidate;
    private NamedLocation selectedEntry;
    /// <summary>
    /// The three selected directory nodes form a chain: each level is picked from the children of
    /// the level above, in the order definition, child, grandchild.
    /// </summary>
    private DirectoryNode selectedDefinition;
    private DirectoryNode selectedChild;
    private DirectoryNode selectedGrandchild;
    private bool isLoaded;
    private bool isDirty;
    private bool isBusy;
    private bool isDetached;
    private bool isVisible;
    private string statusMessage;
    private SheetTemplateConf sheetTemplate;

    /// <summary>
    /// Constructor of ConverterState
    /// </summary>
    public ConverterState()
    {
        // Lists and lookup start empty, and both selections start as placeholder locations rather
        // than null, because IsReadyToConvert calls GetId on them without a null check. The source
        // name and the three directory levels stay null, so a new state is never ready to convert.
        this.SetEntries(new List<NamedLocation>());
        this.SetCandidates(new List<NamedLocation>());
        this.SetEntryLookup(new Dictionary<string, DirectoryNode>());
        this.SetSelectedCandidate(new NamedLocation());
        this.SetSelectedEntry(new NamedLocation());
        this.SetIsLoaded(false);
        this.SetIsDirty(false);
        this.SetIsBusy(false);
        this.SetIsDetached(false);
        this.SetStatusMessage(string.Empty);
    }

    /// <summary>
    /// Returns available entries
    /// </summary>
    /// <returns>List of entries</returns>
    public IList<NamedLocation> GetEntries()
    {
        return this.entries;
    }

    /// <summary>
    /// Sets available entries
    /// </summary>
    /// <param name="entries">List of entries</param>
    public void SetEntries(IList<NamedLocation> entries)
    {
        this.entries = entries;
    }

    /// <summary>
    /// Returns available candidates
    /// </summary>
    /// <returns>List of candidates</returns>
    public IList<NamedLocation> GetCandidates()
    {
        return this.candidates;
    }

    /// <summary>
    /// Sets available candidates
    /// </summary>
    /// <param name="candidates">List of candidates</param>
    public void SetCandidates(IList<NamedLocation> candidates)
    {
        this.candidates = candidates;
    }

    /// <summary>
    /// Returns available directory nodes by name
    /// </summary>
    /// <returns>Directory nodes by name</returns>
    public IDictionary<string, DirectoryNode> GetEntryLookup()
    {
        return this.entryLookup;
    }

    /// <summary>
    /// Sets available directory nodes by name
    /// </summary>
    /// <param name="entryLookup">Directory nodes by name</param>
    public void SetEntryLookup(IDictionary<string, DirectoryNode> entryLookup)
    {
        this.entryLookup = entryLookup;
    }

    /// <summary>
    /// Returns source name
    /// </summary>
    /// <returns>Source name</returns>
    public string GetSourceName()
    {
        return this.sourceName;
    }

    /// <summary>
    /// Sets source name
    /// </summary>
    /// <param name="sourceName">Source name</param>
    public void SetSourceName(string sourceName)
    {
        this.sourceName = sourceName;
    }

    /// <summary>
    /// Returns selected candidate
    /// </summary>
    /// <returns>Selected candidate</returns>
    public NamedLocation GetSelectedCandidate()
    {
        return this.selectedCandidate;
    }

    /// <summary>
    /// Sets selected candidate
    /// </summary>
    /// <param name="selectedCandidate">Selected candidate</param>
    public void SetSelectedCandidate(NamedLocation selectedCandidate)
    {
        this.selectedCandidate = selectedCandidate;
    }

    /// <summary>
    /// Returns selected entry
    /// </summary>
    /// <returns>Selected entry</returns>
    public NamedLocation GetSelectedEntry()
    {
        return this.selectedEntry;
    }

    /// <summary>
    /// Sets selected entry
    /// </summary>
    /// <param name="selectedEntry">Selected entry</param>
    public void SetSelectedEntry(NamedLocation selectedEntry)
    {
        this.selectedEntry = selectedEntry;
    }

    /// <summary>
    /// Returns selected top level directory node
    /// </summary>
    /// <returns>Selected directory node</returns>
    public DirectoryNode GetSelectedDefinition()
    {
        return this.selectedDefinition;
    }

    /// <summary>
    /// Sets selected top level directory node
    /// </summary>
    /// <param name="selectedDefinition">Selected directory node</param>
    public void SetSelectedDefinition(DirectoryNode selectedDefinition)
    {
        this.selectedDefinition = selectedDefinition;
    }

    /// <summary>
    /// Returns selected second level directory node
    /// </summary>
    /// <returns>Selected directory node</returns>
    public DirectoryNode GetSelectedChild()
    {
        return this.selectedChild;
    }

    /// <summary>
    /// Sets selected second level directory node
    /// </summary>
    /// <param name="selectedChild">Selected directory node</param>
    public void SetSelectedChild(DirectoryNode selectedChild)
    {
        this.selectedChild = selectedChild;
    }

    /// <summary>
    /// Returns selected third level directory node
    /// </summary>
    /// <returns>Selected directory node</returns>
    public DirectoryNode GetSelectedGrandchild()
    {
        return this.selectedGrandchild;
    }

    /// <summary>
    /// Sets selected third level directory node
    /// </summary>
    /// <param name="selectedGrandchild">Selected directory node</param>
    public void SetSelectedGrandchild(DirectoryNode selectedGrandchild)
    {
        this.selectedGrandchild = selectedGrandchild;
    }

    /// <summary>
    /// Returns loaded flag
    /// </summary>
    /// <returns>loaded true or loaded false</returns>
    public bool GetIsLoaded()
    {
        return this.isLoaded;
    }

    /// <summary>
    /// Sets loaded flag
    /// </summary>
    /// <param name="isLoaded">loaded flag</param>
    public void SetIsLoaded(bool isLoaded)
    {
        this.isLoaded = isLoaded;
    }

    /// <summary>
    /// Returns dirty flag
    /// </summary>
    /// <returns>dirty true or dirty false</returns>
    public bool GetIsDirty()
    {
        return this.isDirty;
    }

    /// <summary>
    /// Sets dirty flag
    /// </summary>
    /// <param name="isDirty">dirty flag</param>
    public void SetIsDirty(bool isDirty)
    {
        this.isDirty = isDirty;
    }

    /// <summary>
    /// Returns busy flag
    /// </summary>
    /// <returns>busy true or busy false</returns>
    public bool GetIsBusy()
    {
        return this.isBusy;
    }

    /// <summary>
    /// Sets busy flag
    /// </summary>
    /// <param name="isBusy">busy flag</param>
    public void SetIsBusy(bool isBusy)
    {
        this.isBusy = isBusy;
    }

    /// <summary>
    /// Returns detached flag
    /// </summary>
    /// <returns>detached true or detached false</returns>
    public bool GetIsDetached()
    {
        return this.isDetached;
    }

    /// <summary>
    /// Sets detached flag
    /// </summary>
    /// <param name="isDetached">detached flag</param>
    public void SetIsDetached(bool isDetached)
    {
        this.isDetached = isDetached;
    }

    /// <summary>
    /// Returns visible flag
    /// </summary>
    /// <returns>visible true or visible false</returns>
    public bool GetIsVisible()
    {
        return this.isVisible;
    }

    /// <summary>
    /// Sets visible flag
    /// </summary>
    /// <param name="isVisible">visible flag</param>
    public void SetIsVisible(bool isVisible)
    {
        this.isVisible = isVisible;
    }

    /// <summary>
    /// Returns status message
    /// </summary>
    /// <returns>status message</returns>
    public string GetStatusMessage()
    {
        return this.statusMessage;
    }

    /// <summary>
    /// Sets status message
    /// </summary>
    /// <param name="statusMessage">status message</param>
    public void SetStatusMessage(string statusMessage)
    {
        this.statusMessage = statusMessage;
    }

    /// <summary>
    /// Returns selected sheet template configuration
    /// </summary>
    /// <returns>the template configuration</returns>
    public SheetTemplateConf GetSheetTemplate()
    {
        return this.sheetTemplate;
    }

    /// <summary>
    /// Sets selected sheet template configuration
    /// </summary>
    /// <param name="sheetTemplate">sheet template configuration</param>
    public void SetSheetTemplate(SheetTemplateConf sheetTemplate)
    {
        this.sheetTemplate = sheetTemplate;
    }
    #endregion

    /// <summary>
    /// Returns if all selections needed to start the conversion are made
    /// </summary>
    /// <returns>ready true or ready false</returns>
    public bool IsReadyToConvert()
    {
        if (string.IsNullOrEmpty(this.GetSourceName()))
        {
            return false;
        }

        // In detached mode no candidate or entry is required; otherwise an id of Guid.Empty counts
        // as nothing selected. The selected candidate and entry must not be null here, since GetId
        // is called on them directly.
        if (!this.GetIsDetached()
            && (this.GetSelectedCandidate().GetId() == Guid.Empty || this.GetSelectedEntry().GetId() == Guid.Empty))
        {
            return false;
        }

        // All three directory levels must be set and named. Each null test comes before its
        // GetName call, so short-circuiting keeps a missing level from throwing.
        return this.GetSelectedDefinition() != null && !string.IsNullOrEmpty(this.GetSelectedDefinition().GetName())
            && this.GetSelectedChild() != null && !string.IsNullOrEmpty(this.GetSelectedChild().GetName())
            && this.GetSelectedGrandchild() != null && !string.IsNullOrEmpty(this.GetSelectedGrandchild().GetName());
    }

    /// <summary>
    /// Selects the candidate with the given id, if present
    /// </summary>
    /// <param name="id">id of the candidate</param>
    public void SelectCandidateById(Guid id)
    {
        // With no match, or an empty list, the current selection is kept rather than cleared; with
        // duplicate ids the first in list order wins.
        NamedLocation candidate = this.GetCandidates().FirstOrDefault(item => item.GetId() == id);
        if (candidate != null)
        {
            this.SetSelectedCandidate(candidate);
        }
    }

    /// <summary>
    /// Selects the entry with the given id, if present
    /// </summary>
    /// <param name="id">id of the entry</param>
    public void SelectEntryById(Guid id)
    {
        NamedLocation entry = this.GetEntries().FirstOrDefault(item => item.GetId() == id);
        if (entry != null)
        {
            this.SetSelectedEntry(entry);
        }
    }

    /// <summary>
    /// Selects the top level directory node with the given name, else the first one
    /// </summary>
    /// <param name="name">name of the directory node</param>
    public void SelectDefinitionByName(string name)
    {
        // A default KeyValuePair has a null Key, so a non-null Key means a match was found. Keys
        // are compared with ordinal string equality, not with the dictionary's own comparer.
        KeyValuePair<string, DirectoryNode> match = this.GetEntryLookup().FirstOrDefault(item => item.Key == name);
        if (match.Key != null)
        {
            this.SetSelectedDefinition(match.Value);
            return;
        }

        if (this.GetEntryLookup().Count > 0)
        {
            // The fallback takes the first node in the dictionary's enumeration order. Child and
            // grandchild are left as they were, so they can still belong to the previous
            // definition until SelectChildByName and SelectGrandchildByName run.
            this.SetSelectedDefinition(this.GetEntryLookup().FirstOrDefault().Value);
            return;
        }

        // With no definitions at all, every level is cleared, which makes IsReadyToConvert return
        // false.
        this.SetSelectedDefinition(null);
        this.SetSelectedChild(null);
        this.SetSelectedGrandchild(null);
    }

    /// <summary>
    /// Selects the second level directory node with the given name, else the first one
    /// </summary>
    /// <param name="name">name of the directory node</param>
    public void SelectChildByName(string name)
    {
        // Without a definition nothing changes, including an existing child and grandchild.
        if (this.GetSelectedDefinition() == null)
        {
            return;
        }

        IDictionary<string, DirectoryNode> children = this.GetSelectedDefinition().GetChildren();
        KeyValuePair<string, DirectoryNode> match = children.FirstOrDefault(item => item.Key == name);
        if (match.Key != null)
        {
            this.SetSelectedChild(match.Value);
            return;
        }

        if (this.GetSelectedDefinition().GetChildren().Count > 0)
        {
            // As with definitions, the grandchild is not reset here and still refers to the
            // previous child until SelectGrandchildByName runs.
            this.SetSelectedChild(this.GetSelectedDefinition().GetChildren().FirstOrDefault().Value);
            return;
        }

        // A definition without children clears both lower levels.
        this.SetSelectedChild(null);
        this.SetSelectedGrandchild(null);
    }

    /// <summary>
    /// Selects the third level directory node with the given name, else the first one
    /// </summary>
    /// <param name="name">name of the directory node</param>
    public void SelectGrandchildByName(string name)
    {
        // Without a child nothing changes; the current grandchild is kept.
        if (this.GetSelectedChild() == null)
        {
            return;
        }

        IDictionary<string, DirectoryNode> children = this.GetSelectedChild().GetChildren();
        KeyValuePair<string, DirectoryNode> match = children.FirstOrDefault(item => item.Key == name);
        if (match.Key != null)
        {
            this.SetSelectedGrandchild(match.Value);
            return;
        }

        if (this.GetSelectedChild().GetChildren().Count > 0)
        {
            this.SetSelectedGrandchild(this.GetSelectedChild().GetChildren().FirstOrDefault().Value);
            return;
        }

        // A child without children leaves no grandchild, so the state is not ready to convert.
        this.SetSelectedGrandchild(null);
    }
}
