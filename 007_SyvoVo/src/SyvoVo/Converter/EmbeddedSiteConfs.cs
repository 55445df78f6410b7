using System.Collections.Generic;

namespace SyvoVo.Converter
{
    /// <summary>
    /// Holds data for fetching generated H_embed_conf_x_y elements.
    /// Allows to access data to fill the fields in the element.
    /// </summary>
    public class EmbeddedSiteConfs
    {
        private int _elementsAtOnce;
        private IList<EmbeddedSiteConf> _confs;

        /// <summary>
        /// Default constructor
        /// </summary>
        public EmbeddedSiteConfs()
        {
            // The list is created here and has no setter, so Confs is never null. ElementsAtOnce
            // starts at 0 until it is set.
            _confs = new List<EmbeddedSiteConf>();
        }

        /// <summary>
        /// How many elements should be displayed in each stage
        /// (H_embed_n_y).
        /// </summary>
        public int ElementsAtOnce
        {
            get { return _elementsAtOnce; }
            set { _elementsAtOnce = value; }
        }

        /// <summary>
        /// List with single configuration for each
        /// H_embed_conf_x_y element.
        /// </summary>
        public IList<EmbeddedSiteConf> Confs
        {
            get { return _confs; }
        }
    }
}
