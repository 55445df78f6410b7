using System;
using BelviVel;

namespace SyvoVo.Converter
{
    /// <summary>
    /// Class providing small utility functions.
    /// </summary>
    public class ConverterUtils
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public ConverterUtils()
        {
        }

        /// <summary>
        /// Schema type of the device symbolic connections (SymConSchemaPool.GetSchemaForSymCon): the
        /// pools of the SymCon directory.
        /// </summary>
        public static readonly string TYPE_DEVICE = Vis.Lotse.SymConSchemas.SymConSchemaPool.e_GeneralSchema;

        /// <summary>
        /// Category of the chart (CS chart) symbolic connections in a schema.
        /// </summary>
        public const string TYPE_STRCHART = "chart";

        /// <summary>
        /// Start of a chart connection name that is configured in the project instead of a schema.
        /// </summary>
        public const string DEVICE = "@device";

        /// <summary>
        /// Returns the KNX address information from the KnxGaConnection and coverts it into a form to
        /// display it.
        /// </summary>
        /// <param name="con">KnxGaConnection to read the address from.</param>
        /// <returns>Address in form of main group / middle group / sub group.</returns>
        public static string GetAddressInfo(EldalorDocKnxGaConnection con)
        {
            // A null connection gives an empty string rather than an exception, so callers can
            // append the result directly.
            if (con != null)
            {
                return GetAddressInfo(con.MainGroup, con.MiddleGroup, con.SubGroup);
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Converts the data in the 3 parameters into the adress form.
        /// </summary>
        /// <param name="mainGroup">The main group.</param>
        /// <param name="middleGroup">The middle group.</param>
        /// <param name="subGroup">The sub group.</param>
        /// <returns>Returns a string with thecanonic form.</returns>
        private static string GetAddressInfo(uint mainGroup, uint middleGroup, uint subGroup)
        {
            string strAddr = string.Empty;

            string middleGroupLeadingZeros = string.Empty;
            string subGroupLeadingZeros = string.Empty;

            // The arguments passed are mainGroup and subGroup, and the padding strings are placed
            // in front of mainGroup and subGroup. For example, 1, 2, 3 gives "01/2/003", and 12,
            // 2, 150 gives "12/2/150".
            ComputeLeadingZeros(mainGroup, subGroup, out middleGroupLeadingZeros, out subGroupLeadingZeros);

            strAddr = middleGroupLeadingZeros + mainGroup + "/" + middleGroup
                + "/" + subGroupLeadingZeros + subGroup;

            return strAddr;
        }

        /// <summary>
        /// Both groups are padded as unsigned decimals. The first is padded to two digits and the
        /// second to three, and values that are already wide enough get no padding.
        /// </summary>
        private static void ComputeLeadingZeros(uint mainGroup, uint middleGroup, out string middleGroupLeadingZeros, out string subGroupLeadingZeros)
        {
            middleGroupLeadingZeros = string.Empty;
            if (mainGroup < 10)
            {
                middleGroupLeadingZeros = "0";
            }

            subGroupLeadingZeros = string.Empty;
            if (middleGroup < 10)
            {
                subGroupLeadingZeros = "00";
            }
            else if (middleGroup < 100)
            {
                subGroupLeadingZeros = "0";
            }
        }
    }
}
