using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI.WebControls;
using log4net;
using Vis.Lotse.SymConSchemas;

/// <summary>
/// This class can be used as a wrapper for the lotse_sym_con_schema.xml.
/// </summary>
internal sealed class SymConSchemaProvider : ISymConSchema
{
    private static readonly ILog LOG = LogManager.GetLogger(typeof(SymConSchemaProvider));

    public static readonly string rootPrefix = "Lotse";
    private static readonly string USER_DEFINED_CON_ATTR_CONFIGURATION_NAME = "User defined";

    // separator between the parts of a symcon
    private static readonly string PREFIX_CON_ATTR_SEP = ResourceStringLoader.GetString(1387524189);
    // separator between the parts of the schema prefix
    private static readonly string SCHEMA_PREFIX_SEP = ResourceStringLoader.GetString(1387527215);
    // separator between the groups of a GA tag
    private static readonly string GA_SEP = ResourceStringLoader.GetString(1387527308);
    private static readonly string LOTSE_SYM_CON_TYPE_NAME = ResourceStringLoader.GetString(1387527359);
    private static readonly string SWITCHTYPE_VALUE_CONSTRAIN = ResourceStringLoader.GetString(1387526374);

    private ModuleModel lotseSysModel;
    // symbolic type name
    private string symbolicTypeLower;
    // symbolic name of installation variant.
    private string symConInstVariant;
    // unique number of an installation variant.
    private int instVariantId;
    // the schema prefix.
    private string schemaPrefix;
    // tag name origin
    private string tagNameOrigin;

    // dictionary, key: type of a sym con, value: handler that adds its symcons
    private Dictionary<Type, EntryHandler> generators = new Dictionary<Type, EntryHandler>();

    // gas and gas sets
    private HashSet<string> GAS_STATUS_OFF = new HashSet<string>() { "0", "GA_OFF", "GA_INACTIVE" };
    private HashSet<string> GAS_STATUS_ON = new HashSet<string>() { "1", "GA_ON", "GA_ACTIVE" };
    private HashSet<string> GAS_STATUS_LEVEL_0 = new HashSet<string>() { "0%", "GA_STATUS_LEVEL_0", "GA_0%" };
    private HashSet<string> GAS_STATUS_LEVEL_100 = new HashSet<string>() { "100%", "GA_STATUS_LEVEL_100", "GA_100%" };
    private HashSet<string> GAS_STATUS_LEVEL_LESS = new HashSet<string>() { ResourceStringLoader.GetString(1387526445), ResourceStringLoader.GetString(1387526623) };
    private HashSet<string> GAS_STATUS_LEVEL_MORE = new HashSet<string>() { ResourceStringLoader.GetString(1387526606), ResourceStringLoader.GetString(1387526633) };
    private List<HashSet<string>> STATUS_GAS_SETS_IN_PRIORITY_ORDER = new List<HashSet<string>>();
    private HashSet<string> CENTRAL_GAS_TRUE_FALSE = new HashSet<string>() { "0/0/8", "0/0/4" };
    private HashSet<string> CENTRAL_GAS_FALSE = new HashSet<string>() { "0/0/8" };
    private HashSet<string> CENTRAL_GAS_SLAT_MOVE = new HashSet<string>() { ResourceStringLoader.GetString(1387526585), "0/0/6", ResourceStringLoader.GetString(1387526721), ResourceStringLoader.GetString(1387526734), "0/0/4" };
    private HashSet<string> CENTRAL_GAS_SLAT_MOVE_NO_0_0_6 = new HashSet<string>() { ResourceStringLoader.GetString(1387526585), ResourceStringLoader.GetString(1387526721), ResourceStringLoader.GetString(1387526734), "0/0/4" };
    private HashSet<string> CENTRAL_GAS_MOVE = new HashSet<string>() { ResourceStringLoader.GetString(1387526782), ResourceStringLoader.GetString(1387526766), ResourceStringLoader.GetString(1387526686), "0/0/4" };
    private HashSet<string> CENTRAL_GAS_CENTRAL_1 = new HashSet<string>() { "0/0/4", ResourceStringLoader.GetString(1387526705) };
    private HashSet<string> CENTRAL_GAS_CENTRAL_2 = new HashSet<string>() { "0/0/4", ResourceStringLoader.GetString(1387526694) };
    private HashSet<string> CENTRAL_GAS_BINARY = new HashSet<string>() { "0/0/4" };
    private HashSet<string> CENTRAL_GAS_LIGHT = new HashSet<string>() { "0/0/4", ResourceStringLoader.GetString(1387526850), ResourceStringLoader.GetString(1387526886) };
    private HashSet<string> CENTRAL_GAS_ZERO = new HashSet<string>() { "0/0/4", ResourceStringLoader.GetString(1387526789) };
    private HashSet<string> CENTRAL_GAS_90 = new HashSet<string>() { "0/0/4", ResourceStringLoader.GetString(1387526789) };
    private HashSet<string> CENTRAL_GAS_WINDOW = new HashSet<string>() { "0/0/4" };
    private HashSet<string> CENTRAL_GAS_BLIND = new HashSet<string>() { "0/0/4" };

    private HashSet<string> STATUS_GAS_SET_OFF_ON = new HashSet<string>() { "0", "GA_OFF", "GA_INACTIVE", "1", "GA_ON", "GA_ACTIVE" };
    private HashSet<string> STATUS_GAS_SET_LEVEL_0_100 = new HashSet<string>() { "0%", "GA_STATUS_LEVEL_0", "GA_0%", "100%", "GA_STATUS_LEVEL_100", "GA_100%" };
    private HashSet<string> STATUS_GAS_SET_OFF = new HashSet<string>() { "0", "GA_OFF", "GA_INACTIVE" };
    private HashSet<string> STATUS_GAS_SET_BLIND = new HashSet<string>() { "0%", "GA_STATUS_LEVEL_0", "GA_0%" };
    private HashSet<string> STATUS_GAS_SET_LINEAR = new HashSet<string>() { ResourceStringLoader.GetString(1387526445), ResourceStringLoader.GetString(1387526623), ResourceStringLoader.GetString(1387526606), ResourceStringLoader.GetString(1387526633) };
    private HashSet<string> STATUS_GAS_SET_LEVEL_LESS = new HashSet<string>() { ResourceStringLoader.GetString(1387526445), ResourceStringLoader.GetString(1387526623) };
    private HashSet<string> CENTRAL_GAS_POSITION = new HashSet<string>() { ResourceStringLoader.GetString(1387526585), ResourceStringLoader.GetString(1387526721), ResourceStringLoader.GetString(1387526734), "0/0/4" };
    private HashSet<string> STATUS_GAS_SET_ON = new HashSet<string>() { "1", "GA_ON", "GA_ACTIVE" };
    private HashSet<string> STATUS_GAS_SET_LEVEL_100 = new HashSet<string>() { "100%", "GA_STATUS_LEVEL_100", "GA_100%" };
    private HashSet<string> STATUS_GAS_SET_LEVEL_MORE = new HashSet<string>() { ResourceStringLoader.GetString(1387526606), ResourceStringLoader.GetString(1387526633) };

    // central gas sets
    private IDictionary<string, List<HashSet<string>>> CENTRAL_GAS_SETS_IN_PRIORITY_ORDER = new Dictionary<string, List<HashSet<string>>>();

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="pSchema">The root element of lotse_sym_con_schema.xml.</param>
    public SymConSchemaProvider(ModuleModel pSchema)
    {
        // root object
        lotseSysModel = pSchema;

        // symbolic type
        symbolicTypeLower = lotseSysModel.GetSourcePath();

        // handlers that add the symcons of a sym con
        generators[typeof(SimpleDeclaration)] = new EntryHandler((pSink, pCategory, pSymCon, pInstVariant) =>
        {
            // A null variant means the symcons of every variant are added, ordered by the
            // variant's field name.
            if (pInstVariant == null)
            {
                AddSymConsForAllInstVariants(pSink, pCategory, pSymCon.Name, pSymCon.GetPath());
            }
            else
            {
                AddSymConsForInstVariant(pSink, pCategory, pSymCon.Name, pSymCon.GetPath(), pInstVariant);
            }
        });
        // A plain declaration adds exactly one entry with neither index nor variant, whatever
        // variant is passed in.
        generators[typeof(PlainDeclaration)] = new EntryHandler((pSink, pCategory, pSymCon, pInstVariant) =>
        {
            pSink.AddEntry(GetSchemaPrefix() + PREFIX_CON_ATTR_SEP + pCategory + PREFIX_CON_ATTR_SEP + pSymCon.Name, pSymCon.GetPath());
        });
        generators[typeof(IndexedDeclaration)] = new EntryHandler((pSink, pCategory, pSymCon, pInstVariant) =>
        {
            IndexedDeclaration indexedSymCon = pSymCon as IndexedDeclaration;
            if (indexedSymCon != null)
            {
                // Both bounds are inclusive, so indices 1 to 3 give three entries; if the start
                // index is greater than the end index nothing is added.
                for (int i = indexedSymCon.GetStartIndex(); i <= indexedSymCon.GetEndIndex(); i++)
                {
                    pSink.AddEntry(string.Concat(new object[] { GetSchemaPrefix(), PREFIX_CON_ATTR_SEP, pCategory, PREFIX_CON_ATTR_SEP, indexedSymCon.Name, PREFIX_CON_ATTR_SEP, i }), string.Concat(indexedSymCon.GetPath(), PREFIX_CON_ATTR_SEP, i));
                }
            }
        });
        generators[typeof(SizedDeclaration)] = new EntryHandler(AddSizedSymCons);

        // installation variant
        STATUS_GAS_SETS_IN_PRIORITY_ORDER.Add(GAS_STATUS_ON);
        STATUS_GAS_SETS_IN_PRIORITY_ORDER.Add(GAS_STATUS_LEVEL_100);
        STATUS_GAS_SETS_IN_PRIORITY_ORDER.Add(GAS_STATUS_LEVEL_MORE);
        STATUS_GAS_SETS_IN_PRIORITY_ORDER.Add(GAS_STATUS_OFF);
        STATUS_GAS_SETS_IN_PRIORITY_ORDER.Add(GAS_STATUS_LEVEL_0);
        STATUS_GAS_SETS_IN_PRIORITY_ORDER.Add(GAS_STATUS_LEVEL_LESS);

        List<HashSet<string>> twoGASets;

        // The first list entry has the highest priority; a set holding both "0/0/8" and "0/0/4"
        // matches the true/false set before the set with "0/0/8" alone.
        twoGASets = new List<HashSet<string>>();
        twoGASets.Add(CENTRAL_GAS_TRUE_FALSE);
        twoGASets.Add(CENTRAL_GAS_FALSE);
        CENTRAL_GAS_SETS_IN_PRIORITY_ORDER.Add(ResourceStringLoader.GetString(1387526838), twoGASets);

        // The full slat set with "0/0/6" is tried before the same set without it, so the larger
        // match wins when both fit.
        twoGASets = new List<HashSet<string>>();
        twoGASets.Add(CENTRAL_GAS_SLAT_MOVE);
        twoGASets.Add(CENTRAL_GAS_SLAT_MOVE_NO_0_0_6);
        CENTRAL_GAS_SETS_IN_PRIORITY_ORDER.Add(ResourceStringLoader.GetString(1387526826), twoGASets);

        List<HashSet<string>> oneGASet;

        oneGASet = new List<HashSet<string>>();
        oneGASet.Add(CENTRAL_GAS_MOVE);
        CENTRAL_GAS_SETS_IN_PRIORITY_ORDER.Add(ResourceStringLoader.GetString(1387527006), oneGASet);

        oneGASet = new List<HashSet<string>>();
        oneGASet.Add(CENTRAL_GAS_CENTRAL_1);
        CENTRAL_GAS_SETS_IN_PRIORITY_ORDER.Add(ResourceStringLoader.GetString(1387527027), oneGASet);

        oneGASet = new List<HashSet<string>>();
        oneGASet.Add(CENTRAL_GAS_CENTRAL_2);
        CENTRAL_GAS_SETS_IN_PRIORITY_ORDER.Add(ResourceStringLoader.GetString(1387527013), oneGASet);

        oneGASet = new List<HashSet<string>>();
        oneGASet.Add(CENTRAL_GAS_BINARY);
        CENTRAL_GAS_SETS_IN_PRIORITY_ORDER.Add(ResourceStringLoader.GetString(1387526942), oneGASet);

        oneGASet = new List<HashSet<string>>();
        oneGASet.Add(CENTRAL_GAS_LIGHT);
        CENTRAL_GAS_SETS_IN_PRIORITY_ORDER.Add(ResourceStringLoader.GetString(1387526967), oneGASet);

        oneGASet = new List<HashSet<string>>();
        oneGASet.Add(CENTRAL_GAS_ZERO);
        CENTRAL_GAS_SETS_IN_PRIORITY_ORDER.Add(ResourceStringLoader.GetString(1387527127), oneGASet);

        oneGASet = new List<HashSet<string>>();
        oneGASet.Add(CENTRAL_GAS_90);
        CENTRAL_GAS_SETS_IN_PRIORITY_ORDER.Add(ResourceStringLoader.GetString(1387527153), oneGASet);

        oneGASet = new List<HashSet<string>>();
        oneGASet.Add(CENTRAL_GAS_WINDOW);
        CENTRAL_GAS_SETS_IN_PRIORITY_ORDER.Add(ResourceStringLoader.GetString(1387527061), oneGASet);

        oneGASet = new List<HashSet<string>>();
        oneGASet.Add(CENTRAL_GAS_BLIND);
        CENTRAL_GAS_SETS_IN_PRIORITY_ORDER.Add(ResourceStringLoader.GetString(1387527054), oneGASet);

        List<HashSet<string>> fourGASets;

        // These four sets are tried in the order they are added; the first one wholly contained in
        // the queried set is returned.
        fourGASets = new List<HashSet<string>>();
        fourGASets.Add(STATUS_GAS_SET_OFF_ON);
        fourGASets.Add(STATUS_GAS_SET_LEVEL_0_100);
        fourGASets.Add(STATUS_GAS_SET_OFF);
        fourGASets.Add(STATUS_GAS_SET_BLIND);
        CENTRAL_GAS_SETS_IN_PRIORITY_ORDER.Add(ResourceStringLoader.GetString(1387527083), fourGASets);

        twoGASets = new List<HashSet<string>>();
        twoGASets.Add(STATUS_GAS_SET_LINEAR);
        twoGASets.Add(STATUS_GAS_SET_LEVEL_LESS);
        CENTRAL_GAS_SETS_IN_PRIORITY_ORDER.Add(ResourceStringLoader.GetString(1387527263), twoGASets);

        oneGASet = new List<HashSet<string>>();
        oneGASet.Add(CENTRAL_GAS_POSITION);
        CENTRAL_GAS_SETS_IN_PRIORITY_ORDER.Add(ResourceStringLoader.GetString(1387527289), oneGASet);

        List<HashSet<string>> threeGASets;

        threeGASets = new List<HashSet<string>>();
        threeGASets.Add(STATUS_GAS_SET_ON);
        threeGASets.Add(STATUS_GAS_SET_LEVEL_100);
        threeGASets.Add(STATUS_GAS_SET_LEVEL_MORE);
        CENTRAL_GAS_SETS_IN_PRIORITY_ORDER.Add(ResourceStringLoader.GetString(1387527185), threeGASets);
    }

    /// <summary>
    /// Compares two list items by their text.
    /// </summary>
    private static int CompareByText(ListItem pItem1, ListItem pItem2)
    {
        return pItem1.Text.CompareTo(pItem2.Text);
    }

    /// <summary>
    /// Get the symbolic type for this data model, e.g. Lotse.
    /// 
    /// <para>
    /// This symbolic type has to be unique among all other data models.
    /// </para>
    /// </summary>
    /// <returns></returns>
    public string GetSymbolicTypeName()
    {
        return symbolicTypeLower;
    }

    /// <summary>
    /// Method for the proper configuration of this data model. This method has to be called before
    /// other methods can be called.
    /// </summary>
    /// <param name="pSymConInstVariant">The symbolic name of the installation variant.</param>
    /// <param name="pInstVariantId">The unique number, identifier, of an installation variant. It
    /// is needed for the tag names.</param>
    /// <param name="pTagNameOrigin">The origin of all tag names.</param>
    public void Configure(string pSymConInstVariant, int pInstVariantId, string pTagNameOrigin)
    {
        symConInstVariant = pSymConInstVariant;
        instVariantId = pInstVariantId;
        // The schema prefix joins the symbolic type, the variant name and the variant id; every
        // symcon string built or parsed here starts with it, so it must be set before any of those
        // calls.
        schemaPrefix = symbolicTypeLower + SCHEMA_PREFIX_SEP + symConInstVariant + SCHEMA_PREFIX_SEP + pInstVariantId;
        tagNameOrigin = pTagNameOrigin;

        // The model is given the same prefix so that its pattern sets agree with the symcon
        // strings built here.
        if (lotseSysModel != null)
        {
            lotseSysModel.SetPatternPrefixes(schemaPrefix);
        }
    }

    /// <summary>
    /// Gets the schema prefix of this model.
    /// 
    /// <para>
    /// This schema prefix is build like this:
    /// [model symbolic name]-[installation variant symbolic name]-##
    /// </para>
    /// </summary>
    /// <returns></returns>
    public string GetSchemaPrefix()
    {
        return schemaPrefix;
    }

    /// <summary>
    /// Gets the room types.
    /// </summary>
    /// <returns></returns>
    public IList<Pair<string, string>> GetRoomTypes()
    {
        PairSink collector = new PairSink();
        AddRoomTypes(collector);
        return collector.GetPairs().AsReadOnly();
    }

    /// <summary>
    /// Gets the room types.
    /// </summary>
    /// <returns></returns>
    public IList<ListItem> GetRoomTypesAsListItems()
    {
        ListItemSink collector = new ListItemSink();
        AddRoomTypes(collector);
        // The list is sorted in place by its text; GetRoomTypes returns the same entries unsorted
        // in model order.
        collector.GetItems().Sort(CompareByText);
        return collector.GetItems();
    }

    /// <summary>
    /// Adds all room types to a collector.
    /// </summary>
    /// <param name="pCollector">The collector.</param>
    private void AddRoomTypes(IPairSink pCollector)
    {
        foreach (KeyValuePair<string, FieldDefinition> entry in lotseSysModel.GetFields())
        {
            pCollector.AddEntry(entry.Value.Name, entry.Value.GetFieldName());
        }
    }

    /// <summary>
    /// Gets the configuration category and subcategory for a symcon.
    /// 
    /// <para>
    /// By design, if there are subcategories present, the subcategory comes first and then the main category.
    /// </para>
    /// </summary>
    /// <param name="pSymCon">The symcon.</param>
    /// <param name="pOutCategory">The category</param>
    /// <param name="pOutSubcategory">The subcategory</param>
    public void GetConfCategoryAndSubCategoryForSymCon(string pSymCon, out string pOutCategory, out string pOutSubcategory)
    {
        NamespaceNode category;
        // flag which indicates whether a category name was found or not
        bool found = false;

        pOutCategory = string.Empty;
        pOutSubcategory = string.Empty;

        Declaration baseSymCon;
        string symConName;
        IDictionary<string, NamespaceNode> confCategories;
        NamespaceNode confCategory;
        string lRoomTypeName = string.Empty; 

        baseSymCon = null;
        int confIndex = 0;
        FieldDefinition confName = null;

        if (parseSymCon(pSymCon, out lRoomTypeName, out baseSymCon, out confIndex, out confName))
        {
            symConName = baseSymCon.Name;

            confCategories = null;

            lotseSysModel.GetNamespaces().TryGetValue(lRoomTypeName, out confCategories);

            if (confCategories != null)
            {
                // go through all main categories and search SymCon 
                foreach (KeyValuePair<string, NamespaceNode> catEntry in confCategories)
                {
                    category = catEntry.Value;

                    // Categories with subcategories are searched only through their subcategories,
                    // never through their own types.
                    if (category.GetNestedNodes().Count != 0)
                    {
                        // subcategories present, search through them in a second inner loop 
                        foreach (KeyValuePair<string, NamespaceNode> subEntry in category.GetNestedNodes())
                        {
                            confCategory = subEntry.Value;
                            // TryGetValue overwrites baseSymCon even on failure, so after a miss
                            // it is null; later code here uses only symConName, taken before the loop.
                            if (confCategory.GetTypes().TryGetValue(symConName, out baseSymCon) == true)
                            {
                                pOutCategory = category.Name;
                                pOutSubcategory = confCategory.Name;

                                found = true;

                                // This break leaves only the inner loop; the check on found below
                                // ends the outer loop.
                                break;
                            }
                        }
                    }
                    else
                    if (category.GetTypes().TryGetValue(symConName, out baseSymCon))
                    {
                        pOutCategory = category.Name;
                        // Without subcategories, the subcategory output is the symcon's own name
                        // rather than a category name.
                        pOutSubcategory = baseSymCon.Name;

                        found = true;
                    }

                    if (found == true)
                    {
                        break;
                    }
                }
            }
        }
    }

    private void getCategoryAndSubCategory(string pSymCon, out NamespaceNode pCategory, out NamespaceNode pSubCategory)
    {
        NamespaceNode category;
        // flag which indicates whether a category name was found or not
        bool found = false;

        pCategory = null;
        pSubCategory = null;

        Declaration baseSymCon;
        string symConName;
        IDictionary<string, NamespaceNode> confCategories;
        NamespaceNode confCategory;
        string lRoomTypeName = string.Empty;

        baseSymCon = null;
        int confIndex = 0;
        FieldDefinition confName = null;

        if (parseSymCon(pSymCon, out lRoomTypeName, out baseSymCon, out confIndex, out confName))
        {
            symConName = baseSymCon.Name;

            confCategories = null;

            lotseSysModel.GetNamespaces().TryGetValue(lRoomTypeName, out confCategories);

            if (confCategories != null)
            {
                // go through all main categories and search SymCon 
                foreach (KeyValuePair<string, NamespaceNode> catEntry in confCategories)
                {
                    category = catEntry.Value;

                    if (category.GetNestedNodes().Count != 0)
                    {
                        // subcategories present, search through them in a second inner loop 
                        foreach (KeyValuePair<string, NamespaceNode> subEntry in category.GetNestedNodes())
                        {
                            confCategory = subEntry.Value;
                            if (confCategory.GetTypes().TryGetValue(symConName, out baseSymCon) == true)
                            {
                                pCategory = category;
                                pSubCategory = confCategory;

                                found = true;

                                break;
                            }
                        }
                    }
                    else
                    if (category.GetTypes().TryGetValue(symConName, out baseSymCon))
                    {
                        pCategory = category;
                        // Without subcategories, pSubCategory stays null; the icon lookup then
                        // falls back to the category.
                        pSubCategory = null;

                        found = true;
                    }

                    if (found == true)
                    {
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Gets the configuration categories, the main categories, and their related translated names
    /// for the given room type.
    /// </summary>
    /// <param name="pRoomTypeName">The room type.</param>
    public IList<Pair<string, string>> GetConfCategories(string pRoomTypeName)
    {
        PairSink collector = new PairSink();
        AddConfCategories(collector, pRoomTypeName);
        return collector.GetPairs().AsReadOnly();
    }

    /// <summary>
    /// Gets the configuration categories, the main categories, and their related translated names
    /// for the given room type, sorted by their text.
    /// </summary>
    /// <param name="pRoomTypeName">The room type.</param>
    public IList<ListItem> GetConfCategoriesAsListItems(string pRoomTypeName)
    {
        ListItemSink collector = new ListItemSink();
        AddConfCategories(collector, pRoomTypeName);
        collector.GetItems().Sort(CompareByText);
        return collector.GetItems();
    }

    /// <summary>
    /// Adds all configuration categories of a room type to a collector.
    /// </summary>
    /// <param name="pCollector">The collector</param>
    /// <param name="pRoomTypeName">The room type.</param>
    private void AddConfCategories(IPairSink pCollector, string pRoomTypeName)
    {
        IDictionary<string, NamespaceNode> categories = null;

        lotseSysModel.GetNamespaces().TryGetValue(pRoomTypeName, out categories);

        if (categories != null)
        {
            foreach (KeyValuePair<string, NamespaceNode> entry in categories)
            {
                if (LOG.IsDebugEnabled)
                {
                    LOG.Debug("[AddConfCategories] " + entry.Value.Name);
                }

                pCollector.AddEntry(entry.Value.Name, entry.Value.GetQualifiedName());
            }
        }
    }

    /// <summary>
    /// Gets the configuration for a category. There are two different behaviours which depend on the input parameters.
    /// 
    /// <para>
    /// 1, pConfigurationCategory is <code>null</code> or empty:
    /// That means, all available configurations, the SymCons,
    /// and their related translated names, for the given room type are returned.
    /// </para>
    /// <para>
    /// 2, pConfigurationCategory is not <code>null</code> or empty:
    /// That means, all available configurations, the SymCons,
    /// and their related translated names, for the given room type and given configuration
    /// category are returned.
    /// </para>
    /// </summary>
    /// <param name="pRoomTypeName">The room type name.</param>
    /// <param name="pConfigurationCategory">The main configuration category.</param>
    public IList<Pair<string, string>> GetConfigurations(string pRoomTypeName, string pConfigurationCategory)
    {
        PairSink collector = new PairSink();
        AddConfigurations(collector, pRoomTypeName, pConfigurationCategory);
        return collector.GetPairs().AsReadOnly();
    }

    /// <summary>
    /// Gets the configuration for a category. There are two different behaviours which depend on the input parameters.
    /// 
    /// <para>
    /// 1, pConfigurationCategory is <code>null</code> or empty:
    /// That means, all available configurations, the SymCons,
    /// and their related translated names, for the given room type are returned.
    /// </para>
    /// <para>
    /// 2, pConfigurationCategory is not <code>null</code> or empty:
    /// That means, all available configurations, the SymCons,
    /// and their related translated names, for the given room type and given configuration
    /// category are returned.
    /// </para>
    /// </summary>
    /// <param name="pRoomTypeName">The room type name.</param>
    /// <param name="pConfigurationCategory">The main configuration category.</param>
    public IList<ListItem> GetConfigurationsAsListItems(string pRoomTypeName, string pConfigurationCategory)
    {
        ListItemSink collector = new ListItemSink();
        AddConfigurations(collector, pRoomTypeName, pConfigurationCategory);
        collector.GetItems().Sort(CompareByText);
        return collector.GetItems();
    }

    /// <summary>
    /// Adds to a collector all configurations of a configuration category.
    /// </summary>
    /// <param name="pCollector">The collector.</param>
    /// <param name="pRoomTypeName">The room type.</param>
    /// <param name="pConfigurationCategory">The configuration category.</param>
    private void AddConfigurations(IPairSink pCollector, string pRoomTypeName, string pConfigurationCategory)
    {
        // all categories of the room type
        IDictionary<string, NamespaceNode> confCategories = null;

        if (lotseSysModel.GetNamespaces().TryGetValue(pRoomTypeName, out confCategories))
        {
            if (string.IsNullOrEmpty(pConfigurationCategory))
            {
                // no specific configuration category
                // get all from all categories.

                IDictionary<string, Declaration> confs = GetBaseSymCons(pRoomTypeName);

                if (confs != null)
                {
                    foreach (KeyValuePair<string, Declaration> entry in confs)
                    {
                        pCollector.AddEntry(entry.Value.Name, entry.Value.GetPath());
                    }
                }
            }
            else
            {
                NamespaceNode category = null;
                if (confCategories.TryGetValue(pConfigurationCategory, out category))
                {
                    if (category.GetNestedNodes().Count != 0)
                    {
                        // categories with subcategories.

                        AddConfigurationsWithSubCategories(pCollector, category.GetNestedNodes());
                    }
                    else
                    {
                        // categories without subcategories
                        // iterate over all sym cons.
                        AddConfigurationsWithoutSubCategories(pCollector, category);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds to a collector all configurations of sub-categories. The collector is not changed if parameter
    /// <code>pSubCategories</code> is empty.
    /// </summary>
    /// <param name="pCollector">The collector.</param>
    /// <param name="pSubCategories">The sub-categories.</param>
    private void AddConfigurationsWithSubCategories(IPairSink pCollector, IDictionary<string, NamespaceNode> pSubCategories)
    {
        foreach (KeyValuePair<string, NamespaceNode> entry in pSubCategories)
        {
            pCollector.AddEntry(entry.Value.Name, entry.Value.GetQualifiedName());
        }
    }

    /// <summary>
    /// Adds to a collector all configurations.
    /// </summary>
    /// <param name="pCollector">The collector.</param>
    /// <param name="pCategory">The category.</param>
    private void AddConfigurationsWithoutSubCategories(IPairSink pCollector, NamespaceNode pCategory)
    {
        foreach (KeyValuePair<string, Declaration> entry in pCategory.GetTypes())
        {
            pCollector.AddEntry(entry.Value.Name, entry.Value.GetPath());
        }
    }

    /// <summary>
    /// Gets the symbolic con for a specific configuration category. The prefix and suffix are added to the
    /// symbolic name. The installation variant has to exist, the maximum number of possible new symcons
    /// depends on this variant.
    /// 
    /// <para>
    /// For example: a LOTSE installation variant
    /// A supports twelve blinds, which means there exist twelve blind symcons, and another
    /// LOTSE installation variant B supports eight blinds, thus there exist eight blind symcons.
    /// </para>
    /// </summary>
    /// <param name="pConfigurationCategory">The configuration category.</param>
    /// <param name="pTypeName">The type name.</param>
    /// <param name="pIndex">Enumeration information for the configuration.</param>
    /// <param name="pInstVariantName">An installation variant name.</param>
    public Pair<string, string> GetSymCon(string pConfigurationCategory, string pTypeName, int pIndex, string pInstVariantName)
    {
        object[] t;
        object[] t2;
        Pair<string, string> pair = null;

        // pTypeNames are sym cons, e.g. BL, ...
        IDictionary<string, Declaration> confs = GetBaseSymCons(pConfigurationCategory);

        FieldDefinition instVariant = null;
        this.lotseSysModel.GetFields().TryGetValue(pInstVariantName, out instVariant);

        if (confs != null && instVariant != null)
        {
            // A negative index or an unknown variant or category gives null rather than a pair.
            if (pIndex >= 0)
            {
                Declaration conf = null;
                confs.TryGetValue(pTypeName, out conf);

                // The number of symcons a variant allows is alignment minus size plus one, so a
                // variant with alignment 12 and size 1 allows 12, and pIndex must lie in 0..11.
                int confNumber = instVariant.GetAlignment() - instVariant.GetSize() + 1;

                if (conf != null && pIndex < confNumber)
                {
                    t = new object[]
                    {
                    GetSchemaPrefix(),
                    PREFIX_CON_ATTR_SEP,
                    pConfigurationCategory,
                    PREFIX_CON_ATTR_SEP,
                    conf.Name,
                    PREFIX_CON_ATTR_SEP,
                    pIndex + 1,
                    PREFIX_CON_ATTR_SEP,
                    instVariant.Name
                    };
                    string symConStr_new = string.Concat(t);

                    t2 = new object[]
                    {
                    conf.GetPath(),
                    PREFIX_CON_ATTR_SEP,
                    pIndex + 1,
                    PREFIX_CON_ATTR_SEP,
                    instVariant.GetFieldName()
                    };
                    pair = new Pair<string, string>(symConStr_new, string.Concat(t2));
                }
            }
        }
        return pair;
    }

    /// <summary>
    /// Gets all symcons for one configuration category and one type name.
    /// 
    /// <para>
    /// For example: <code>BL, BL1, BL2, ..., BL15</code>
    /// </para>
    /// </summary>
    /// <param name="pRoomTypeName">The room type.</param>
    /// <param name="pConfigurationCategory">The configuration category.</param>
    /// <param name="pTypeName">A configuration type, for example <code>BL</code>.</param>
    /// <param name="pInstVariantName">An installation variant name.</param>
    public IList<Pair<string, string>> GetSymCons(string pRoomTypeName, string pConfigurationCategory, string pTypeName, string pInstVariantName)
    {
        PairSink collector = new PairSink();
        AddSymCons(collector, pRoomTypeName, pConfigurationCategory, pTypeName, pInstVariantName);
        return collector.GetPairs().AsReadOnly();
    }

    /// <summary>
    /// Gets the default switch type for a symcon.
    /// </summary>
    /// <param name="pConfigurationCategory">The configuration category.</param>
    /// <param name="pTypeName">A configuration type, for example <code>BL</code>.</param>
    /// <returns></returns>
    public string GetDefaultSwitchType(string pConfigurationCategory, string pTypeName)
    {
        string switchType = string.Empty;

        // pTypeNames are sym cons, e.g. BL, ...
        IDictionary<string, Declaration> confs = GetBaseSymCons(pConfigurationCategory);

        if (confs != null)
        {
            Declaration conf = null;
            confs.TryGetValue(pTypeName, out conf);

            if (conf != null)
            {
                switchType = conf.GetAlias();
            }
        }

        return switchType;
    }

    /// <summary>
    /// Gets all symcons for one configuration category and one type name as ListItems.
    /// 
    /// <para>
    /// For example: <code>BL, BL1, BL2, ..., BL15</code>
    /// </para>
    /// </summary>
    /// <param name="pRoomTypeName">The room type.</param>
    /// <param name="pConfigurationCategory">The configuration category.</param>
    /// <param name="pTypeName">A configuration type, for example <code>BL</code>.</param>
    /// <param name="pInstVariantName">An installation variant name.</param>
    /// <returns></returns>
    public IList<ListItem> GetSymConsAsListItems(string pRoomTypeName, string pConfigurationCategory, string pTypeName, string pInstVariantName)
    {
        ListItemSink collector = new ListItemSink();
        AddSymCons(collector, pRoomTypeName, pConfigurationCategory, pTypeName, pInstVariantName);
        return collector.GetItems();
    }

    /// <summary>
    /// Adds to a collector all symcons for a configuration category and a type name.
    /// </summary>
    /// <param name="pCollector">The collector.</param>
    /// <param name="pRoomTypeName">The room type.</param>
    /// <param name="pConfigurationCategory">The configuration category.</param>
    /// <param name="pTypeName">The type name.</param>
    /// <param name="pInstVariantName">The installation variant name.</param>
    private void AddSymCons(IPairSink pCollector, string pRoomTypeName, string pConfigurationCategory, string pTypeName, string pInstVariantName)
    {
        FieldDefinition instVariant = null;

        // An empty variant name leaves the variant null, so simple declarations then list the
        // symcons of every variant.
        if (string.IsNullOrEmpty(pInstVariantName) == false)
        {
            lotseSysModel.GetFields().TryGetValue(pInstVariantName, out instVariant);
        }

        IDictionary<string, NamespaceNode> confCategories = null;

        if (this.lotseSysModel.GetNamespaces().TryGetValue(pRoomTypeName, out confCategories))
        {
            NamespaceNode conf = null;
            if (confCategories.TryGetValue(pConfigurationCategory, out conf))
            {
                if (conf.GetNestedNodes().Count == 0)
                {
                    foreach (KeyValuePair<string, Declaration> subEntry in conf.GetTypes())
                    {
                        if (pTypeName == subEntry.Value.Name)
                        {
                            AddSymCon(pCollector, pRoomTypeName, subEntry.Value, instVariant);
                        }
                    }
                }
                else
                {
                    NamespaceNode confCategory = null;
                    // With subcategories, the type name selects a subcategory and all of its
                    // symcons are added.
                    if (conf.GetNestedNodes().TryGetValue(pTypeName, out confCategory))
                    {
                        foreach (KeyValuePair<string, Declaration> subEntry in confCategory.GetTypes())
                        {
                            AddSymCon(pCollector, pRoomTypeName, subEntry.Value, instVariant);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds to a collector the symcons of a sym con by the handler registered for its type.
    /// </summary>
    /// <param name="pCollector">The collector.</param>
    /// <param name="pConfigurationCategory">The configuration category.</param>
    /// <param name="pConf">The sym con.</param>
    /// <param name="pInstVariant">An installation variant instance or <code>null</code>.</param>
    private void AddSymCon(IPairSink pCollector, string pConfigurationCategory, Declaration pConf, FieldDefinition pInstVariant)
    {
        EntryHandler generator = null;

        // Handlers are looked up by exact runtime type, so a subclass of a registered declaration
        // type finds no handler and only logs an error.
        if (generators.TryGetValue(pConf.GetType(), out generator))
        {
            generator(pCollector, pConfigurationCategory, pConf, pInstVariant);
        }
        else
        {
            LOG.Error(ResourceStringLoader.GetString(1387527374) + pConf.GetType().Name + ResourceStringLoader.GetString(1387527326));
        }
    }

    /// <summary>
    /// Adds to a collector one symcon for each number between the width and the height of a sized sym con.
    /// </summary>
    /// <param name="pCollector">The collector.</param>
    /// <param name="pConfigurationCategory">The configuration category.</param>
    /// <param name="pConf">The sym con.</param>
    /// <param name="pInstVariant">An installation variant instance.</param>
    private void AddSizedSymCons(IPairSink pCollector, string pConfigurationCategory, Declaration pConf, FieldDefinition pInstVariant)
    {
        SizedDeclaration sizedConf = pConf as SizedDeclaration;

        if (sizedConf != null)
        {
            // Width is used as the first number and height as the last, both inclusive; if width
            // exceeds height nothing is added.
            for (int i = sizedConf.GetWidth(); i <= sizedConf.GetHeight(); i++)
            {
                object[] t = new object[]
                {
                GetSchemaPrefix(),
                PREFIX_CON_ATTR_SEP,
                pConfigurationCategory,
                PREFIX_CON_ATTR_SEP,
                sizedConf.Name,
                PREFIX_CON_ATTR_SEP,
                i
                };
                pCollector.AddEntry(string.Concat(t), string.Concat(sizedConf.GetPath(), PREFIX_CON_ATTR_SEP, i));
            }
        }
    }

    /// <summary>
    /// For a symcon, adds to a collector the symcons of all installation variants, ordered by their names.
    /// </summary>
    /// <param name="pCollector">The collector.</param>
    /// <param name="pConfigurationCategory">The configuration category.</param>
    /// <param name="pConfName">The symbolic name of the configuration.</param>
    /// <param name="pConfTranslatedName">The translated name of the configuration.</param>
    private void AddSymConsForAllInstVariants(IPairSink pCollector, string pConfigurationCategory, string pConfName, string pConfTranslatedName)
    {
        IDictionary<string, FieldDefinition> instVariants = lotseSysModel.GetFields();

        foreach (KeyValuePair<string, FieldDefinition> entry in instVariants.OrderBy(variant => variant.Value.GetFieldName()))
        {
            AddSymConsForInstVariant(pCollector, pConfigurationCategory, pConfName, pConfTranslatedName, entry.Value);
        }
    }

    /// <summary>
    /// For a symcon and an installation variant, adds to a collector the symcons.
    /// </summary>
    /// <param name="pCollector">The collector.</param>
    /// <param name="pConfigurationCategory">The configuration category.</param>
    /// <param name="pConfName">The symbolic name of the configuration.</param>
    /// <param name="pConfTranslatedName">The translated name of the configuration.</param>
    /// <param name="pInstVariant">An installation variant instance.</param>
    private void AddSymConsForInstVariant(IPairSink pCollector, string pConfigurationCategory, string pConfName, string pConfTranslatedName, FieldDefinition pInstVariant)
    {
        object[] t;
        object[] t2;

        // Same count as in GetSymCon; if alignment is less than size, the count is zero or less
        // and nothing is added.
        int confNumber = pInstVariant.GetAlignment() - pInstVariant.GetSize() + 1;

        // Numbers run from 1 to confNumber inclusive, matching the one-based index that
        // parseSymCon accepts only when it is greater than zero.
        for (int i = 1; i <= confNumber; i++)
        {
            t = new object[]
            {
            GetSchemaPrefix(),
            PREFIX_CON_ATTR_SEP,
            pConfigurationCategory,
            PREFIX_CON_ATTR_SEP,
            pConfName,
            PREFIX_CON_ATTR_SEP,
            i,
            PREFIX_CON_ATTR_SEP,
            pInstVariant.Name
            };
            string symCon = string.Concat(t);

            t2 = new object[]
            {
            pConfTranslatedName,
            PREFIX_CON_ATTR_SEP,
            i,
            PREFIX_CON_ATTR_SEP,
            pInstVariant.GetFieldName()
            };
            string symConName = string.Concat(t2);

            pCollector.AddEntry(symCon, symConName);
        }
    }

    /// <summary>
    /// Gets all symcons for one configuration category and one installation variant.
    /// </summary>
    /// <param name="pConfigurationCategory">The configuration category.</param>
    /// <param name="pInstVariantName">An installation variant name.</param>
    public IList<Pair<string, string>> GetSymCons(string pConfigurationCategory, string pInstVariantName)
    {
        PairSink collector = new PairSink();
        AddSymCons(collector, pConfigurationCategory, pInstVariantName);
        return collector.GetPairs().AsReadOnly();
    }

    /// <summary>
    /// Gets all symcons for one configuration category and one installation variant as ListItems.
    /// </summary>
    /// <param name="pConfigurationCategory">The configuration category.</param>
    /// <param name="pInstVariantName">An installation variant name.</param>
    public IList<ListItem> GetSymConsAsListItems(string pConfigurationCategory, string pInstVariantName)
    {
        ListItemSink collector = new ListItemSink();
        AddSymCons(collector, pConfigurationCategory, pInstVariantName);
        return collector.GetItems();
    }

    /// <summary>
    /// Adds to a collector all symcons for a configuration category and an installation variant.
    /// </summary>
    /// <param name="pCollector">The collector.</param>
    /// <param name="pConfigurationCategory">The configuration category.</param>
    /// <param name="pInstVariantName">An installation variant name.</param>
    private void AddSymCons(IPairSink pCollector, string pConfigurationCategory, string pInstVariantName)
    {
        // map with configurations
        IDictionary<string, Declaration> confs = GetBaseSymCons(pConfigurationCategory);

        FieldDefinition instVariant = null;
        this.lotseSysModel.GetFields().TryGetValue(pInstVariantName, out instVariant);

        // Both the category and the variant must exist, or nothing is added.
        if (confs != null && instVariant != null)
        {
            foreach (KeyValuePair<string, Declaration> confEntry in confs)
            {
                AddSymCon(pCollector, pConfigurationCategory, confEntry.Value, instVariant);
            }
        }
    }

    /// <summary>
    /// Gets all symcons for one configuration category.
    /// <para>
    /// For example: <code>BL, BL1, BL2, ..., BL15, ..., SJ, SJ1, SJ2, ..SJ15, TU, TU1, TU2, ..., TU15</code>
    /// </para>
    /// </summary>
    /// <param name="pConfigurationCategory">The configuration category.</param>
    public IList<Pair<string, string>> GetSymCons(string pConfigurationCategory)
    {
        PairSink collector = new PairSink();
        AddSymCons(collector, pConfigurationCategory);
        return collector.GetPairs().AsReadOnly();
    }

    /// <summary>
    /// Gets all symcons for one configuration category as ListItems.
    /// <para>
    /// For example: <code>BL, BL1, BL2, ..., BL15, ..., SJ, SJ1, SJ2, ..SJ15, TU, TU1, TU2, ..., TU15</code>
    /// </para>
    /// </summary>
    /// <param name="pConfigurationCategory">The configuration category.</param>
    public IList<ListItem> GetSymConsAsListItems(string pConfigurationCategory)
    {
        ListItemSink collector = new ListItemSink();
        AddSymCons(collector, pConfigurationCategory);
        return collector.GetItems();
    }

    /// <summary>
    /// Adds to a collector all symcons for a configuration category.
    /// </summary>
    /// <param name="pCollector">The collector.</param>
    /// <param name="pConfigurationCategory">The configuration category.</param>
    private void AddSymCons(IPairSink pCollector, string pConfigurationCategory)
    {
        // map with configurations
        IDictionary<string, Declaration> confs = GetBaseSymCons(pConfigurationCategory);

        if (confs != null)
        {
            foreach (KeyValuePair<string, Declaration> confEntry in confs)
            {
                // Passing null as variant makes simple declarations expand over all variants.
                AddSymCon(pCollector, pConfigurationCategory, confEntry.Value, null);
            }
        }
    }

    private bool ParseInt(string symcon, out int mainGroup, out int middleGroup, out int subGroup)
    {
        bool succeeded = false;
        /* default value for mainGroup */
        mainGroup = 0;
        /* default value for middleGroup */
        middleGroup = 0;
        /* default value for subGroup */
        subGroup = 0;

        // An address must have exactly three parts split on '/'; "1/2/3" gives 1, 2 and 3, while
        // "1/2" fails and leaves all groups at zero.
        string[] addressInfos = symcon.Split('/');
        if (addressInfos.Length == 3)
        {
            try
            {
                mainGroup = Convert.ToInt32(addressInfos[0]);
                middleGroup = Convert.ToInt32(addressInfos[1]);
                subGroup = Convert.ToInt32(addressInfos[2]);
                succeeded = true;
            }
            catch (FormatException e)
            {
                if (LOG.IsDebugEnabled)
                {
                    LOG.Debug(e);
                }
            }
        }
        return succeeded;
    }

    private bool ParseUInt(string symCon, out uint mainGroup, out uint middleGroup, out uint subGroup)
    {
        bool succeeded = false;
        /* default value for mainGroup */
        mainGroup = 0;
        /* default value for middleGroup */
        middleGroup = 0;
        /* default value for subGroup */
        subGroup = 0;

        string[] addressInfos = symCon.Split('/');
        if (addressInfos.Length == 3)
        {
            try
            {
                mainGroup = Convert.ToUInt32(addressInfos[0]);
                middleGroup = Convert.ToUInt32(addressInfos[1]);
                subGroup = Convert.ToUInt32(addressInfos[2]);
                succeeded = true;
            }
            catch (FormatException e)
            {
                if (LOG.IsDebugEnabled)
                {
                    LOG.Debug(e);
                }
            }
        }
        return succeeded;
    }

    private EnumDefinition GetVisTag(int pMainGroup)
    {
        EnumDefinition visTag = null;

        foreach (KeyValuePair<string, EnumDefinition> entry in this.lotseSysModel.GetEnums())
        {
            // The first enum whose base value equals the main group wins; an unknown main group
            // gives null and empty names in the callers.
            if (pMainGroup == entry.Value.GetBaseValue())
            {
                visTag = entry.Value;
                break;
            }
        }
        return visTag;
    }

    private ConstantEntry GetVisTagValue(EnumDefinition pVisTag, int pSubGroup)
    {
        ConstantEntry visTagValue = null;

        if (pVisTag != null)
        {
            foreach (KeyValuePair<string, ConstantEntry> entry in pVisTag.GetEnumMembers())
            {
                if (pSubGroup == entry.Value.GetId())
                {
                    visTagValue = entry.Value;
                    break;
                }
            }
        }
        return visTagValue;
    }

    /// <summary>
    /// Gets association pairs table for connection attributes. Those pairs are in the form of <code>[symbolic name of conn. attribute - name from which the symbolic name is derived]</code>.
    /// </summary>
    /// <param name="pSymCon">The sym con.</param>
    public IList<Pair<string, string>> GetAddressInfoConAttributePairs(string pSymCon)
    {
        string symConTag;

        List<Pair<string, string>> pairs = new List<Pair<string, string>>();

        string symCon = string.Empty;
        symConTag = string.Empty;

        Declaration baseSymCon = null;

        int confIndex = 0;

        FieldDefinition confName = null;

        if (parseSymCon(pSymCon, out symCon, out baseSymCon, out confIndex, out confName) && confName != null)
        {
            foreach (ConMember connAttribute in baseSymCon.GetMembers())
            {
                symConTag = CreateSymConTag(connAttribute, confIndex, confName);

                if (!string.IsNullOrEmpty(symConTag))
                {
                    pairs.Add(new Pair<string, string>(symConTag, connAttribute.Name));
                }
            }
        }
        return pairs.AsReadOnly();
    }

    /// <summary>
    /// Gets matching configuration objects for a sym con.
    /// 
    /// <para>
    /// This is a search mechanism. The sym con is interpreted, then a set of configurations
    /// is returned with match names and address informations.
    /// </para>
    /// </summary>
    /// <param name="pSymCon">The sym con.</param>
    public IList<MatchingConf> GetMatchingConf(string pSymCon)
    {
        string symConTag;
        int confIndex;

        List<MatchingConf> matchingConfigurations = new List<MatchingConf>();

        string symConCategory = string.Empty;
        symConTag = string.Empty;

        Declaration baseSymCon = null;
        confIndex = 0;

        FieldDefinition confName = null;

        // two steps
        // 1 . step
        if (parseSymCon(pSymCon, out symConCategory, out baseSymCon, out confIndex, out confName) == true)	// 2 . step
        {
            // Without a variant and without an index, the group address comes only from the
            // member's own version numbers; members that are not VersionInfo give an empty tag and
            // are skipped.
            if (confName == null && confIndex < 0)
            {
                foreach (ConMember connAttribute in baseSymCon.GetMembers())
                {
                    symConTag = CreateSymConTagFromIndex(connAttribute as VersionInfo);

                    if (!string.IsNullOrEmpty(symConTag))
                    {
                        matchingConfigurations.Add(new MatchingConf(symConTag, connAttribute.Name, -1, connAttribute.GetIsEnabled(), connAttribute.GetIsVisible(), connAttribute.GetUseForStatus(), connAttribute.GetIsReadOnly(), connAttribute.GetStatusConnectionAttribute(), connAttribute.GetDescription(), connAttribute.GetLabel(), connAttribute.GetDataPointType(), connAttribute.GetDataPointSubType(), connAttribute.GetAccessRight(), connAttribute.GetRevision(), ConvertToKnxGroupAddress(symConTag)));
                    }
                }
            }
            else if (confName == null && confIndex >= 0)
            {
                foreach (ConMember connAttribute in baseSymCon.GetMembers())
                {
                    if (connAttribute is MemberDefinition)
                    {
                        symConTag = CreateConnectionInfoFromConfIndex(connAttribute as MemberDefinition, confIndex);

                        if (!string.IsNullOrEmpty(symConTag))
                        {
                            matchingConfigurations.Add(new MatchingConf(symConTag, connAttribute.Name, confIndex, connAttribute.GetIsEnabled(), connAttribute.GetIsVisible(), connAttribute.GetUseForStatus(), connAttribute.GetIsReadOnly(), connAttribute.GetStatusConnectionAttribute(), connAttribute.GetDescription(), connAttribute.GetLabel(), connAttribute.GetDataPointType(), connAttribute.GetDataPointSubType(), connAttribute.GetAccessRight(), connAttribute.GetRevision(), ConvertToKnxGroupAddress(symConTag)));
                        }
                    }
                    else
                    {
                        MatchingConf matchingConf = TransformConnectionAttribute(connAttribute as TypeDefinition, confIndex);

                        if (matchingConf != null)
                        {
                            matchingConfigurations.Add(matchingConf);
                        }
                    }
                }
            }
            else
            {
                // This branch is reached only when a variant was parsed, so CreateSymConTag always
                // receives a non-null variant here.
                foreach (ConMember connAttribute in baseSymCon.GetMembers())
                {
                    symConTag = CreateSymConTag(connAttribute, confIndex, confName);

                    if (!string.IsNullOrEmpty(symConTag))
                    {
                        matchingConfigurations.Add(new MatchingConf(symConTag, connAttribute.Name, confIndex, connAttribute.GetIsEnabled(), connAttribute.GetIsVisible(), connAttribute.GetUseForStatus(), connAttribute.GetIsReadOnly(), connAttribute.GetStatusConnectionAttribute(), connAttribute.GetDescription(), connAttribute.GetLabel(), connAttribute.GetDataPointType(), connAttribute.GetDataPointSubType(), connAttribute.GetAccessRight(), connAttribute.GetRevision(), ConvertToKnxGroupAddress(symConTag)));
                    }
                }
            }
        }
        return matchingConfigurations.AsReadOnly();
    }

    /// <summary>
    /// Parses an address info.
    /// 
    /// <para>
    /// If it succeeds, a KnxGroupaddress object will be returned, null otherwise.
    /// </para>
    /// </summary>
    /// <param name="pAddress">The address info.</param>
    /// <returns></returns>
    private KnxGroupAddress ConvertToKnxGroupAddress(string pAddress)
    {
        KnxGroupAddress knxGroupAddress = null;

        if (!string.IsNullOrEmpty(pAddress))
        {
            uint mainGroup = 0;
            uint middleGroup = 0;
            uint subGroup = 0;

            // Only tags that split into three numeric parts on '/' give an address; otherwise the
            // entry carries null.
            if (ParseAddressInfo(pAddress, out mainGroup, out middleGroup, out subGroup) == true)
            {
                knxGroupAddress = new KnxGroupAddress(mainGroup, middleGroup, subGroup);
            }
        }
        return knxGroupAddress;
    }

    /// <summary>
    /// Transforms an enumerable connection attribute to a matching configuration.
    /// </summary>
    /// <param name="pConnectionAttribute">The connection attribute.</param>
    /// <param name="pConfIndex">The installation variant number.</param>
    private MatchingConf TransformConnectionAttribute(TypeDefinition pConnectionAttribute, int pConfIndex)
    {
        MatchingConf matchingConfiguration = null;

        if (pConnectionAttribute != null)
        {
            // This MatchingConf has no tag and no group address; the data point type, sub type and
            // access right are empty and the revision is zero.
            matchingConfiguration = new MatchingConf(null, pConnectionAttribute.Name, pConfIndex, pConnectionAttribute.IsPublic(), pConnectionAttribute.IsStatic(), pConnectionAttribute.GetUseForStatus(), pConnectionAttribute.IsInternal(), pConnectionAttribute.GetStatusConnectionAttribute(), pConnectionAttribute.BaseName(), pConnectionAttribute.FullName(), string.Empty, string.Empty, string.Empty, 0, null);

            foreach (SessionSnapshot item in pConnectionAttribute.GetMembers())
            {
                matchingConfiguration.MatchNames.Add(item.Name);
            }
        }
        return matchingConfiguration;
    }

    /// <summary>
    /// Creates and/or searches for an address info (GA).
    /// </summary>
    /// <param name="pConnectionAttribute">The conn. attribute.</param>
    /// <param name="pConfIndex">The installation variant number.</param>
    /// <param name="pConfName">The installation variant.</param>
    private string CreateSymConTag(ConMember pConnectionAttribute, int pConfIndex, FieldDefinition pConfName)
    {
        MemberBinding groupAddressConnectionAttribute = pConnectionAttribute as MemberBinding;
        string symConTag = string.Empty;

        if (groupAddressConnectionAttribute != null)
        {
            int mainGroup = groupAddressConnectionAttribute.GetDeclaringType().GetBaseValue();
            int middleGroup = groupAddressConnectionAttribute.GetDefinition().GetId();
            // The sub group starts at the variant's size and moves by the one-based index, so with
            // a size of 20 and an index of 3 the sub group is 22; callers pass a variant only.
            int subGroup = pConfName.GetSize() + pConfIndex - 1;

            symConTag = ConstructSymConTag(mainGroup, middleGroup, subGroup);
        }
        return symConTag;
    }

    /// <summary>
    /// Construct a sym con tag.
    /// </summary>
    /// <param name="pMainGroup">The main group or first part of a GA.</param>
    /// <param name="pMiddleGroup">The middle group or second part of a GA.</param>
    /// <param name="pSubGroup">The sub group or third part of a GA.</param>
    private string ConstructSymConTag(int pMainGroup, int pMiddleGroup, int pSubGroup)
    {
        string symConTag = string.Empty;
        string mainGroupPadding = string.Empty;
        string subGroupPadding = string.Empty;

        GetPaddings(pMainGroup, pSubGroup, out mainGroupPadding, out subGroupPadding);

        // The tag is the tag name origin, the padded main group, the middle group and the padded
        // sub group, in that order; the main group is padded below 10, the sub group below 10 and
        // again below 100, so tags of the same width sort as text in numeric order.
        symConTag = string.Concat(new object[] { tagNameOrigin, mainGroupPadding, pMainGroup, GA_SEP, pMiddleGroup, GA_SEP, subGroupPadding, pSubGroup });
        return symConTag;
    }

    /// <summary>
    /// Gets the paddings that are put in front of the main group and the sub group of a sym con tag.
    /// </summary>
    /// <param name="pMainGroup">The main group or first part of a GA.</param>
    /// <param name="pSubGroup">The sub group or third part of a GA.</param>
    /// <param name="pMainGroupPadding">The padding of the main group.</param>
    /// <param name="pSubGroupPadding">The padding of the sub group.</param>
    private void GetPaddings(int pMainGroup, int pSubGroup, out string pMainGroupPadding, out string pSubGroupPadding)
    {
        pMainGroupPadding = string.Empty;
        // Main groups below 10 get one padding and sub groups get two levels, so the fixed widths
        // hold only for non-negative groups.
        if (pMainGroup < 10)
        {
            pMainGroupPadding = ResourceStringLoader.GetString(1387524825);
        }

        pSubGroupPadding = string.Empty;
        if (pSubGroup < 10)
        {
            pSubGroupPadding = ResourceStringLoader.GetString(1387527348);
        }
        else if (pSubGroup < 100)
        {
            pSubGroupPadding = ResourceStringLoader.GetString(1387524825);
        }
    }

    /// <summary>
    /// Creates and/or searches for an address info (GA).
    /// </summary>
    /// <param name="pGroupAddressConnAttribute">The group address conn. attribute.</param>
    private string CreateSymConTagFromIndex(VersionInfo pGroupAddressConnAttribute)
    {
        string symConTag = string.Empty;

        if (pGroupAddressConnAttribute != null)
        {
            int firstAddrOfOwnerElement = pGroupAddressConnAttribute.GetMajor();
            int secondAddrOfOwnerElement = pGroupAddressConnAttribute.GetMinor();
            int thirdAddrOfOwnerElement = pGroupAddressConnAttribute.GetRevision();

            symConTag = ConstructSymConTag(firstAddrOfOwnerElement, secondAddrOfOwnerElement, thirdAddrOfOwnerElement);
        }
        return symConTag;
    }

    /// <summary>
    /// Creates and/or searches for an address info (GA).
    /// </summary>
    /// <param name="pGroupAddressConnectionAttribute">The group address conn. attribute.</param>
    /// <param name="pConfIndex">The installation variant number.</param>
    private string CreateConnectionInfoFromConfIndex(MemberDefinition pGroupAddressConnectionAttribute, int pConfIndex)
    {
        string symConTag = string.Empty;

        if (pGroupAddressConnectionAttribute != null)
        {
            int first;
            // Each group falls back to the index when the model value is negative, so with line 5,
            // column -1, offset -1 and index 2 the tag is built from 5, 2 and 2.
            if (pGroupAddressConnectionAttribute.GetLine() >= 0)
            {
                first = pGroupAddressConnectionAttribute.GetLine();
            }
            else
            {
                first = pConfIndex;
            }

            int second;
            if (pGroupAddressConnectionAttribute.GetColumn() >= 0)
            {
                second = pGroupAddressConnectionAttribute.GetColumn();
            }
            else
            {
                second = pConfIndex;
            }

            int third;
            if (pGroupAddressConnectionAttribute.GetOffset() >= 0)
            {
                third = pGroupAddressConnectionAttribute.GetOffset();
            }
            else
            {
                third = pConfIndex;
            }

            symConTag = ConstructSymConTag(first, second, third);
        }
        return symConTag;
    }

    /// <summary>
    /// Parses the values in symbolic name and corresponding string of a symbolic connection (sym con) that
    /// identify a configuration. The configured symbolic connections (sym cons)
    /// are defined in {@code configurations.xml}. We call the symbolic name
    /// of a sym con {@code symCon}, and its corresponding string
    /// {@code symConStr}. {@code symCon} is not translated and can be
    /// used to compare with a conn. attribute, which is also not
    /// translated, in a device configuration XML file.
    /// </summary>
    /// <param name="pSymConStr">The corresponding string {@code symConStr} of a sym con.</param>
    /// <param name="pOutCategory">The category of the sym con.</param>
    /// <param name="pOutSymCon">The symbolic name of the sym con.</param>
    /// <param name="pOutConfigurationNameId">An enumerated number.</param>
    /// <param name="pOutConfigurationName">The name of the installation variant, if present.</param>
    public bool ParseSymCon(string pSymConStr, out string pOutCategory, out string pOutSymCon, out int pOutConfigurationNameId, out string pOutConfigurationName)
    {
        pOutSymCon = string.Empty;
        pOutConfigurationName = string.Empty;

        Declaration baseSymCon;
        FieldDefinition baseConfigurationName;

        bool found = parseSymCon(pSymConStr, out pOutCategory, out baseSymCon, out pOutConfigurationNameId, out baseConfigurationName);

        if (found)
        {
            pOutSymCon = baseSymCon.Name;
            if (baseConfigurationName != null)
            {
                pOutConfigurationName = baseConfigurationName.Name;
            }
        }

        return found;
    }

    /// <summary>
    /// Parses the values in symbolic name and corresponding string of a symbolic connection (sym con) that
    /// identify a configuration. The configured symbolic connections (sym cons)
    /// are defined in {@code configurations.xml}. We call the symbolic name
    /// of a sym con {@code symCon}, and its corresponding string
    /// {@code symConStr}. {@code symCon} is not translated and can be
    /// used to compare with a conn. attribute, which is also not
    /// translated, in a device configuration XML file.
    /// </summary>
    /// <param name="pSymConStr">The corresponding string {@code symConStr} of a sym con.</param>
    /// <param name="pOutCategory">The category of the sym con.</param>
    /// <param name="pBaseSymCon">A sym con for a certain symConStr {@code symConStr}.</param>
    /// <param name="pOutConfigurationNameId">An enumerated number.</param>
    /// <param name="pBaseConfigurationName">An installation variant.</param>
    bool parseSymCon(string pSymConStr, out string pOutCategory, out Declaration pBaseSymCon, out int pOutConfigurationNameId, out FieldDefinition pBaseConfigurationName)
    {
        // Input without the type-name start is given the root prefix first; the schema prefix
        // check below then decides whether it is parsed at all.
        if (!pSymConStr.StartsWith(LOTSE_SYM_CON_TYPE_NAME))
        {
            pSymConStr = rootPrefix + PREFIX_CON_ATTR_SEP + pSymConStr;
        }

        bool finished = false;

        pOutCategory = string.Empty;
        pBaseSymCon = null;
        pOutConfigurationNameId = 0;
        pBaseConfigurationName = null;

        // if the starting character sequence of a symbolic connection
        // is correct, for example starts with lotse-common-0 in the case of
        // "lotse-common-0 light-ceiling 1 OG-WZ", we try to parse the
        // single symbolic names, in this case the category name, the symbolic
        // name of the configuration, and the enumerated number

        if (pSymConStr.StartsWith(GetSchemaPrefix()))
        {
            // symbolic con category name, e.g. light-ceiling
            string symConCategory = string.Empty;
            // symbolic name of a symbolic connection
            string symConStr = string.Empty;
            // enumerated number
            string symConNumber = string.Empty;

            // e.g. OG-WZ, is used to match the variant configurations.
            string symVariantConfig = string.Empty;

            if (SplitSymConString(pSymConStr, out symConCategory, out symConStr, out symConNumber, out symVariantConfig))
            {
                // Shows all sym cons in one category, like in example above.
                IDictionary<string, Declaration> symCons = GetBaseSymCons(symConCategory);

                Declaration symCon = GetSymCon(symCons, symConStr);

                if (symCon != null)
                {
                    pOutCategory = symConCategory;
                    pBaseSymCon = symCon;

                    // A missing number part gives -1, so later code can tell "no index" (negative)
                    // from "index given" (positive); a number that does not parse also becomes -1
                    // through ConvertToNumber.
                    pOutConfigurationNameId = symConNumber == null ? -1 : ConvertToNumber(symConNumber);

                    pBaseConfigurationName = symVariantConfig == null ? null : GetConfigurationName(symVariantConfig);

                    // A number part that parses to zero or less, or a variant part that names no
                    // known variant, fails the whole parse even though the category and base
                    // symcon were found.
                    if (symConNumber != null && pOutConfigurationNameId <= 0
                        || symVariantConfig != null && pBaseConfigurationName == null)
                    {
                        finished = false;
                    }
                    else
                    {
                        finished = true;
                    }
                }
            }
        }
        return finished;
    }

    /// <summary>
    /// Splits the input string into its components.
    /// </summary>
    /// <param name="pSymCon">A symcon.</param>
    /// <param name="pCategory">The symcon category.</param>
    /// <param name="pBaseSymCon">A symcon.</param>
    /// <param name="pSymConNumber">The enumerated number of the symcon.</param>
    /// <param name="pConfigurationName">The symcon configuration name.</param>
    /// <returns></returns>
    internal static bool SplitSymConString(string pSymCon, out string pCategory, out string pBaseSymCon, out string pSymConNumber, out string pConfigurationName)
    {
        bool success = false;

        pCategory = null;
        pBaseSymCon = null;
        pSymConNumber = null;
        pConfigurationName = null;

        // The string is split on single spaces, so two spaces in a row make an empty part and
        // shift the later fields.
        string[] values = pSymCon.Split(new[] { ' ' });

        // More than five parts fails; three parts give category and symcon, a fourth adds the
        // number, a fifth the variant name, and part 0 is the prefix, never read here.
        if (values.Length <= 5)
        {
            if (values.Length >= 3)
            {
                pCategory = values[1];
                pBaseSymCon = values[2];
                success = true;
            }

            if (values.Length >= 4)
            {
                pSymConNumber = values[3];
            }

            if (values.Length == 5)
            {
                pConfigurationName = values[4];
            }
        }
        return success;
    }

    /// <summary>
    /// Gets all sym cons (base sym cons) for a category.
    /// </summary>
    /// <param name="pSymConCategory">The category.</param>
    private IDictionary<string, Declaration> GetBaseSymCons(string pSymConCategory)
    {
        IDictionary<string, Declaration> symCons = null;
        lotseSysModel.GetTypesByName().TryGetValue(pSymConCategory, out symCons);
        return symCons;
    }

    /// <summary>
    /// Gets a sym con for a sym con category and a name of a sym con.
    /// </summary>
    /// <param name="pSymCons">All sym con for a category</param>
    /// <param name="pSymConName">The selected symcon.</param>
    private Declaration GetSymCon(IDictionary<string, Declaration> pSymCons, string pSymConName)
    {
        Declaration symCon = null;

        if (pSymCons != null)
        {
            // search the sym con for a symbolic name
            pSymCons.TryGetValue(pSymConName, out symCon);
        }
        return symCon;
    }

    /// <summary>
    /// Parses a string into a number, e.g. "1" to 1.
    /// </summary>
    /// <param name="pSymConOutput">The string to parse.</param>
    private int ConvertToNumber(string pSymConOutput)
    {
        // -1 is returned for a string that does not parse; a null string gives 0 because
        // Convert.ToInt32 maps null to zero.
        int number = -1;
        try
        {
            number = Convert.ToInt32(pSymConOutput);
        }
        catch (FormatException ex)
        {
            if (LOG.IsWarnEnabled)
            {
                // e.g. Symbolic name lotse-common-0 light-floor null "Config-Zone1_1" not found in Lotse configurations file (configurations.xml)
                LOG.Warn("Symbolic name " + pSymConOutput + " not found in Lotse configurations file (configurations.xml)" + " ", ex);
            }
        }
        return number;
    }

    /// <summary>
    /// Gets an installation variant in accordance with a given symbolic name.
    /// </summary>
    /// <param name="pConfigurationNameOutput">A symbolic name.</param>
    private FieldDefinition GetConfigurationName(string pConfigurationNameOutput)
    {
        FieldDefinition confName = null;

        this.lotseSysModel.GetFields().TryGetValue(pConfigurationNameOutput, out confName);

        return confName;
    }

    /// <summary>
    /// Get a localized SymCon string.
    /// &lt;ConfigurationName&gt;[&lt;Space&gt;&lt;SymConNumber&gt;]
    /// </summary>
    /// <param name="pLocalizedSymCon">A Symcon.</param>
    public string GetLocalizedSymCon(string pLocalizedSymCon)
    {
        string symcon = string.Empty;

        int symConNumber;
        Declaration symConObject;
        FieldDefinition symConConfigurationName;
        string symConStr = string.Empty;

        symConObject = null;

        symConNumber = 0;

        symConConfigurationName = null;

        if (parseSymCon(pLocalizedSymCon, out symConStr, out symConObject, out symConNumber, out symConConfigurationName))
        {
            // The localized form adds the number only when it is positive and the variant's field
            // name only when a variant was parsed.
            if (symConNumber > 0 && symConConfigurationName != null)
            {
                object[] t = new object[5];
                t[0] = symConObject.GetPath();
                t[1] = PREFIX_CON_ATTR_SEP;
                t[2] = symConNumber;
                t[3] = PREFIX_CON_ATTR_SEP;
                t[4] = symConConfigurationName.GetFieldName();
                symcon = string.Concat(t);
            }
            else if (symConNumber > 0)
            {
                symcon = symConObject.GetPath() + PREFIX_CON_ATTR_SEP + symConNumber;
            }
            else
            {
                symcon = symConObject.GetPath();
            }
        }
        return symcon;
    }

    /// <summary>
    /// Parses an address info into its groups.
    /// </summary>
    /// <param name="pAddress">The address.</param>
    /// <param name="pMainGroup">The main group or first part of a GA.</param>
    /// <param name="pMiddleGroup">The middle group or second part of a GA.</param>
    /// <param name="pSubGroup">The sub group or third part of a GA.</param>
    public bool ParseAddressInfo(string pAddress, out int pMainGroup, out int pMiddleGroup, out int pSubGroup)
    {
        return ParseInt(pAddress, out pMainGroup, out pMiddleGroup, out pSubGroup);
    }

    /// <summary>
    /// Simplified method using value-types.
    /// </summary>
    /// <param name="pAddress">The address.</param>
    /// <param name="pMainGroup">The main group or first part of a GA.</param>
    /// <param name="pMiddleGroup">The middle group or second part of a GA.</param>
    /// <param name="pSubGroup">The sub group or third part of a GA.</param>
    public bool ParseAddressInfo(string pAddress, out uint pMainGroup, out uint pMiddleGroup, out uint pSubGroup)
    {
        return ParseUInt(pAddress, out pMainGroup, out pMiddleGroup, out pSubGroup);
    }

    /// <summary>
    /// Get the category name for the main group.
    /// </summary>
    /// <param name="pMainGroup">The main group.</param>
    public string GetCategorieNameByMainGroup(int pMainGroup)
    {
        EnumDefinition visTag = GetVisTag(pMainGroup);

        if (visTag != null)
        {
            return visTag.Name;
        }
        return string.Empty;
    }

    /// <summary>
    /// Get the function name for the middle group and the main group.
    /// </summary>
    /// <param name="pMainGroup">The main group.</param>
    /// <param name="pMiddleGroup">The middle group.</param>
    public string GetFunctionNameByMiddleGroup(int pMainGroup, int pMiddleGroup)
    {
        EnumDefinition visTag = GetVisTag(pMainGroup);
        ConstantEntry visTagValue = GetVisTagValue(visTag, pMiddleGroup);

        if (visTagValue != null)
        {
            return visTagValue.Name;
        }
        return string.Empty;
    }

    /// <summary>
    /// Get the localized category name for the main group.
    /// </summary>
    /// <param name="pMainGroup">The main group.</param>
    public string GetLocalizedCategorieNameByMainGroup(int pMainGroup)
    {
        string categorieName = string.Empty;

        EnumDefinition visTag = GetVisTag(pMainGroup);

        if (visTag != null)
        {
            categorieName = visTag.GetDisplayName();
        }
        return categorieName;
    }

    /// <summary>
    /// Get the localized function name for the main group and the middle group.
    /// </summary>
    /// <param name="pMainGroup">The main group.</param>
    /// <param name="pMiddleGroup">The middle group.</param>
    public string GetLocalizedFunctionNameByMiddleGroup(int pMainGroup, int pMiddleGroup)
    {
        string visTagValueName = string.Empty;

        EnumDefinition visTag = GetVisTag(pMainGroup);
        ConstantEntry visTagValue = GetVisTagValue(visTag, pMiddleGroup);

        if (visTagValue != null)
        {
            visTagValueName = visTagValue.GetTranslatedName();
        }
        return visTagValueName;
    }

    /// <summary>
    /// Gets the data point types.
    /// </summary>
    public IList<Pair<string, string>> GetDataPointTypes()
    {
        PairSink collector = new PairSink();
        AddDataPointTypes(collector);
        return collector.GetPairs().AsReadOnly();
    }

    /// <summary>
    /// Gets the data point types.
    /// </summary>
    public IList<ListItem> GetDataPointTypesAsListItems()
    {
        ListItemSink collector = new ListItemSink();
        AddDataPointTypes(collector);
        return collector.GetItems();
    }

    /// <summary>
    /// Adds all data point types to a collector.
    /// </summary>
    /// <param name="pCollector">The collector.</param>
    private void AddDataPointTypes(IPairSink pCollector)
    {
        foreach (KeyValuePair<string, ScopeNode> entry in lotseSysModel.GetScopes())
        {
            if (LOG.IsDebugEnabled)
            {
                LOG.Debug("[DataTypes] " + entry.Value.Name);
            }

            pCollector.AddEntry(entry.Value.Name, entry.Value.GetScopeName());
        }
    }

    /// <summary>
    /// Get all datapoints.
    /// </summary>
    /// <param name="pDataPointType">A datapoint type.</param>
    public IList<Pair<string, string>> GetDataPointSubTypes(string pDataPointType)
    {
        PairSink collector = new PairSink();
        AddDataPointsSubTypes(collector, pDataPointType);
        return collector.GetPairs().AsReadOnly();
    }

    /// <summary>
    /// Get all datapoints.
    /// </summary>
    /// <param name="pDataPointType">A datapoint type.</param>
    public IList<ListItem> GetDataPointSubTypesAsListItems(string pDataPointType)
    {
        ListItemSink collector = new ListItemSink();
        AddDataPointsSubTypes(collector, pDataPointType);
        collector.GetItems().Sort(CompareByText);
        return collector.GetItems();
    }

    /// <summary>
    /// Adds the sub types of a data point type to a collector.
    /// </summary>
    /// <param name="pCollector">The collector.</param>
    /// <param name="pDataPointType">A datapoint type.</param>
    private void AddDataPointsSubTypes(IPairSink pCollector, string pDataPointType)
    {
        ScopeNode dataPointType = null;

        if (lotseSysModel.GetScopes().TryGetValue(pDataPointType, out dataPointType))
        {
            foreach (KeyValuePair<string, LinkEntry> entry in dataPointType.GetEntries())
            {
                if (LOG.IsDebugEnabled)
                {
                    LOG.Debug("[DataptSubTypes] " + entry.Value.Name);
                }

                pCollector.AddEntry(entry.Value.Name, entry.Value.GetSourceName());
            }
        }
    }

    /// <summary>
    /// Given a data point type this method returns the default sub type.
    /// </summary>
    /// <param name="pDataPointType">A datapoint type.</param>
    public string GetDefaultSubType(string pDataPointType)
    {
        string subType = string.Empty;

        ScopeNode dataPointType = null;

        if (lotseSysModel.GetScopes().TryGetValue(pDataPointType, out dataPointType))
        {
            // An unknown data point type gives an empty string rather than null.
            return dataPointType.GetScopeKind();
        }
        return subType;
    }

    /// <summary>
    /// Given the obscure name of a data point type this method returns the localized name.
    /// </summary>
    /// <param name="pDataPointType">A datapoint type.</param>
    public string GetLocalizedDataPointType(string pDataPointType)
    {
        string dataPointType = string.Empty;

        ScopeNode visDataPointType = null;

        if (lotseSysModel.GetScopes().TryGetValue(pDataPointType, out visDataPointType))
        {
            return visDataPointType.GetScopeName();
        }
        return dataPointType;
    }

    /// <summary>
    /// Given the obscure name of a data point type and a data point sub type
    /// this method returns the localized name.
    /// </summary>
    /// <param name="pDataPointType">A datapoint type.</param>
    /// <param name="pDataPointSubType">A datapoint sub type.</param>
    public string GetLocalizedDataPointSubType(string pDataPointType, string pDataPointSubType)
    {
        string dataptSubType = string.Empty;

        ScopeNode dataPointType = null;

        if (lotseSysModel.GetScopes().TryGetValue(pDataPointType, out dataPointType))
        {
            LinkEntry visDataPointSubType = null;

            if (dataPointType.GetEntries().TryGetValue(pDataPointSubType, out visDataPointSubType))
            {
                return visDataPointSubType.GetSourceName();
            }
        }
        return dataptSubType;
    }

    /// <summary>
    /// Gets the access rights.
    /// </summary>
    public IList<Pair<string, string>> GetAccessRights()
    {
        PairSink collector = new PairSink();
        AddAccessRights(collector);
        return collector.GetPairs().AsReadOnly();
    }

    /// <summary>
    /// Gets the access rights.
    /// </summary>
    public IList<ListItem> GetAccessRightsAsListItems()
    {
        ListItemSink collector = new ListItemSink();
        AddAccessRights(collector);
        collector.GetItems().Sort(CompareByText);
        return collector.GetItems();
    }

    /// <summary>
    /// Adds all access rights to a collector.
    /// </summary>
    /// <param name="pCollector">The collector.</param>
    private void AddAccessRights(IPairSink pCollector)
    {
        foreach (KeyValuePair<string, TypeAlias> entry in lotseSysModel.GetAliases())
        {
            if (LOG.IsDebugEnabled)
            {
                LOG.Debug("[AccessRight] " + entry.Value.Name);
            }
            pCollector.AddEntry(entry.Value.Name, entry.Value.GetAliasName());
        }
    }

    /// <summary>
    /// Given the obscure name of an access right this method returns the localized name.
    /// </summary>
    /// <param name="pAccessRight">An access right.</param>
    public string GetLocalizedAccessRight(string pAccessRight)
    {
        string accessRight = string.Empty;

        TypeAlias visAccessRight = null;

        if (lotseSysModel.GetAliases().TryGetValue(pAccessRight, out visAccessRight))
        {
            return visAccessRight.GetAliasName();
        }
        return accessRight;
    }

    /// <summary>
    /// Gets the connection attribute information for a symcon and a conn. attribute configuration name.
    /// </summary>
    /// <param name="pSymCon">The symcon.</param>
    /// <param name="pConnAttrConfigurationName">A connection attribute configuration name.</param>
    public IList<ConAttributeInfo> GetConnectionAttributeInfos(string pSymCon, string pConnAttrConfigurationName)
    {
        IList<ConAttributeInfo> conAttrInfos = new List<ConAttributeInfo>();

        AttributeSource symCon = null;

        // Both the symcon and the attribute configuration must exist, or an empty list comes back.
        if (lotseSysModel.GetEvents().TryGetValue(pSymCon, out symCon))
        {
            AttributeGroup connAttrConfiguration = null;

            if (symCon.GetAttributeGroups().TryGetValue(pConnAttrConfigurationName, out connAttrConfiguration))
            {
                foreach (SessionRecord connAttribute in connAttrConfiguration.GetRecords())
                {
                    conAttrInfos.Add(CreateConnectionAttributeInfo(connAttribute));
                }
            }
        }
        return conAttrInfos;
    }

    /// <summary>
    /// Gets connection attribute informations for a symcon.
    /// </summary>
    /// <param name="pSymCon">The symcon.</param>
    public IList<ConAttributeInfo> GetConnectionAttributeInfos(string pSymCon)
    {
        // Without a configuration name, the user-defined attribute configuration is used.
        return GetConnectionAttributeInfos(pSymCon, USER_DEFINED_CON_ATTR_CONFIGURATION_NAME);
    }

    /// <summary>
    /// Creates a new ConAttributesInfo.
    /// </summary>
    /// <param name="pCompleteConnAttribute">A connection attribute.</param>
    private ConAttributeInfo CreateConnectionAttributeInfo(SessionRecord pCompleteConnAttribute)
    {
        ConAttributeInfo connectionAttributeInfo = new ConAttributeInfo(pCompleteConnAttribute.Name, pCompleteConnAttribute.GetIsEnabled(), pCompleteConnAttribute.GetIsVisible(), pCompleteConnAttribute.GetIsLocked(), pCompleteConnAttribute.GetIsReadOnly(), pCompleteConnAttribute.GetTitle(), pCompleteConnAttribute.GetDescription(), pCompleteConnAttribute.GetLabel(), pCompleteConnAttribute.GetItems(), pCompleteConnAttribute.GetKeys());

        // The template is stored as the low value and the version as the high value.
        connectionAttributeInfo.SetLowValue(pCompleteConnAttribute.GetTemplate());
        connectionAttributeInfo.SetHighValue(pCompleteConnAttribute.GetVersion());

        formReqComp(connectionAttributeInfo, pCompleteConnAttribute);

        return connectionAttributeInfo;
    }

    /// <summary>
    /// Adds the required connection attribute configuration names and data point type names to a connection attribute info.
    /// </summary>
    /// <param name="pConAttrInfo">A connection attribute info</param>
    /// <param name="pCompleteConnAttribute">A connection attribute.</param>
    private void formReqComp(ConAttributeInfo pConAttrInfo, SessionRecord pCompleteConnAttribute)
    {
        foreach (ScopeNode type in pCompleteConnAttribute.GetItems())
        {
            // Items without a scope kind are skipped, so the required names and data point type
            // names are added in pairs and stay aligned by position.
            if (!string.IsNullOrEmpty(type.GetScopeKind()))
            {
                // switch type value for constraint switches as
                // they cannot get objects without onboard sends
                if (type.GetScopeKind() == SWITCHTYPE_VALUE_CONSTRAIN)
                {
                    pConAttrInfo.AddReqConAttrConfName(type.Name);
                    pConAttrInfo.AddDpTypeName(string.Empty);
                }
                else
                {
                    pConAttrInfo.AddReqConAttrConfName(type.Name);
                    pConAttrInfo.AddDpTypeName(type.GetScopeKind());
                }
            }
        }
    }

    /// <summary>
    /// Serves a set of GA for a specific GA query.
    /// 
    /// <para>
    /// A set of GA is a collection of GAs which all belong to the same sharing group. The set always contains
    /// at least one GA, which is the GA itself.
    /// </para>
    /// </summary>
    /// <param name="pGA">The GA to query.</param>
    public HashSet<string> GetGaShareGroup(string pGA)
    {
        HashSet<string> gaSet = new HashSet<string>();

        // first step: parse pGA
        // result: a baseSymCon. Every symCon is something like <room>.<device function>
        // e.g. Bib.Light

        Declaration conn = parseGa(pGA);

        // Only symcons with a non-empty summary can belong to a share group; the summary is the
        // key into the model's pattern sets.
        if (conn != null && string.IsNullOrEmpty(conn.GetSummary()) == false)
        {
            IPatternSet conShare = null;

            // determine if a GA is part of a connection share

            if (lotseSysModel.GetPatternSets().TryGetValue(conn.GetSummary(), out conShare))
            {
                // get all GA of this group
                gaSet = conShare.GetGaSet(pGA);
            }
        }

        // If the ga set is empty. add the given ga to the gaSet.
        if (gaSet.Count == 0)
        {
            gaSet.Add(pGA);
        }

        return gaSet;
    }

    /// <summary>
    /// Parses a GA.
    /// </summary>
    /// <param name="pGa"></param>
    private Declaration parseGa(string pGa)
    {
        Declaration conn = null;

        if (!pGa.StartsWith(LOTSE_SYM_CON_TYPE_NAME))
        {
            pGa = rootPrefix + PREFIX_CON_ATTR_SEP + pGa;
        }

        // if the starting character sequence of a symbolic connection
        // is correct, for example starts with lotse-common-0 in the case of
        // "lotse-common-0 light-ceiling 1 OG-WZ", we try to parse the
        // single symbolic names, in this case the category name and the symbolic
        // name of the configuration

        if (pGa.StartsWith(GetSchemaPrefix()))
        {
            // symbolic con category name, e.g. light-ceiling
            string symConCategory = string.Empty;
            // symbolic name of a symbolic connection
            string symConStr = string.Empty;
            string symConNumber = string.Empty;
            string varconf = string.Empty;

            if (SplitSymConString(pGa, out symConCategory, out symConStr, out symConNumber, out varconf))
            {
                // Shows all sym cons in one category, like in example above.
                IDictionary<string, Declaration> symCons = GetBaseSymCons(symConCategory);

                conn = GetSymCon(symCons, symConStr);
            }
        }
        return conn;
    }

    public HashSet<KnxGroupAddress> GetKnxGroupAddressSetForSymCon(string pSymCon)
    {
        HashSet<KnxGroupAddress> knxGaSet = new HashSet<KnxGroupAddress>();

        IList<MatchingConf> matchingConfs = GetMatchingConf(pSymCon);

        foreach (MatchingConf mConf in matchingConfs)
        {
            // Entries without a parsed group address are left out, and equal addresses collapse
            // according to KnxGroupAddress equality.
            if (mConf.KnxGroupAddress != null)
            {
                knxGaSet.Add(mConf.KnxGroupAddress);
            }
        }

        return knxGaSet;
    }

    /// <summary>
    /// Serves all default icons that can be used to open the user-select-icon-dialog of the GUI WebVisu.
    /// 
    /// <para>
    /// More than one icon could be set in the model. If no icon is found, the collection is empty.
    /// </para>
    /// </summary>
    /// <param name="pSymCon">An icon reference for a symcon.</param>
    public IList<string> GetDefaultIconsForSymCon(string pSymCon)
    {
        IList<string> resultIcons = new List<string>();

        string symConStr = string.Empty;
        Declaration baseSymCon = null;
        int confindex = 0;
        FieldDefinition confConfigurationName = null;

        // parse the symcon and obtain the baseSymcon. The baseSymCon holds the current icon reference.

        if (parseSymCon(pSymCon, out symConStr, out baseSymCon, out confindex, out confConfigurationName))
        {
            if (!string.IsNullOrEmpty(baseSymCon.GetDocComment()))
            {
                // symcon does contain its own icon reference string.
                iconStringReferenceToIconCollection(resultIcons, baseSymCon.GetDocComment());
            }
            else
            {
                // symcon does not contain an icon reference string.
                // Evaluate icons from subcategory if it contains icons
                NamespaceNode confcategory;
                NamespaceNode confSubCategory;

                getCategoryAndSubCategory(pSymCon, out confcategory, out confSubCategory);

                // Subcategory icons win over category icons; a null subcategory reports no icons,
                // so the category is used.
                if (!iconStringReferenceToIconCollection(resultIcons, confSubCategory))
                {
                    // subcategory has no icons. So use the icon reference string of the category.
                    iconStringReferenceToIconCollection(resultIcons, confcategory);
                }
            }
        }
        return resultIcons;
    }

    private bool iconStringReferenceToIconCollection(IList<string> pResultIcons, NamespaceNode pConfcategory)
    {
        bool result = false;

        if (pConfcategory != null && !string.IsNullOrEmpty(pConfcategory.GetSourceFile()))
        {
            iconStringReferenceToIconCollection(pResultIcons, pConfcategory.GetSourceFile());
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Transforms an icon reference string into a collection of icon strings.
    /// </summary>
    /// <param name="pResultIcons">A collection that will be filled with the transformed icon reference strings.</param>
    /// <param name="pIconsString">An icon reference string.</param>
    private void iconStringReferenceToIconCollection(IList<string> pResultIcons, string pIconsString)
    {
        // Icon references are separated by '|'; an empty part between two separators is added as
        // an empty string.
        string[] iconsList = pIconsString.Split('|');

        foreach (string icon in iconsList)
        {
            pResultIcons.Add(icon);
        }
    }

    /// <summary>
    /// Returns true if one of the status GA sets is completely contained in the given set.
    /// </summary>
    /// <param name="pSet">A set.</param>
    public bool ContainsStatusGasSet(HashSet<string> pSet)
    {
        bool result = false;

        foreach (HashSet<string> group in STATUS_GAS_SETS_IN_PRIORITY_ORDER)
        {
            // IsSubsetOf means every value of the priority set must be in pSet; extra values in
            // pSet do not matter, and an empty pSet matches no set here since none of these sets
            // is empty.
            if (group.IsSubsetOf(pSet))
            {
                result = true;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Returns the status GA set with the highest priority that is completely contained in the given set,
    /// or an empty HashSet otherwise.
    /// </summary>
    /// <param name="pSet">A set.</param>
    public HashSet<string> GetMatchingStatusGasSetWithHighestPriority(HashSet<string> pSet)
    {
        HashSet<string> result = new HashSet<string>();

        foreach (HashSet<string> group in STATUS_GAS_SETS_IN_PRIORITY_ORDER)
        {
            if (group.IsSubsetOf(pSet))
            {
                // The stored set itself is returned, not a copy, so changing the result changes
                // the priority table for later calls.
                result = group;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Returns true if one of the central GA sets of a symcon is completely contained in the given set.
    /// </summary>
    /// <param name="pSymCon">A symcon.</param>
    /// <param name="pSet">A gas set.</param>
    public bool ContainsCentralGasSet(string pSymCon, HashSet<string> pSet)
    {
        bool result = false;

        List<HashSet<string>> gasSetList = null;

        // Keys are the symcon names loaded from resources; a symcon not among them never matches.
        if (CENTRAL_GAS_SETS_IN_PRIORITY_ORDER.TryGetValue(pSymCon, out gasSetList))
        {
            foreach (HashSet<string> group in gasSetList)
            {
                if (group.IsSubsetOf(pSet))
                {
                    result = true;
                    break;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Return the first central gas set for a symcon.
    /// </summary>
    /// <param name="pSymCon">A symcon.</param>
    /// <param name="pSet">A gas set.</param>
    public HashSet<string> GetMatchingCentralGasSetWithHighestPriority(string pSymCon, HashSet<string> pSet)
    {
        HashSet<string> gasSet = new HashSet<string>();

        List<HashSet<string>> gasSetList = null;

        if (CENTRAL_GAS_SETS_IN_PRIORITY_ORDER.TryGetValue(pSymCon, out gasSetList))
        {
            foreach (HashSet<string> group in gasSetList)
            {
                if (group.IsSubsetOf(pSet))
                {
                    // As with the status sets, the returned set is the stored one; an unknown
                    // symcon or no match gives a new empty set.
                    gasSet = group;
                    break;
                }
            }
        }

        return gasSet;
    }

    /// <summary>
    /// Collects entries as list items.
    /// </summary>
    private sealed class ListItemSink : IPairSink
    {
        private List<ListItem> items;

        public ListItemSink()
        {
            SetItems(new List<ListItem>());
        }

        public List<ListItem> GetItems()
        {
            return items;
        }

        private void SetItems(List<ListItem> pItems)
        {
            items = pItems;
        }

        public void AddEntry(string pKey, string pValue)
        {
            // ListItem takes text first and value second, so the pair value becomes the shown text
            // and the key becomes the item value.
            GetItems().Add(new ListItem(pValue, pKey));
        }
    }

    /// <summary>
    /// Collects entries as pairs.
    /// </summary>
    private sealed class PairSink : IPairSink
    {
        private List<Pair<string, string>> pairs;

        public PairSink()
        {
            SetPairs(new List<Pair<string, string>>());
        }

        public List<Pair<string, string>> GetPairs()
        {
            return pairs;
        }

        private void SetPairs(List<Pair<string, string>> pPairs)
        {
            pairs = pPairs;
        }

        public void AddEntry(string pKey, string pValue)
        {
            GetPairs().Add(new Pair<string, string>(pKey, pValue));
        }
    }

    private delegate void EntryHandler(IPairSink pCollector, string pConfigurationCategory, Declaration pConf, FieldDefinition pInstVariant);

    private interface IPairSink
    {
        void AddEntry(string pKey, string pValue);
    }
}
