/// <summary>
/// Provides the localized strings presented to the user
/// </summary>
public sealed partial class MessageCatalog
{
    /// <summary>
    /// Kind of a message: it selects the language of the strings
    /// </summary>
    public enum MessageLevel
    {
        /// <summary>
        /// Language of the local machine (the default)
        /// </summary>
        LocalMachine = 1,
        /// <summary>
        /// Language of the current user
        /// </summary>
        CurrentUser = 2
    }
}
