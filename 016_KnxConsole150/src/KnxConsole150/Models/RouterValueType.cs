/*
 * Enum of value formats a router value can take.
 */
namespace KnxConsole150.Models {
    internal enum RouterValueType {
        Boolean,
        Byte,
        TwoBit,
        FourBit,
        SixBit,
        ByteArray
    }
}
