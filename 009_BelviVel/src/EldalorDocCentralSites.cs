/*
 * Holds five central sites, all created in the constructor, each tagged with one function name
 * from s_CentralSiteFunctionNames in array order. CreateChild builds an unnamed site and adds it,
 * enumeration walks Children, and GetSiteByFunctionName returns the first site whose function name
 * matches, or null.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace BelviVel
{
	[Serializable]
	public class EldalorDocCentralSites : EldalorDocContainer, IEnumerable
	{
		public const int CENTRAL_SITES_COUNT = 5;
		private const string s_CentralSiteFunctionPrefix = "central_";

		public static readonly string[] s_CentralSiteFunctionNames = {
			s_CentralSiteFunctionPrefix + "light",
			s_CentralSiteFunctionPrefix + "knobs",
			s_CentralSiteFunctionPrefix + "blinds",
			s_CentralSiteFunctionPrefix + "heating",
			s_CentralSiteFunctionPrefix + "custom"
		};

		#region "Prepare"
		public EldalorDocCentralSites(EldalorDocBase parent) : base("", parent)
		{
			// The array has five entries as well, so for example nr 0 gets "central_light" and nr
			// 4 gets "central_custom".
			for (int nr = 0; nr < CENTRAL_SITES_COUNT; ++nr) {
				EldalorDocCentralSite centralSite = (CreateChild("") as EldalorDocCentralSite);
				centralSite.FunctionName = s_CentralSiteFunctionNames[nr];
			}
		}
		#endregion

		public override EldalorDocBase CreateChild(string name)
		{
			EldalorDocCentralSite centralSite = new EldalorDocCentralSite(this);
			centralSite.Name = name;
			Add(centralSite);
			return centralSite;
		}

		#region IEnumerable Member

		public IEnumerator GetEnumerator()
		{
			foreach (EldalorDocBase site in Children) {
				yield return site;
			}
		}

		#endregion

		public EldalorDocCentralSite GetSiteByFunctionName(string functionName)
		{
			EldalorDocCentralSite result = null;

			// The foreach casts each child to EldalorDocCentralSite, so a child of any other type
			// would throw InvalidCastException.
			foreach (EldalorDocCentralSite centralSite in this) {
				if (functionName == centralSite.FunctionName) {
					result = centralSite;
					break;
				}
			}
			return result;
		}
	}
}
