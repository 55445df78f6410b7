/*
 * Handles events through an override point; the base HandleEsfAEvent ignores every event.
 */
using EsfAEventLib;

internal class EsfAEventHandler : IEsfEventHandler
{
    public EsfAEventHandler()
    {
    }

    public virtual void HandleEsfAEvent(EsfAEvent esfEvent)
    {
    }
}
