/*
 * Carries one float value, fixed at construction and read through Value.
 */
using System;

public sealed class ValueChangedEventArgs
{
    private readonly Single _newValue;

    public ValueChangedEventArgs(Single newValue)
    {
        _newValue = newValue;
    }

    public Single Value => _newValue;
}
