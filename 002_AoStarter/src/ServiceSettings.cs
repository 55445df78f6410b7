using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Provides the settings of the services to start
/// </summary>
public sealed class ServiceSettings
{
    #region Fields and properties
    /// <summary>
    /// List of the items
    /// </summary>
    private IList<DomainItem> mItems;

    /// <summary>
    /// The selected item
    /// </summary>
    private DomainItem mDefaultItem;

    /// <summary>
    /// List of the secondary items
    /// </summary>
    private IList<DomainItem> mSecondaryItems;

    /// <summary>
    /// The selected secondary item
    /// </summary>
    private DomainItem mSecondaryDefaultItem;

    /// <summary>
    /// Where the automatic start is registered
    /// </summary>
    private AutoStartRegistry.AutoStartMode mMode;

    /// <summary>
    /// Start delay
    /// </summary>
    private uint mStartDelay;

    /// <summary>
    /// Stop delay
    /// </summary>
    private uint mStopDelay;

    /// <summary>
    /// Retry count
    /// </summary>
    private uint mRetryCount;

    /// <summary>
    /// Timeout
    /// </summary>
    private uint mTimeout;

    /// <summary>
    /// Label of the settings
    /// </summary>
    private string mLabel;

    #endregion

    #region Ctor

    /// <summary>
    /// Instantiates a new instance of the <see cref="ServiceSettings"/> class
    /// </summary>
    public ServiceSettings()
    {
        // The selected items start with an empty name and an empty identifier, which marks them as
        // not yet resolved against a list.
        this.mItems = new List<DomainItem>();
        this.mDefaultItem = new DomainItem(string.Empty);
        this.mSecondaryItems = new List<DomainItem>();
        this.mSecondaryDefaultItem = new DomainItem(string.Empty);
        /* Default values */
        this.SetMode(AutoStartRegistry.AutoStartMode.Inactive);
        // Default values: start delay 20, stop delay 10, retry count 5 and timeout 2000, in the
        // units the consumers of these settings use.
        this.SetStartDelay(20);
        this.SetStopDelay(10);
        this.SetRetryCount(5);
        this.SetTimeout(2000);
    }

    #endregion

    #region Accessors and Mutators

    /// <summary>
    /// Returns the list of the items
    /// </summary>
    /// <returns>List of the items</returns>
    public IList<DomainItem> GetItems()
    {
        return this.mItems;
    }

    /// <summary>
    /// Defines the list of the items
    /// Completes the name of the selected item if it has none
    /// </summary>
    /// <param name="items">List of the items</param>
    public void SetItems(IList<DomainItem> items)
    {
        // The list is kept by reference, not copied; a selection still without a name gets its
        // name from the new list.
        this.mItems = items;
        if (this.mDefaultItem.GetName() == string.Empty)
        {
            refreshDefaultItem();
        }
    }

    /// <summary>
    /// Returns the selected item
    /// </summary>
    /// <returns>Selected item</returns>
    public DomainItem GetDefaultItem()
    {
        return this.mDefaultItem;

    }

    /// <summary>
    /// Defines the selected item
    /// </summary>
    /// <param name="defaultItem">Selected item</param>
    public void SetDefaultItem(DomainItem defaultItem)
    {
        // The given item is stored by reference, so filling in its name also changes the caller's
        // object.
        this.mDefaultItem = defaultItem;
        if (this.mDefaultItem.GetName() == string.Empty)
        {
            refreshDefaultItem();
        }
    }

    /// <summary>
    /// Gets the list of the secondary items
    /// </summary>
    /// <returns>List of the secondary items</returns>
    public IList<DomainItem> GetSecondaryItems()
    {
        return this.mSecondaryItems;
    }

    /// <summary>
    /// Defines the list of the secondary items
    /// </summary>
    /// <param name="secondaryItems">List of the secondary items</param>
    public void SetSecondaryItems(IList<DomainItem> secondaryItems)
    {
        this.mSecondaryItems = secondaryItems;
        if (this.mSecondaryDefaultItem.GetName() == string.Empty)
        {
            refreshSecondaryDefaultItem();
        }
    }

    /// <summary>
    /// Gets the selected secondary item
    /// </summary>
    /// <returns>Selected secondary item</returns>
    public DomainItem GetSecondaryDefaultItem()
    {
        return this.mSecondaryDefaultItem;
    }

    /// <summary>
    /// Defines the selected secondary item
    /// </summary>
    /// <param name="secondaryDefaultItem">Selected secondary item</param>
    public void SetSecondaryDefaultItem(DomainItem secondaryDefaultItem)
    {
        this.mSecondaryDefaultItem = secondaryDefaultItem;
        if (this.mSecondaryDefaultItem.GetName() == string.Empty)
        {
            refreshSecondaryDefaultItem();
        }
    }

    /// <summary>
    /// Gets where the automatic start is registered
    /// </summary>
    /// <returns>Where the automatic start is registered</returns>
    public AutoStartRegistry.AutoStartMode GetMode()
    {
        return this.mMode;
    }

    /// <summary>
    /// Defines where the automatic start is registered
    /// </summary>
    /// <param name="mode">Where the automatic start is registered</param>
    public void SetMode(AutoStartRegistry.AutoStartMode mode)
    {
        this.mMode = mode;
    }

    /// <summary>
    /// Gets the start delay
    /// </summary>
    /// <returns>Start delay</returns>
    public uint GetStartDelay()
    {
        return this.mStartDelay;
    }

    /// <summary>
    /// Defines the start delay
    /// </summary>
    /// <param name="startDelay">Start delay</param>
    public void SetStartDelay(uint startDelay)
    {
        this.mStartDelay = startDelay;
    }

    /// <summary>
    /// Gets the stop delay
    /// </summary>
    /// <returns>Stop delay</returns>
    public uint GetStopDelay()
    {
        return this.mStopDelay;
    }

    /// <summary>
    /// Defines the stop delay
    /// </summary>
    /// <param name="stopDelay">Stop delay</param>
    public void SetStopDelay(uint stopDelay)
    {
        this.mStopDelay = stopDelay;
    }

    /// <summary>
    /// Gets the retry count
    /// </summary>
    /// <returns>Retry count</returns>
    public uint GetRetryCount()
    {
        return this.mRetryCount;
    }

    /// <summary>
    /// Defines the retry count
    /// </summary>
    /// <param name="retryCount">Retry count</param>
    public void SetRetryCount(uint retryCount)
    {
        this.mRetryCount = retryCount;
    }

    /// <summary>
    /// Gets the timeout
    /// </summary>
    /// <returns>Timeout</returns>
    public uint GetTimeout()
    {
        return this.mTimeout;
    }

    /// <summary>
    /// Defines the timeout
    /// </summary>
    /// <param name="timeout">Timeout</param>
    public void SetTimeout(uint timeout)
    {
        this.mTimeout = timeout;
    }

    /// <summary>
    /// Gets the label of the settings
    /// </summary>
    /// <returns>Label of the settings</returns>
    public string GetLabel()
    {
        return this.mLabel;
    }

    /// <summary>
    /// Defines the label of the settings
    /// </summary>
    /// <param name="label">Label of the settings</param>
    public void SetLabel(string label)
    {
        this.mLabel = label;
    }


    #endregion

    #region Public methods

    /// <summary>
    /// Creates a copy of the settings
    /// </summary>
    /// <returns>Copy of the settings</returns>
    public ServiceSettings Clone()
    {
        // The copy starts from the defaults and then takes the other's values; the lists and the
        // label are not copied.
        ServiceSettings copy = new ServiceSettings();
        copy.CopyFrom(this);
        return copy;
    }

    /// <summary>
    /// Copies the values of the given settings
    /// </summary>
    /// <param name="other">Settings to copy</param>
    public void CopyFrom(ServiceSettings other)
    {
        // The selected items are shared with the source rather than duplicated, so renaming one
        // renames both.
        this.SetDefaultItem(other.GetDefaultItem());
        this.SetSecondaryDefaultItem(other.GetSecondaryDefaultItem());
        this.SetMode(other.GetMode());
        this.SetStartDelay(other.GetStartDelay());
        this.SetStopDelay(other.GetStopDelay());
        this.SetTimeout(other.GetTimeout());
        this.SetRetryCount(other.GetRetryCount());
    }

    /// <summary>
    /// Tells whether the given settings hold the same values
    /// </summary>
    /// <param name="other">Settings to compare</param>
    /// <returns>True if the values are the same</returns>
    public bool SameAs(ServiceSettings other)
    {
        // Items are compared by identifier only, so a name difference alone does not make the
        // settings differ; the label is not compared.
        return this.GetDefaultItem().GetId() == other.GetDefaultItem().GetId()
            && this.GetSecondaryDefaultItem().GetId() == other.GetSecondaryDefaultItem().GetId()
            && this.GetMode() == other.GetMode()
            && this.GetStartDelay() == other.GetStartDelay()
            && this.GetTimeout() == other.GetTimeout()
            && this.GetStopDelay() == other.GetStopDelay()
            && this.GetRetryCount() == other.GetRetryCount();
    }

    #endregion

    #region Privates methods

    /// <summary>
    /// Completes the name of the selected item from the list of the items
    /// </summary>
    private void refreshDefaultItem()
    {
        fillNameFromList(this.GetItems(), this.mDefaultItem);
    }

    /// <summary>
    /// Completes the name of the selected secondary item from the list of the secondary items
    /// </summary>
    private void refreshSecondaryDefaultItem()
    {
        fillNameFromList(this.GetSecondaryItems(), this.mSecondaryDefaultItem);
    }

    /// <summary>
    /// Gives the item the name of the item of the list having the same identifier
    /// </summary>
    /// <param name="items">List of the items</param>
    /// <param name="current">Item to complete</param>
    private void fillNameFromList(IList<DomainItem> items, DomainItem current)
    {
        // The first item with the same identifier wins; when none matches, the name stays empty.
        DomainItem found = items.FirstOrDefault(item => item.GetId() == current.GetId());
        if (found != null)
        {
            current.SetName(found.GetName());
        }
    }

    #endregion
}
