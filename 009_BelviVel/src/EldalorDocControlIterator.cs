/*
 * Enumerates every control in a project. It walks building, level, room, group and control in that
 * order. It then enumerates the favourites, the time switches, the store scenes and the charts.
 * When a filter is set, only controls it matches are yielded. With no project it yields nothing.
 */
using System.Collections;
using System.Collections.Generic;
namespace BelviVel
{
	public class EldalorDocControlIterator : IEnumerable
	{
		private EldalorDocProject m_EldalorDocProject;
		private IEldalorDocControlIteratorFilter m_filter;
		public EldalorDocProject Project
		{
			// A null value is ignored, so the previously set project stays.
			set
			{
				if (value != null)
				{
					m_EldalorDocProject = value;
				}
			}
		}
		public IEldalorDocControlIteratorFilter Filter
		{
			set
			{
				if (value != null)
				{
					m_filter = value;
				}
			}
		}
		public EldalorDocControlIterator()
		{
		}
		public EldalorDocControlIterator(EldalorDocProject Project)
		{
			this.Project = Project;
		}
		public EldalorDocControlIterator(EldalorDocProject Project, IEldalorDocControlIteratorFilter Filter)
		{
			this.Project = Project;
			this.Filter = Filter;
		}
		/// <summary>
		/// The iterator is lazy, so the fields are read when enumeration starts. A project or
		/// filter set after construction but before enumerating still takes effect.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			if (m_EldalorDocProject != null)
			{
				// Each typed foreach casts its child. A child of another type throws
				// InvalidCastException instead of being skipped.
				foreach (EldalorDocBuilding building in m_EldalorDocProject.Children)
				{
					foreach (EldalorDocLevel level in building.Children)
					{
						foreach (EldalorDocRoom room in level.Children)
						{
							foreach (EldalorDocControlGroup group in room.Children)
							{
								foreach (EldalorDocControl control in group.Children)
								{
									if (m_filter == null)
									{
										yield return control;
									}
									else if (m_filter.Match(control))
									{
										yield return control;
									}
								}
							}
						}
					}
				}
				// The loops after the room tree read SheetConfiguartion, TimeSwitches, StoreScenes
				// and Charts. Each of these must be non-null once a project is set.
				foreach (EldalorDocControl favourite in m_EldalorDocProject.SheetConfiguartion.Favourites.Children)
				{
					if (m_filter == null)
					{
						yield return favourite;
					}
					else if (m_filter.Match(favourite))
					{
						yield return favourite;
					}
				}
				foreach (EldalorDocControl timeSwitch in m_EldalorDocProject.TimeSwitches.Children)
				{
					if (m_filter == null)
					{
						yield return timeSwitch;
					}
					else if (m_filter.Match(timeSwitch))
					{
						yield return timeSwitch;
					}
				}
				foreach (EldalorDocControl storeScene in m_EldalorDocProject.StoreScenes.Children)
				{
					if (m_filter == null)
					{
						yield return storeScene;
					}
					else if (m_filter.Match(storeScene))
					{
						yield return storeScene;
					}
				}
				foreach (EldalorDocControl chart in m_EldalorDocProject.Charts.Children)
				{
					if (m_filter == null)
					{
						yield return chart;
					}
					else if (m_filter.Match(chart))
					{
						yield return chart;
					}
				}
			}
		}
	}
}
