namespace KnxConsole150.Properties
{
    /// <summary>
    /// Program settings. User settings are saved per user (user.config); DbConnectionString is an
    /// application setting that App.config (KnxConsole150.dll.config) may override.
    /// </summary>
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public Settings()
        {
            // user.config lies below the user's local data folder; off Windows .NET gives no path
            // for that folder while it does not exist, and Save() then throws.
            global::System.Environment.GetFolderPath(global::System.Environment.SpecialFolder.LocalApplicationData, global::System.Environment.SpecialFolderOption.Create);
        }

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Autostart
        {
            get { return ((bool)(this["Autostart"])); }
            set { this["Autostart"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("8090")]
        public ushort Port
        {
            get { return ((ushort)(this["Port"])); }
            set { this["Port"] = value; }
        }

        /// <summary>
        /// 0 = no HTTPS listener (HttpListener does no TLS off Windows).
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public ushort SslPort
        {
            get { return ((ushort)(this["SslPort"])); }
            set { this["SslPort"] = value; }
        }

        /// <summary>
        /// Log table size limit in megabytes.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("250")]
        public int ArchiveLimit
        {
            get { return ((int)(this["ArchiveLimit"])); }
            set { this["ArchiveLimit"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("keyrings")]
        public string KeyRingFolderPath
        {
            get { return ((string)(this["KeyRingFolderPath"])); }
            set { this["KeyRingFolderPath"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string CertificateThumbprint
        {
            get { return ((string)(this["CertificateThumbprint"])); }
            set { this["CertificateThumbprint"] = value; }
        }

        /// <summary>
        /// Seconds telegrams wait in the queue of a client that is not connected; 0 = no limit.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int TelegramBufferTime
        {
            get { return ((int)(this["TelegramBufferTime"])); }
            set { this["TelegramBufferTime"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Host=127.0.0.1;Port=55432;Database=knxconsole150;Username=knxconsole150;Password=knxconsole150")]
        public string DbConnectionString
        {
            get { return ((string)(this["DbConnectionString"])); }
        }
    }
}
