/*
 * Value sizes a router message can carry, from a boolean to a byte array.
 */
namespace Knx150ClientApi.FalconModels
{
    public enum RouterValueType
    {
        Boolean = 0,
        Byte = 1,
        TwoBit = 2,
        FourBit = 3,
        SixBit = 4,
        ByteArray = 5,
    }
}
