using SyvoVo.Converter;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using log4net;

/// <summary>
/// The conversion dialog. Shows what ConverterState holds, passes the user's choices to it and
/// raises an event with the new value for every change; Convert runs the converter with the
/// chosen inputs once the state is ready to convert.
/// </summary>
public class ConverterView : Form
{
    /// <summary>
    /// What the dialog is doing
    /// </summary>
    public enum ViewState
    {
        /// <summary>The dialog is not shown</summary>
        Hidden,
        /// <summary>A choice needed to convert is missing</summary>
        NotReady,
        /// <summary>All choices are made</summary>
        Ready,
        /// <summary>A conversion runs</summary>
        Busy,
        /// <summary>The last conversion ran and nothing was changed since</summary>
        Converted
    }

    /// <summary>
    /// File name of the template configuration in a sheet template folder
    /// </summary>
    private const string SheetConfigFileName = "SheetConfig.xml";

    private static readonly ILog log = LogManager.GetLogger(typeof(ConverterView));

    #region Events
    public event ListChangedHandler CandidatesChanged;
    public event ListChangedHandler EntriesChanged;
    public event DictionaryChangedHandler DefinitionsChanged;
    public event EntryChangedHandler CandidateChanged;
    public event EntryChangedHandler EntryChanged;
    public event NameChangedHandler SourceNameChanged;
    public event NameChangedHandler DefinitionChanged;
    public event NameChangedHandler ChildChanged;
    public event NameChangedHandler GrandchildChanged;
    public event NamesChangedHandler ChildNamesChanged;
    public event NamesChangedHandler GrandchildNamesChanged;
    public event NameChangedHandler StatusChanged;
    public event StateChangedHandler StateChanged;
    #endregion

    private ConverterState state;
    private ViewState viewState;
    private ConverterResult lastResult;
    private bool updating;

    private ListBox candidatesList;
    private ListBox entriesList;
    private TextBox sourceBox;
    private Button browseButton;
    private CheckBox detachedBox;
    private ComboBox definitionBox;
    private ComboBox childBox;
    private ComboBox grandchildBox;
    private Label templateLabel;
    private Button convertButton;
    private Label statusLabel;

    /// <summary>
    /// Constructor of ConverterView
    /// </summary>
    /// <param name="state">state the dialog shows and changes</param>
    public ConverterView(ConverterState state)
    {
        this.state = state;
        this.viewState = ViewState.Hidden;
        this.InitializeComponent();
    }

    /// <summary>
    /// Returns the state the dialog shows
    /// </summary>
    /// <returns>the state</returns>
    public ConverterState GetState()
    {
        return this.state;
    }

    /// <summary>
    /// Returns what the dialog is doing
    /// </summary>
    /// <returns>the view state</returns>
    public ViewState GetViewState()
    {
        return this.viewState;
    }

    #region User choices
    /// <summary>
    /// Sets the project file to convert
    /// </summary>
    /// <param name="sourceName">path of the project file</param>
    public void ChooseSourceName(string sourceName)
    {
        this.state.SetSourceName(sourceName);
        this.state.SetIsDirty(true);
        this.ShowSourceName();
        this.UpdateViewState();
    }

    /// <summary>
    /// Selects a listed project; it becomes the project file to convert
    /// </summary>
    /// <param name="id">id of the candidate</param>
    public void ChooseCandidate(Guid id)
    {
        this.state.SelectCandidateById(id);
        this.state.SetIsDirty(true);
        this.ShowCandidate();
        if (this.state.GetSelectedCandidate().GetId() != Guid.Empty)
        {
            this.state.SetSourceName(this.state.GetSelectedCandidate().GetPath());
            this.ShowSourceName();
        }

        this.UpdateViewState();
    }

    /// <summary>
    /// Selects a listed output folder
    /// </summary>
    /// <param name="id">id of the entry</param>
    public void ChooseEntry(Guid id)
    {
        this.state.SelectEntryById(id);
        this.state.SetIsDirty(true);
        this.ShowEntry();
        this.UpdateViewState();
    }

    /// <summary>
    /// Switches detached mode: only a project file is needed, no listed project or output folder
    /// </summary>
    /// <param name="isDetached">detached flag</param>
    public void ChooseDetached(bool isDetached)
    {
        this.state.SetIsDetached(isDetached);
        this.state.SetIsDirty(true);
        this.updating = true;
        this.detachedBox.Checked = isDetached;
        this.updating = false;
        this.UpdateViewState();
    }

    /// <summary>
    /// Selects a top level template folder; the lower levels keep their names where the new
    /// folder has them, else take the first
    /// </summary>
    /// <param name="name">name of the folder</param>
    public void ChooseDefinition(string name)
    {
        string childName = GetNodeName(this.state.GetSelectedChild());
        string grandchildName = GetNodeName(this.state.GetSelectedGrandchild());
        this.state.SelectDefinitionByName(name);
        this.state.SelectChildByName(childName);
        this.state.SelectGrandchildByName(grandchildName);
        this.state.SetIsDirty(true);
        this.ShowTemplateChoice();
        this.UpdateViewState();
    }

    /// <summary>
    /// Selects a second level template folder
    /// </summary>
    /// <param name="name">name of the folder</param>
    public void ChooseChild(string name)
    {
        string grandchildName = GetNodeName(this.state.GetSelectedGrandchild());
        this.state.SelectChildByName(name);
        this.state.SelectGrandchildByName(grandchildName);
        this.state.SetIsDirty(true);
        this.ShowTemplateChoice();
        this.UpdateViewState();
    }

    /// <summary>
    /// Selects a third level template folder, the sheet templates converted with
    /// </summary>
    /// <param name="name">name of the folder</param>
    public void ChooseGrandchild(string name)
    {
        this.state.SelectGrandchildByName(name);
        this.state.SetIsDirty(true);
        this.ShowTemplateChoice();
        this.UpdateViewState();
    }

    /// <summary>
    /// Runs the converter with the chosen project file, output folder and templates
    /// </summary>
    /// <returns>the converter's result, or null when not ready, busy or the converter threw</returns>
    public ConverterResult RunConversion()
    {
        if (!this.state.IsReadyToConvert() || this.state.GetIsBusy())
        {
            return null;
        }

        Settings settings = this.CreateSettings();
        this.state.SetIsBusy(true);
        this.ShowStatus("Converting " + settings.InputFile.FullName + " ...");
        this.UpdateViewState();
        ConverterResult result = null;
        try
        {
            result = new Converter(settings).Convert();
        }
        catch (Exception e)
        {
            // Where the converter throws (e.g. on a template group it cannot load), the dialog
            // stays open and shows where the conversion stopped.
            log.Error("Conversion stopped", e);
            this.ShowStatus("Conversion stopped: " + e.Message);
        }
        finally
        {
            this.state.SetIsBusy(false);
        }

        if (result == null)
        {
            this.UpdateViewState();
            return null;
        }

        this.lastResult = result;
        this.state.SetIsDirty(false);
        string status = string.Format("{0} sheets written to {1}, {2} errors", result.GeneratedSheets, settings.OutputDirectory.FullName, result.Errors.Count);
        if (result.Errors.Count > 0)
        {
            status += ": " + result.Errors[0].Message;
        }

        this.ShowStatus(status);
        this.UpdateViewState();
        return result;
    }
    #endregion

    /// <summary>
    /// The converter's settings from the choices: the third template level holds the sheet
    /// templates; the control templates, the SymCon schemas and the project schemas lie where the
    /// converter's default folders put them relative to it (those defaults are relative to the
    /// folder the three levels hang from). Without a chosen output folder the sheets go to a
    /// folder named after the project file beside it.
    /// </summary>
    private Settings CreateSettings()
    {
        Settings settings = new Settings();
        settings.InputFile = new FileInfo(this.state.GetSourceName());
        if (this.state.GetSelectedEntry().GetId() != Guid.Empty)
        {
            settings.OutputDirectory = new DirectoryInfo(this.state.GetSelectedEntry().GetPath());
        }
        else
        {
            settings.OutputDirectory = new DirectoryInfo(Path.Combine(settings.InputFile.DirectoryName, Path.GetFileNameWithoutExtension(settings.InputFile.Name)));
        }

        settings.TemplateDirectory = new DirectoryInfo(this.state.GetSelectedGrandchild().GetPath());
        settings.ControlTemplateDirectory = new DirectoryInfo(Path.Combine(this.state.GetSelectedChild().GetPath(), settings.ControlTemplateDirectory.Name));
        settings.SymConDirectory = new DirectoryInfo(Path.Combine(this.state.GetSelectedDefinition().GetPath(), settings.SymConDirectory.Name));
        settings.InputSchemaPath = Directory.GetParent(this.state.GetSelectedDefinition().GetPath());
        return settings;
    }

    #region Showing the state
    /// <summary>
    /// Fills the dialog from the state when it is loaded
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        this.updating = true;
        this.candidatesList.Items.Clear();
        this.candidatesList.Items.AddRange(this.state.GetCandidates().ToArray());
        this.entriesList.Items.Clear();
        this.entriesList.Items.AddRange(this.state.GetEntries().ToArray());
        this.definitionBox.Items.Clear();
        this.definitionBox.Items.AddRange(this.state.GetEntryLookup().Keys.ToArray());
        this.detachedBox.Checked = this.state.GetIsDetached();
        this.updating = false;
        this.CandidatesChanged?.Invoke(this, this.state.GetCandidates());
        this.EntriesChanged?.Invoke(this, this.state.GetEntries());
        this.DefinitionsChanged?.Invoke(this, this.state.GetEntryLookup());
        this.ShowCandidate();
        this.ShowEntry();
        this.ShowSourceName();
        this.ShowTemplateChoice();
        this.ShowStatus(this.state.GetStatusMessage());
        this.state.SetIsLoaded(true);
        this.UpdateViewState();
    }

    /// <summary>
    /// Keeps the state's visible flag with the dialog's
    /// </summary>
    protected override void OnVisibleChanged(EventArgs e)
    {
        base.OnVisibleChanged(e);
        this.state.SetIsVisible(this.Visible);
        this.UpdateViewState();
    }

    /// <summary>
    /// A closed dialog is hidden, also where closing raises no VisibleChanged (Mono)
    /// </summary>
    protected override void OnFormClosed(FormClosedEventArgs e)
    {
        base.OnFormClosed(e);
        this.state.SetIsVisible(false);
        this.UpdateViewState();
    }

    private void ShowCandidate()
    {
        this.updating = true;
        this.candidatesList.SelectedItem = this.state.GetSelectedCandidate();
        this.updating = false;
        this.CandidateChanged?.Invoke(this, this.state.GetSelectedCandidate());
    }

    private void ShowEntry()
    {
        this.updating = true;
        this.entriesList.SelectedItem = this.state.GetSelectedEntry();
        this.updating = false;
        this.EntryChanged?.Invoke(this, this.state.GetSelectedEntry());
    }

    private void ShowSourceName()
    {
        this.updating = true;
        this.sourceBox.Text = this.state.GetSourceName() ?? string.Empty;
        this.updating = false;
        this.SourceNameChanged?.Invoke(this, this.state.GetSourceName());
    }

    /// <summary>
    /// Shows the three template levels and the template configuration of the third
    /// </summary>
    private void ShowTemplateChoice()
    {
        IList<string> childNames = GetChildNames(this.state.GetSelectedDefinition());
        IList<string> grandchildNames = GetChildNames(this.state.GetSelectedChild());
        this.updating = true;
        this.definitionBox.SelectedItem = GetNodeName(this.state.GetSelectedDefinition());
        this.childBox.Items.Clear();
        this.childBox.Items.AddRange(childNames.ToArray());
        this.childBox.SelectedItem = GetNodeName(this.state.GetSelectedChild());
        this.grandchildBox.Items.Clear();
        this.grandchildBox.Items.AddRange(grandchildNames.ToArray());
        this.grandchildBox.SelectedItem = GetNodeName(this.state.GetSelectedGrandchild());
        this.updating = false;
        this.DefinitionChanged?.Invoke(this, GetNodeName(this.state.GetSelectedDefinition()));
        this.ChildNamesChanged?.Invoke(this, childNames);
        this.ChildChanged?.Invoke(this, GetNodeName(this.state.GetSelectedChild()));
        this.GrandchildNamesChanged?.Invoke(this, grandchildNames);
        this.GrandchildChanged?.Invoke(this, GetNodeName(this.state.GetSelectedGrandchild()));
        this.LoadSheetTemplate();
    }

    /// <summary>
    /// Reads SheetConfig.xml of the chosen sheet template folder into the state
    /// </summary>
    private void LoadSheetTemplate()
    {
        SheetTemplateConf sheetTemplate = null;
        if (this.state.GetSelectedGrandchild() != null)
        {
            string confPath = Path.Combine(this.state.GetSelectedGrandchild().GetPath(), SheetConfigFileName);
            if (File.Exists(confPath))
            {
                IList<ConverterError> errors = new List<ConverterError>();
                sheetTemplate = new SheetTemplateConfLoader(confPath, errors).Load();
                if (errors.Count > 0)
                {
                    this.ShowStatus(errors[0].Message);
                }
            }
        }

        this.state.SetSheetTemplate(sheetTemplate);
        if (sheetTemplate == null)
        {
            this.templateLabel.Text = "no " + SheetConfigFileName;
        }
        else
        {
            this.templateLabel.Text = string.Format("{0}: folder '{1}', sheet file '{2}'", SheetConfigFileName, sheetTemplate.Folder, sheetTemplate.TargetSheetXmlName);
        }
    }

    private void ShowStatus(string statusMessage)
    {
        this.state.SetStatusMessage(statusMessage);
        this.statusLabel.Text = statusMessage;
        this.StatusChanged?.Invoke(this, statusMessage);
    }

    /// <summary>
    /// Works out what the dialog is doing from the state and raises StateChanged when it changed
    /// </summary>
    private void UpdateViewState()
    {
        ViewState next;
        if (!this.state.GetIsVisible())
        {
            next = ViewState.Hidden;
        }
        else if (this.state.GetIsBusy())
        {
            next = ViewState.Busy;
        }
        else if (this.lastResult != null && !this.state.GetIsDirty())
        {
            next = ViewState.Converted;
        }
        else if (this.state.IsReadyToConvert())
        {
            next = ViewState.Ready;
        }
        else
        {
            next = ViewState.NotReady;
        }

        this.convertButton.Enabled = !this.state.GetIsBusy() && this.state.IsReadyToConvert();
        if (next != this.viewState)
        {
            this.viewState = next;
            this.StateChanged?.Invoke(this, next);
        }
    }

    private static string GetNodeName(DirectoryNode node)
    {
        return node == null ? null : node.GetName();
    }

    private static IList<string> GetChildNames(DirectoryNode node)
    {
        return node == null ? new List<string>() : node.GetChildren().Keys.ToList();
    }
    #endregion

    #region Controls
    private void InitializeComponent()
    {
        this.candidatesList = new ListBox { Dock = DockStyle.Fill, Height = 90 };
        this.entriesList = new ListBox { Dock = DockStyle.Fill, Height = 90 };
        this.sourceBox = new TextBox { Width = 420 };
        this.browseButton = new Button { Text = "...", Width = 40 };
        this.detachedBox = new CheckBox { Text = "Detached (project file only)", AutoSize = true };
        this.definitionBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 300 };
        this.childBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 300 };
        this.grandchildBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 300 };
        this.templateLabel = new Label { AutoSize = true };
        this.convertButton = new Button { Text = "Convert", Width = 100, Enabled = false };
        this.statusLabel = new Label { AutoSize = true, MaximumSize = new Size(480, 0) };

        FlowLayoutPanel sourcePanel = new FlowLayoutPanel { AutoSize = true, WrapContents = false, Margin = Padding.Empty };
        sourcePanel.Controls.Add(this.sourceBox);
        sourcePanel.Controls.Add(this.browseButton);

        TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Top, AutoSize = true, ColumnCount = 2, Padding = new Padding(8) };
        table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
        AddRow(table, "Projects", this.candidatesList);
        AddRow(table, "Output folders", this.entriesList);
        AddRow(table, "Project file", sourcePanel);
        AddRow(table, string.Empty, this.detachedBox);
        AddRow(table, "Templates (1)", this.definitionBox);
        AddRow(table, "Templates (2)", this.childBox);
        AddRow(table, "Sheet templates (3)", this.grandchildBox);
        AddRow(table, "Configuration", this.templateLabel);
        AddRow(table, string.Empty, this.convertButton);
        AddRow(table, "Status", this.statusLabel);

        this.candidatesList.SelectedIndexChanged += (sender, e) =>
        {
            if (!this.updating && this.candidatesList.SelectedItem != null)
            {
                this.ChooseCandidate(((NamedLocation)this.candidatesList.SelectedItem).GetId());
            }
        };
        this.entriesList.SelectedIndexChanged += (sender, e) =>
        {
            if (!this.updating && this.entriesList.SelectedItem != null)
            {
                this.ChooseEntry(((NamedLocation)this.entriesList.SelectedItem).GetId());
            }
        };
        this.sourceBox.TextChanged += (sender, e) =>
        {
            if (!this.updating)
            {
                this.ChooseSourceName(this.sourceBox.Text);
            }
        };
        this.browseButton.Click += (sender, e) =>
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    this.ChooseSourceName(dialog.FileName);
                }
            }
        };
        this.detachedBox.CheckedChanged += (sender, e) =>
        {
            if (!this.updating)
            {
                this.ChooseDetached(this.detachedBox.Checked);
            }
        };
        this.definitionBox.SelectedIndexChanged += (sender, e) =>
        {
            if (!this.updating)
            {
                this.ChooseDefinition((string)this.definitionBox.SelectedItem);
            }
        };
        this.childBox.SelectedIndexChanged += (sender, e) =>
        {
            if (!this.updating)
            {
                this.ChooseChild((string)this.childBox.SelectedItem);
            }
        };
        this.grandchildBox.SelectedIndexChanged += (sender, e) =>
        {
            if (!this.updating)
            {
                this.ChooseGrandchild((string)this.grandchildBox.SelectedItem);
            }
        };
        this.convertButton.Click += (sender, e) => this.RunConversion();

        this.Controls.Add(table);
        this.Text = "SyvoVo Converter";
        this.ClientSize = new Size(660, 520);
    }

    private static void AddRow(TableLayoutPanel table, string label, Control control)
    {
        table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left }, 0, table.RowCount);
        table.Controls.Add(control, 1, table.RowCount);
        table.RowCount++;
    }
    #endregion
}
