/*
 * Event sink implementing _DIEsfCStationUserEvents, hidden in the type library and exposing no
 * class interface to COM; its only state, m_dwCookie, starts at zero.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace ESFCSTATIONLib
{
	[ClassInterface(ClassInterfaceType.None)]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	public sealed class _DIEsfCStationUserEvents_SinkHelper : _DIEsfCStationUserEvents
	{
		public int m_dwCookie;

		internal _DIEsfCStationUserEvents_SinkHelper()
		{
			m_dwCookie = 0;
		}
	}
}
