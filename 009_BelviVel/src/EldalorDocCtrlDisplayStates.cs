/*
 * Container of display states; CreateChild makes a named EldalorDocCtrlDisplayState with this
 * container as parent and adds it.
 */
using System;

namespace BelviVel
{
	[Serializable]
	public class EldalorDocCtrlDisplayStates : EldalorDocContainer
	{
		public EldalorDocCtrlDisplayStates() { }

		public override EldalorDocBase CreateChild(string name)
		{
			EldalorDocCtrlDisplayState child = new EldalorDocCtrlDisplayState(name, this);
			Add(child);
			return child;
		}
	}
}
