using System.Collections.Generic;

namespace Vis.Lotse.SymConSchemas
{
    /// <summary>
    /// Queries on one SymCon pool: its room types, categories and sym cons, and what a sym con
    /// string stands for. A schema from <see cref="SymConSchemaPool"/> is already configured.
    /// </summary>
    public interface ISymConSchema
    {
        /// <summary>
        /// The prefix every sym con string of this schema starts with.
        /// </summary>
        string GetSchemaPrefix();

        /// <summary>
        /// The room types: name and translated name.
        /// </summary>
        IList<Pair<string, string>> GetRoomTypes();

        /// <summary>
        /// The categories of a room type: name and translated name.
        /// </summary>
        IList<Pair<string, string>> GetConfCategories(string pRoomTypeName);

        /// <summary>
        /// The sym con string and its translated name for a category, sym con, zero-based index
        /// and installation variant, or null.
        /// </summary>
        Pair<string, string> GetSymCon(string pConfigurationCategory, string pTypeName, int pIndex, string pInstVariantName);

        /// <summary>
        /// The translated form of a sym con string, or empty when it does not parse.
        /// </summary>
        string GetLocalizedSymCon(string pLocalizedSymCon);

        /// <summary>
        /// Splits a sym con string into category, sym con, number and installation variant.
        /// </summary>
        bool ParseSymCon(string pSymConStr, out string pOutCategory, out string pOutSymCon, out int pOutConfigurationNameId, out string pOutConfigurationName);

        /// <summary>
        /// The connection attributes of a sym con string with their address infos.
        /// </summary>
        IList<MatchingConf> GetMatchingConf(string pSymCon);

        /// <summary>
        /// The user-defined connection attributes of a sym con.
        /// </summary>
        IList<ConAttributeInfo> GetConnectionAttributeInfos(string pSymCon);

        /// <summary>
        /// Splits a group address "main/middle/sub" into its groups.
        /// </summary>
        bool ParseAddressInfo(string pAddress, out int pMainGroup, out int pMiddleGroup, out int pSubGroup);
    }
}
