/*
 * Holds four status sites, all created in the constructor, with function names "status_1" to
 * "status_4". Lookup by function name returns the first matching site, or null. CreateChild builds
 * an unnamed site and adds it, and enumeration walks Children.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace BelviVel
{
	[Serializable]
	public class EldalorDocStatusSites : EldalorDocContainer, IEnumerable
	{
		public const int STATUS_SITES_COUNT = 4;

		private const string s_StatusSiteFunctionPrefix = "status_";

		public static readonly string[] s_StatusSiteFunctionNames = {
			s_StatusSiteFunctionPrefix + "1",
			s_StatusSiteFunctionPrefix + "2",
			s_StatusSiteFunctionPrefix + "3",
			s_StatusSiteFunctionPrefix + "4"
		};

		#region "Prepare"
		public EldalorDocStatusSites(EldalorDocBase parent) : base("", parent)
		{
			CultureInfo invariantCulture = CultureInfo.InvariantCulture;
			// The function names are built from the loop counter using the invariant culture
			// rather than read from s_StatusSiteFunctionNames; for nr 1 to 4 both give "status_1"
			// to "status_4".
			for (int nr = 1; nr <= STATUS_SITES_COUNT; ++nr) {
				EldalorDocStatusSite statusSite = (CreateChild("") as EldalorDocStatusSite);
				statusSite.FunctionName = s_StatusSiteFunctionPrefix + nr.ToString(invariantCulture);
			}
		}
		#endregion

		public override EldalorDocBase CreateChild(string name)
		{
			EldalorDocStatusSite statusSite = new EldalorDocStatusSite(this);
			statusSite.Name = name;
			Add(statusSite);
			return statusSite;
		}

		#region IEnumerable Member

		public IEnumerator GetEnumerator()
		{
			foreach (EldalorDocBase site in this.Children) {
				yield return site;
			}
		}

		#endregion

		public EldalorDocStatusSite GetSiteByFunctionName(string functionName)
		{
			EldalorDocStatusSite result = null;

			// Each child is cast to EldalorDocStatusSite, so a child of another type would throw
			// InvalidCastException.
			foreach (EldalorDocStatusSite statusSite in this) {
				if (functionName == statusSite.FunctionName) {
					result = statusSite;
					break;
				}
			}
			return result;
		}
	}
}
