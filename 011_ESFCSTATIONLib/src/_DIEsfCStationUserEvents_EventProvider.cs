/*
 * Connects to a COM object's event source. The constructor stores the object as a connection point
 * container, and Init then looks up the connection point for one fixed events interface and starts
 * an empty list for sink helpers.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace ESFCSTATIONLib
{
	internal sealed partial class _DIEsfCStationUserEvents_EventProvider : _DIEsfCStationUserEvents_Event, IDisposable
	{
		private IConnectionPointContainer m_ConnectionPointContainer;
		private ArrayList m_aEventSinkHelpers;
		private IConnectionPoint m_ConnectionPoint;

		private void Init()
		{
			IConnectionPoint pCP = null;
			Guid eventsIid = new Guid(new byte[] { 0x97, 0x56, 0x84, 0x7d, 0x66, 0x29, 0xe5, 0x45, 0x85, 0x07, 0x48, 0xb2, 0x6d, 0x90, 0x94, 0xf3 });
			m_ConnectionPointContainer.FindConnectionPoint(ref eventsIid, out pCP);
			m_ConnectionPoint = pCP;
			m_aEventSinkHelpers = new ArrayList();
		}

		public _DIEsfCStationUserEvents_EventProvider(Object container)
		{
			// The cast throws InvalidCastException if the container lacks
			// IConnectionPointContainer; a null container passes here and fails only when Init
			// calls FindConnectionPoint.
			m_ConnectionPointContainer = (IConnectionPointContainer)container;
		}

		public void Dispose()
		{
			typeof(object).GetMethod("Finalize", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this, null);
			GC.SuppressFinalize(this);
		}
	}
}
