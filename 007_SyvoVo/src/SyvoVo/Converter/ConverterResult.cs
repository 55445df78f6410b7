using System.Collections.Generic;

namespace SyvoVo.Converter
{
    /// <summary>
    /// Collects all information about the result of the conversion process.
    /// </summary>
    public class ConverterResult
    {
        #region Private Attributes
        /// <summary>
        /// Assigned only in the constructor and exposed without a setter, so Errors is never null.
        /// Callers add to the same list instance.
        /// </summary>
        private IList<ConverterError> _errors;
        private int _generatedSheets;
        private int _generatedSheetsWithErrors;
        private int _notGeneratedSheetsBecauseOfErrors;
        private int _convertedSymCons;
        private int _notConvertedSymCons;
        #endregion


        #region Constructors
        /// <summary>
        /// Every counter starts at 0. The conversion code is expected to increment them through the
        /// public setters as it goes.
        /// </summary>
        public ConverterResult()
        {
            _errors = new List<ConverterError>();
            // These counters are independent and are not checked against each other or against
            // Errors.Count.
            GeneratedSheets = 0;
            GeneratedSheetsWithErrors = 0;
            NotGeneratedSheetsBecauseOfErrors = 0;
            SymbolicConnectionsResolved = 0;
            SymbolicConnectionsNotResolved = 0;
        }
        #endregion


        #region Public Properties

        /// <summary>
        /// Contains a list of error which where detected during the conversion process.
        /// This list even contains simple warnings which does not result in any bad output
        /// ATTENTION: This list never contains null value.
        /// </summary>
        public IList<ConverterError> Errors
        {
            get { return _errors; }
        }

        /// <summary>
        /// Number of generated sheets.
        /// </summary>
        public int GeneratedSheets
        {
            get { return _generatedSheets; }
            set { _generatedSheets = value; }
        }

        /// <summary>
        /// Number of generated sheets with addition errors.
        /// </summary>
        public int GeneratedSheetsWithErrors
        {
            get { return _generatedSheetsWithErrors; }
            set { _generatedSheetsWithErrors = value; }
        }

        /// <summary>
        /// Number of sheets that where declared but could not be generated due to occured errors.
        /// </summary>
        public int NotGeneratedSheetsBecauseOfErrors
        {
            get { return _notGeneratedSheetsBecauseOfErrors; }
            set { _notGeneratedSheetsBecauseOfErrors = value; }
        }

        /// <summary>
        /// Number of successfully resolved symoblic connections
        /// </summary>
        public int SymbolicConnectionsResolved
        {
            get { return _convertedSymCons; }
            set { _convertedSymCons = value; }
        }

        /// <summary>
        /// Number of unresolved symboldioc connections
        /// </summary>
        public int SymbolicConnectionsNotResolved
        {
            get { return _notConvertedSymCons; }
            set { _notConvertedSymCons = value; }
        }
        #endregion
    }
}
