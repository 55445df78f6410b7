using System.Collections.Generic;

/// <summary>
/// Provides the localized strings presented to the user
/// </summary>
public sealed partial class MessageCatalog
{
    #region Fields - Properties

    /// <summary>
    /// Dictionary which takes for key the kind of message and gives its text
    /// </summary>
    private static IDictionary<MessageLevel, string> mMessagesByKind;

    /// <summary>
    /// Dictionary which takes for key the text of the message
    /// Each value of the dictionary contains the kind and the description of the message
    /// </summary> 
    private static IDictionary<string, MessageInfo> mMessagesByKey;

    /// <summary>
    /// Default key to be applied
    /// </summary>
    private static string mDefaultKey;
    #endregion
    #region Class Ctor
    /// <summary>
    /// Setup static resources
    /// </summary>
    static MessageCatalog()
    {
        // Both dictionaries are filled once in the static constructor and are returned directly by
        // the getters, so any caller change is shared by all users.
        setMessagesByKind(new Dictionary<MessageLevel, string>());
        // Only the LocalMachine and CurrentUser kinds get an entry; there is no text for an
        // inactive kind, so lookups for it fail.
        GetMessagesByKind().Add(MessageLevel.LocalMachine, StringDecoder.Lookup(-222779171));
        GetMessagesByKind().Add(MessageLevel.CurrentUser, StringDecoder.Lookup(-222779180));

        //Locals strings to display to the user
        setMessagesByKey(new Dictionary<string, MessageInfo>());
        // The keys here must be the same strings used in GetMessagesByKind so the two dictionaries
        // can be mapped both ways.
        GetMessagesByKey().Add(StringDecoder.Lookup(-222779171), new MessageInfo(MessageLevel.LocalMachine, StringDecoder.Lookup(-222779093)));
        GetMessagesByKey().Add(StringDecoder.Lookup(-222779180), new MessageInfo(MessageLevel.CurrentUser, StringDecoder.Lookup(-222779084)));

        //Default key
        setDefaultKey(StringDecoder.Lookup(-222779171));
    }
    #endregion
    #region Public Static methods
    /// <summary>
    /// Gets the dictionary which contains the pairs &lt;kind, text&gt;
    /// </summary>
    /// <returns>Dictionary of texts by kind</returns>
    public static IDictionary<MessageLevel, string> GetMessagesByKind()
    {
        return mMessagesByKind;
    }

    /// <summary>
    /// Gets the dictionary containing the pairs &lt;text, descriptor&gt;
    /// </summary>
    /// <returns>Dictionary of descriptors by text</returns>
    public static IDictionary<string, MessageInfo> GetMessagesByKey()
    {
        return MessageCatalog.mMessagesByKey;

    }

    /// <summary>
    /// Gets the default key
    /// </summary>
    /// <returns>Default key</returns>
    public static string GetDefaultKey()
    {
        return MessageCatalog.mDefaultKey;
    }
    #endregion
    #region Private static methods
    private static void setDefaultKey(string defaultKey)
    {
        MessageCatalog.mDefaultKey = defaultKey;
    }
    private static void setMessagesByKind(IDictionary<MessageLevel, string> messagesByKind)
    {
        MessageCatalog.mMessagesByKind = messagesByKind;
    }

    private static void setMessagesByKey(IDictionary<string, MessageInfo> messagesByKey)
    {
        MessageCatalog.mMessagesByKey = messagesByKey;
    }
    #endregion
    #region Inner class
    /// <summary>
    /// Describes a message: its kind and its text
    /// </summary>
    public sealed class MessageInfo
    {
        /// <summary>
        /// Kind of the message
        /// </summary>
        private MessageLevel mKind;

        /// <summary>
        /// Text of the message
        /// </summary>
        private string mText;

        /// <summary>
        /// Initialize a new instance of the <see cref="MessageInfo"/> class
        /// </summary>
        /// <param name="kind">Kind of the message</param>
        /// <param name="text">Text of the message</param>
        public MessageInfo(MessageLevel kind, string text)
        {
            setKind(kind);
            setText(text);
        }

        /// <summary>
        /// Gets the kind of the message
        /// </summary>
        /// <returns>Kind of the message</returns>
        public MessageLevel GetKind()
        {
            return this.mKind;
        }

        private void setKind(MessageLevel kind)
        {
            this.mKind = kind;
        }

        /// <summary>
        /// Gets the text of the message
        /// </summary>
        /// <returns>Text of the message</returns>
        public string GetText()
        {
            return this.mText;
        }

        private void setText(string text)
        {
            this.mText = text;
        }
    }
    #endregion
}
