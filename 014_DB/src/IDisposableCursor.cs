using System;

/// <summary>
/// Cleanup side of a cursor. ResourceStrings disposes its cursor once the loop ends.
/// </summary>
internal interface IDisposableCursor : IDisposable
{
}
