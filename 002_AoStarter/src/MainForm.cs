using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Tells that an item was chosen or changed
/// </summary>
/// <param name="sender">Sender</param>
/// <param name="item">The item</param>
public delegate void DomainItemHandler(object sender, DomainItem item);

/// <summary>
/// Tells that a number setting was changed
/// </summary>
/// <param name="sender">Sender</param>
/// <param name="value">New value</param>
public delegate void NumberSettingHandler(object sender, uint value);

/// <summary>
/// Tells that the automatic start mode was changed
/// </summary>
/// <param name="sender">Sender</param>
/// <param name="mode">New mode</param>
public delegate void AutoStartModeHandler(object sender, AutoStartRegistry.AutoStartMode mode);

/// <summary>
/// Tells the seconds left of a countdown
/// </summary>
/// <param name="sender">Sender</param>
/// <param name="remaining">Seconds left</param>
public delegate void CountdownHandler(object sender, int remaining);

/// <summary>
/// Main window of the launcher: the items, the delays, the automatic start, the language and the commands
/// </summary>
public sealed class MainForm : Form
{
    #region Nested types
    /// <summary>
    /// Tells a message to show in the status line
    /// </summary>
    public delegate void StatusMessageHandler(object sender, string message);

    /// <summary>
    /// Tells a list of items
    /// </summary>
    public delegate void DomainItemListHandler(object sender, IList<DomainItem> items);

    /// <summary>
    /// Tells that another language was chosen
    /// </summary>
    public delegate void CultureHandler(object sender, MessageCatalog.MessageLevel level);

    /// <summary>
    /// What the window shows of its host
    /// </summary>
    public interface IAppHost
    {
        event StatusMessageHandler StatusMessage;
        event DomainItemListHandler DomainsLoaded;
        event DomainItemListHandler SecondaryDomainsLoaded;
        event DomainItemHandler DefaultItemChanged;
        event DomainItemHandler SecondaryDefaultItemChanged;
        event NumberSettingHandler StartDelayChanged;
        event NumberSettingHandler StopDelayChanged;
        event NumberSettingHandler RetryCountChanged;
        event AutoStartModeHandler AutoStartModeChanged;
    }
    #endregion

    #region Events
    public event DomainItemHandler DefaultItemSelected = delegate { };
    public event DomainItemHandler SecondaryItemSelected = delegate { };
    public event EventHandler ActivateClicked = delegate { };
    public event EventHandler ConnectClicked = delegate { };
    public event EventHandler SaveClicked = delegate { };
    public event EventHandler ResetClicked = delegate { };
    public event EventHandler UtilityClicked = delegate { };
    public event EventHandler UtilityModeBClicked = delegate { };
    public event EventHandler UtilityModeAClicked = delegate { };
    public event EventHandler FirstServiceStopClicked = delegate { };
    public event EventHandler FirstServiceStartClicked = delegate { };
    public event EventHandler SecondServiceStopClicked = delegate { };
    public event EventHandler SecondServiceStartClicked = delegate { };
    public event EventHandler HelpClicked = delegate { };
    public event NumberSettingHandler StartDelayChanged = delegate { };
    public event NumberSettingHandler StopDelayChanged = delegate { };
    public event NumberSettingHandler RetryCountChanged = delegate { };
    public event AutoStartModeHandler AutoStartModeChanged = delegate { };
    public event CultureHandler CultureChanged = delegate { };
    #endregion

    #region Fields
    private const string Title = "Station launcher";

    private ComboBox itemList;
    private ComboBox secondaryItemList;
    private NumericUpDown startDelayField;
    private NumericUpDown stopDelayField;
    private NumericUpDown retryCountField;
    private ComboBox autoStartModeList;
    private ComboBox cultureList;
    private Button connectButton;
    private Button activateButton;
    private Button saveButton;
    private Button resetButton;
    private Button helpButton;
    private Button utilityButton;
    private Button utilityModeAButton;
    private Button utilityModeBButton;
    private Button firstServiceStartButton;
    private Button firstServiceStopButton;
    private Button secondServiceStartButton;
    private Button secondServiceStopButton;
    private Label stateLabel;
    private Label statusLine;

    private bool modified;
    private bool databaseAvailable = true;
    #endregion

    #region Ctor
    /// <summary>
    /// Creates the window and listens to its host
    /// </summary>
    /// <param name="host">Host of the window</param>
    public MainForm(IAppHost host)
    {
        InitializeComponent();

        host.StatusMessage += (sender, message) => this.statusLine.Text = message;
        host.DomainsLoaded += (sender, items) => Fill(this.itemList, items);
        host.SecondaryDomainsLoaded += (sender, items) => Fill(this.secondaryItemList, items);
        host.DefaultItemChanged += (sender, item) => Select(this.itemList, item);
        host.SecondaryDefaultItemChanged += (sender, item) => Select(this.secondaryItemList, item);
        host.StartDelayChanged += (sender, value) => SetNumber(this.startDelayField, value);
        host.StopDelayChanged += (sender, value) => SetNumber(this.stopDelayField, value);
        host.RetryCountChanged += (sender, value) => SetNumber(this.retryCountField, value);
        host.AutoStartModeChanged += (sender, mode) => SetChoice(this.autoStartModeList, mode);
    }
    #endregion

    #region Layout
    private void InitializeComponent()
    {
        this.SuspendLayout();
        this.itemList = AddList("itemList", "Project", 12);
        this.secondaryItemList = AddList("secondaryItemList", "Log project", 42);
        this.startDelayField = AddNumber("startDelayField", "Start delay (s)", 72);
        this.stopDelayField = AddNumber("stopDelayField", "Stop delay (s)", 102);
        this.retryCountField = AddNumber("retryCountField", "Retry count", 132);
        this.autoStartModeList = AddList("autoStartModeList", "Autostart", 162);
        this.cultureList = AddList("cultureList", "Language", 192);
        foreach (AutoStartRegistry.AutoStartMode mode in Enum.GetValues(typeof(AutoStartRegistry.AutoStartMode)))
        {
            this.autoStartModeList.Items.Add(mode);
        }
        foreach (MessageCatalog.MessageLevel level in Enum.GetValues(typeof(MessageCatalog.MessageLevel)))
        {
            this.cultureList.Items.Add(level);
        }

        this.connectButton = AddButton("connectButton", "Connect", 12, 230);
        this.activateButton = AddButton("activateButton", "Activate", 112, 230);
        this.saveButton = AddButton("saveButton", "Save", 212, 230);
        this.resetButton = AddButton("resetButton", "Reset", 312, 230);
        this.helpButton = AddButton("helpButton", "Help", 412, 230);
        this.utilityButton = AddButton("utilityButton", "Utility", 12, 262);
        this.utilityModeAButton = AddButton("utilityModeAButton", "Utility A", 112, 262);
        this.utilityModeBButton = AddButton("utilityModeBButton", "Utility B", 212, 262);
        this.firstServiceStartButton = AddButton("firstServiceStartButton", "Service 1 on", 12, 294);
        this.firstServiceStopButton = AddButton("firstServiceStopButton", "Service 1 off", 112, 294);
        this.secondServiceStartButton = AddButton("secondServiceStartButton", "Service 2 on", 212, 294);
        this.secondServiceStopButton = AddButton("secondServiceStopButton", "Service 2 off", 312, 294);

        this.stateLabel = new Label();
        this.stateLabel.Name = "stateLabel";
        this.stateLabel.Location = new Point(12, 332);
        this.stateLabel.Size = new Size(496, 20);
        this.Controls.Add(this.stateLabel);
        this.statusLine = new Label();
        this.statusLine.Name = "statusLine";
        this.statusLine.BorderStyle = BorderStyle.Fixed3D;
        this.statusLine.Location = new Point(12, 356);
        this.statusLine.Size = new Size(496, 22);
        this.Controls.Add(this.statusLine);

        this.itemList.SelectedIndexChanged += (sender, e) => ReportItem(this.itemList, DefaultItemSelected);
        this.secondaryItemList.SelectedIndexChanged += (sender, e) => ReportItem(this.secondaryItemList, SecondaryItemSelected);
        this.startDelayField.ValueChanged += (sender, e) => ReportNumber(this.startDelayField, StartDelayChanged);
        this.stopDelayField.ValueChanged += (sender, e) => ReportNumber(this.stopDelayField, StopDelayChanged);
        this.retryCountField.ValueChanged += (sender, e) => ReportNumber(this.retryCountField, RetryCountChanged);
        this.autoStartModeList.SelectedIndexChanged += (sender, e) =>
        {
            if (this.autoStartModeList.SelectedItem != null)
            {
                AutoStartModeChanged(this, (AutoStartRegistry.AutoStartMode)this.autoStartModeList.SelectedItem);
            }
        };
        this.cultureList.SelectedIndexChanged += (sender, e) =>
        {
            if (this.cultureList.SelectedItem != null)
            {
                CultureChanged(this, (MessageCatalog.MessageLevel)this.cultureList.SelectedItem);
            }
        };
        this.connectButton.Click += (sender, e) => ConnectClicked(this, e);
        this.activateButton.Click += (sender, e) => ActivateClicked(this, e);
        this.saveButton.Click += (sender, e) => SaveClicked(this, e);
        this.resetButton.Click += (sender, e) => ResetClicked(this, e);
        this.helpButton.Click += (sender, e) => HelpClicked(this, e);
        this.utilityButton.Click += (sender, e) => UtilityClicked(this, e);
        this.utilityModeAButton.Click += (sender, e) => UtilityModeAClicked(this, e);
        this.utilityModeBButton.Click += (sender, e) => UtilityModeBClicked(this, e);
        this.firstServiceStartButton.Click += (sender, e) => FirstServiceStartClicked(this, e);
        this.firstServiceStopButton.Click += (sender, e) => FirstServiceStopClicked(this, e);
        this.secondServiceStartButton.Click += (sender, e) => SecondServiceStartClicked(this, e);
        this.secondServiceStopButton.Click += (sender, e) => SecondServiceStopClicked(this, e);

        this.ClientSize = new Size(520, 390);
        this.FormBorderStyle = FormBorderStyle.FixedSingle;
        this.MaximizeBox = false;
        this.Name = "MainForm";
        this.Text = Title;
        this.saveButton.Enabled = false;
        this.resetButton.Enabled = false;
        this.ResumeLayout(false);
    }

    private ComboBox AddList(string name, string caption, int top)
    {
        AddCaption(caption, top);
        ComboBox list = new ComboBox();
        list.Name = name;
        list.DropDownStyle = ComboBoxStyle.DropDownList;
        list.Location = new Point(160, top);
        list.Size = new Size(348, 24);
        this.Controls.Add(list);
        return list;
    }

    private NumericUpDown AddNumber(string name, string caption, int top)
    {
        AddCaption(caption, top);
        NumericUpDown field = new NumericUpDown();
        field.Name = name;
        field.Maximum = uint.MaxValue;
        field.Location = new Point(160, top);
        field.Size = new Size(120, 24);
        this.Controls.Add(field);
        return field;
    }

    private void AddCaption(string caption, int top)
    {
        Label label = new Label();
        label.Text = caption;
        label.Location = new Point(12, top + 3);
        label.Size = new Size(144, 20);
        this.Controls.Add(label);
    }

    private Button AddButton(string name, string caption, int left, int top)
    {
        Button button = new Button();
        button.Name = name;
        button.Text = caption;
        button.Location = new Point(left, top);
        button.Size = new Size(96, 26);
        this.Controls.Add(button);
        return button;
    }
    #endregion

    #region Filling from the host
    // A value shown from the host is reported back like a choice of the user, so that the host's
    // edited settings start from the shown values.
    private void Fill(ComboBox list, IList<DomainItem> items)
    {
        list.Items.Clear();
        foreach (DomainItem item in items)
        {
            list.Items.Add(item);
        }
    }

    private void Select(ComboBox list, DomainItem item)
    {
        int index = -1;
        for (int i = 0; i < list.Items.Count; i++)
        {
            if (((DomainItem)list.Items[i]).GetId() == item.GetId())
            {
                index = i;
            }
        }
        list.SelectedIndex = index;
    }

    private void SetNumber(NumericUpDown field, uint value)
    {
        field.Value = value;
    }

    private void SetChoice(ComboBox list, object value)
    {
        list.SelectedItem = value;
    }

    private void ReportItem(ComboBox list, DomainItemHandler handler)
    {
        if (list.SelectedItem != null)
        {
            handler(this, (DomainItem)list.SelectedItem);
        }
    }

    private void ReportNumber(NumericUpDown field, NumberSettingHandler handler)
    {
        handler(this, (uint)field.Value);
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Shows whether the settings were changed and not saved
    /// </summary>
    public void SetModified(bool modified)
    {
        this.modified = modified;
        this.saveButton.Enabled = modified && this.databaseAvailable;
        this.resetButton.Enabled = modified;
        this.Text = modified ? Title + " *" : Title;
    }

    /// <summary>
    /// Shows that a long operation runs
    /// </summary>
    public void SetBusy(bool busy)
    {
        this.UseWaitCursor = busy;
        this.Cursor = busy ? Cursors.WaitCursor : Cursors.Default;
    }

    /// <summary>
    /// Shows whether the settings database can be used; without it nothing can be saved
    /// </summary>
    public void SetDatabaseAvailable(bool available)
    {
        this.databaseAvailable = available;
        this.saveButton.Enabled = this.modified && available;
    }

    /// <summary>
    /// Shows the language in use
    /// </summary>
    public void SelectCulture(MessageCatalog.MessageLevel level)
    {
        SetChoice(this.cultureList, level);
    }

    public void ShowCountdownState()
    {
        ShowState("Waiting", true, true);
    }

    public void ShowIdleState()
    {
        ShowState("Idle", true, true);
    }

    public void ShowConnectingState()
    {
        ShowState("Connecting", false, false);
    }

    public void ShowConnectedState()
    {
        ShowState("Connected", true, true);
    }

    public void ShowDisconnectedState()
    {
        ShowState("Disconnected", true, false);
    }

    public void ShowActiveState()
    {
        ShowState("Project active", true, true);
        this.activateButton.Text = "Deactivate";
    }

    public void ShowInactiveState()
    {
        ShowState("Project inactive", true, true);
        this.activateButton.Text = "Activate";
    }

    public void ShowAbortedState()
    {
        ShowState("Start cancelled", true, true);
    }
    #endregion

    #region Private methods
    private void ShowState(string state, bool canConnect, bool canActivate)
    {
        this.stateLabel.Text = state;
        this.connectButton.Enabled = canConnect;
        this.activateButton.Enabled = canActivate;
    }
    #endregion
}
