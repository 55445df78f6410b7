using EsfAEventLib;

/// <summary>
/// Receives events from EsfAEventLib. Each implementation handles one kind of event.
/// </summary>
internal interface IEsfEventHandler
{
	void HandleEsfAEvent(EsfAEvent esfEvent);
}
