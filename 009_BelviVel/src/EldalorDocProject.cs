/*
 * Acts as the root of the document tree: it has no parent, returns itself as Project, and gets
 * buildings as children through CreateChild. Besides the tree, it owns side structures: settings,
 * group ranges, the time switch, chart and store scene configurations and their aggregations,
 * weather values and the service sites. All of these are created in the constructor with the
 * project passed in. Nodes can be fetched by GUID string, either through the building tree alone
 * or, with FindByGuidRecursive, across the tree and several side structures.
 */
using System;
using System.Collections.Generic;
using log4net;

namespace BelviVel
{
    [Serializable]
    public class EldalorDocProject : EldalorDocContainer
    {
        /// <summary>
        /// Default format version of a new project; Version reads and writes it.
        /// </summary>
        private string m_EldalorProjectVersion = "1.3";

        private static readonly ILog logger = LogManager.GetLogger(typeof(EldalorDocProject));

        private EldalorDocProjectInfo m_EldalorDocProjectInfo;

        public EldalorDocSheetConfiguration SheetConfiguartion { get; set; }
        public EldalorDocProjectInfo Info 
        {
            get { return m_EldalorDocProjectInfo; }
            // Besides storing the info object, the setter makes this project its Parent, so
            // lookups from inside it reach the root.
            set 
            {
                m_EldalorDocProjectInfo = value;
                m_EldalorDocProjectInfo.Parent = this;
            }
        }

        public EldalorDocProjectSettings Settings { get; set; }
        public EldalorDocGroupRanges GroupRanges { get; set; }

        #region time schedule members

        public EldalorDocTimeSwitchConfigurations TimeSwitchConfigurations { get; set; }

        #endregion

        #region chart members

        public EldalorDocCsChartsConfigurations CsChartsConfigurations { get; set; }

        #endregion

        #region store scene members

        public EldalorDocStoreSceneConfigurations StoreSceneConfigurations { get; set; }

        #endregion

        #region channel aggregation structures

        public EldalorDocTimeSwitches TimeSwitches { get; set; }
        public EldalorDocCsCharts Charts { get; set; }
        public EldalorDocStoreScenes StoreScenes { get; set; }

        public EldalorDocWeatherValues WeatherValues { get; set; }
        #endregion

        #region service structures

        public EldalorDocEmbeddedUrlSites EmbeddedUrlSites { get; set; }
        public EldalorDocStatusSites StatusSites { get; set; }
        public EldalorDocCentralSites CentralSites { get; set; }

        #endregion

        public bool IsModified { get; set; }

        public string Version
        {
            get
            {
                return m_EldalorProjectVersion;
            }
            set
            {
                m_EldalorProjectVersion = value;
            }
        }

        /// <summary>
        /// Passes a null parent, so the Project chain of every descendant ends here. IsModified
        /// starts false, so a fresh project counts as unchanged.
        /// </summary>
        public EldalorDocProject(string name)
            : base(name, null)
        {
            Info = new EldalorDocProjectInfo();
            Settings = new EldalorDocProjectSettings(this);
            IsModified = false;

            CreateSheetConfiguration();

            GroupRanges = new EldalorDocGroupRanges(this);

            #region create and init channel aggregation structures

            TimeSwitchConfigurations = new EldalorDocTimeSwitchConfigurations(this);
            TimeSwitches = new EldalorDocTimeSwitches(this);

            CsChartsConfigurations = new EldalorDocCsChartsConfigurations(this);
            Charts = new EldalorDocCsCharts(string.Empty, this);

            StoreSceneConfigurations = new EldalorDocStoreSceneConfigurations(this);
            StoreScenes = new EldalorDocStoreScenes(this);

            WeatherValues = new EldalorDocWeatherValues(this);

            #endregion

            #region create and init service structures

            EmbeddedUrlSites = new EldalorDocEmbeddedUrlSites(this);
            StatusSites = new EldalorDocStatusSites(this);
            CentralSites = new EldalorDocCentralSites(this);

            #endregion

        }

        /// <summary>
        /// Replaces the current sheet configuration with a new one parented to this project and
        /// returns it. Because the method is virtual, a subclass can substitute another.
        /// </summary>
        public virtual EldalorDocSheetConfiguration CreateSheetConfiguration()
        {
            SheetConfiguartion = new EldalorDocSheetConfiguration();
            SheetConfiguartion.Parent = this;
            return SheetConfiguartion;
        }

        /// <summary>
        /// Children created directly under the project are always buildings, named as given and
        /// already added to Children.
        /// </summary>
        public override EldalorDocBase CreateChild(string name)
        {
            EldalorDocBuilding child = new EldalorDocBuilding(name, this);
            this.Add(child);
            return child;
        }

        public override R Accept<R>(EldalorDocVisitor<R> visitor)
        {
            return visitor.Visit(this);
        }

        public override EldalorDocProject Project
        {
            get { return this; }
        }

        /// <summary>
        /// Each of these getters parses the id with the Guid constructor, which throws on a
        /// malformed or null string, and then searches only the Children tree. A found node of
        /// another type gives null because of the as cast.
        /// </summary>
        public EldalorDocBuilding GetBuilding(string id)
        {
            var guid = GetGuidFromString(id);
            EldalorDocBuilding building = GetEldalorDoc(guid, this) as EldalorDocBuilding;
            return building;
        }

        public EldalorDocLevel GetLevel(string id)
        {
            var guid = GetGuidFromString(id);
            EldalorDocLevel level = GetEldalorDoc(guid, this) as EldalorDocLevel;
            return level;
        }

        public EldalorDocRoom GetRoom(string id)
        {
            var guid = GetGuidFromString(id);
            EldalorDocRoom room = GetEldalorDoc(guid, this) as EldalorDocRoom;
            return room;
        }

        public EldalorDocControlGroup GetControlGroup(string id)
        {
            var guid = GetGuidFromString(id);
            EldalorDocControlGroup controlGroup = GetEldalorDoc(guid, this) as EldalorDocControlGroup;
            return controlGroup;
        }

        public EldalorDocControl GetControl(string id)
        {
            var guid = GetGuidFromString(id);
            EldalorDocControl control = GetEldalorDoc(guid, this) as EldalorDocControl;
            return control;
        }

        /// <summary>
        /// Searches Children depth first in pre-order. A child that is not a container becomes null
        /// under the as cast, and the null check ends that branch. The container passed in is never
        /// matched itself.
        /// </summary>
        public EldalorDocBase GetEldalorDoc(System.Guid guid, EldalorDocContainer eldalorDocContainer)
        {
            if (eldalorDocContainer != null)
            {
                foreach (EldalorDocBase eldalorDoc in eldalorDocContainer.Children)
                {
                    if (eldalorDoc.GUID == guid)
                    {
                        return eldalorDoc;
                    }

                    var foundEldalorDoc = GetEldalorDoc(guid, eldalorDoc as EldalorDocContainer);
                    if (foundEldalorDoc != null)
                    {
                        return foundEldalorDoc;
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Works like the typed getters but returns the node whatever its type.
        /// </summary>
        public EldalorDocBase GetEldalorDocByGuid(string strGuid)
        {
            var guid = GetGuidFromString(strGuid);
            return GetEldalorDoc(guid, this);
        }

        private System.Guid GetGuidFromString(string guid)
        {
            return new System.Guid(guid);
        }

        /// <summary>
        /// Searches the project's own tree first, then each listed side structure in order,
        /// stopping at the first hit. Info, Settings, the sheet configuration and the three service
        /// site structures are not searched. As with the static helper, each root is checked only
        /// for its descendants.
        /// </summary>
        public override EldalorDocBase FindByGuidRecursive(System.Guid guid)
        {
            EldalorDocBase eldalorDoc = null;

            List<EldalorDocContainer> searchRoots = new List<EldalorDocContainer>();

            searchRoots.Add(this);
            searchRoots.Add(GroupRanges);
            searchRoots.Add(TimeSwitchConfigurations);
            searchRoots.Add(CsChartsConfigurations);
            searchRoots.Add(StoreSceneConfigurations);
            searchRoots.Add(WeatherValues);

            searchRoots.Add(TimeSwitches);
            searchRoots.Add(Charts);
            searchRoots.Add(StoreScenes);

            foreach (EldalorDocContainer root in searchRoots)
            {
                if ((eldalorDoc = EldalorDocContainer.FindByGuidRecursive(root, guid)) != null)
                {
                    break;
                }
            }

            return eldalorDoc;
        }

    }
}
