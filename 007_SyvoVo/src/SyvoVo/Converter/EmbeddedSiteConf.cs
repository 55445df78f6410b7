using System.Collections.Generic;

namespace SyvoVo.Converter
{
    /// <summary>
    /// Stores data for each single generated H_embed_conf_x_y element.
    /// </summary>
    public class EmbeddedSiteConf
    {
        private IList<TemplateElement> _children;
        private int _actualElements;

        /// <summary>
        /// Default constructor
        /// </summary>
        public EmbeddedSiteConf()
        {
            // The list is created here and has no setter, so Children is never null.
            _children = new List<TemplateElement>();
        }

        /// <summary>
        /// How many elements should be displayed in each stage
        /// (V_embed_n_y).
        /// </summary>
        public int ActualElements
        {
            get { return _actualElements; }
            set { _actualElements = value; }
        }

        /// <summary>
        /// List with children elements for each
        /// V_embed_x_n_y element.
        /// </summary>
        public IList<TemplateElement> Children
        {
            get { return _children; }
        }
    }
}
