/*
 * Creates sixteen chart configurations, numbered 1 to 16, in the constructor and offers lookups
 * over them. Enumeration casts each child to EldalorDocCsChartConfiguration.
 * GetConfigurationByNumber returns the first configuration with that number, or null.
 * IsConnectionUsed reports whether any configuration names the given connection.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace BelviVel
{
	[Serializable]
	public class EldalorDocCsChartsConfigurations : EldalorDocContainer, IEnumerable
	{
		// a chart configuration for each of the 16 supported charts must be always there

		private const int CHARTS_NUMBER = 16;

		#region "Prepare"
		public EldalorDocCsChartsConfigurations(EldalorDocBase parent) : this(string.Empty, parent) { }

		public EldalorDocCsChartsConfigurations() : this(string.Empty, null) { }

		public EldalorDocCsChartsConfigurations(string name, EldalorDocBase parent) : base(name, parent)
		{
			// Numbering starts at 1, so GetConfigurationByNumber(0) finds nothing.
			for (int chartCount = 1; chartCount <= CHARTS_NUMBER; chartCount++) {
				// create default chart config and add it
				Add(new EldalorDocCsChartConfiguration(chartCount));
			}
		}
		#endregion

		#region IEnumerable Member

		public IEnumerator GetEnumerator()
		{
			foreach (EldalorDocCsChartConfiguration csChartConfiguration in Children) {
				yield return csChartConfiguration;
			}
		}

		#endregion

		public EldalorDocCsChartConfiguration GetConfigurationByNumber(int number)
		{
			foreach (EldalorDocCsChartConfiguration csChartConfiguration in this) {
				if (csChartConfiguration.Number == number) {
					return csChartConfiguration;
				}
			}
			return null;
		}

		public bool IsConnectionUsed(string connection)
		{
			foreach (EldalorDocCsChartConfiguration csChartConfiguration in this) {
				// Uses ordinal string equality, so a null argument matches a configuration whose
				// ConnectionName is null.
				if (csChartConfiguration.ConnectionName == connection) {
					return true;
				}
			}

			return false;
		}	
	}
}
