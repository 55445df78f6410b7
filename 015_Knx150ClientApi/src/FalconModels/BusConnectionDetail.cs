/*
 * Names the outcome codes for connecting to or opening a bus connection, each pinned to a fixed
 * integer from 0 to 34 so that casts and stored values stay stable.
 */
namespace Knx150ClientApi.FalconModels
{
    public enum BusConnectionDetail
    {
        /// <summary>
        /// Ok is 0, so default(BusConnectionDetail) and any unset field read as success.
        /// </summary>
        Ok = 0,
        UsbDeviceAlreadyInUse = 1,
        UsbAdapterNotConnected = 2,
        NotConnectedToTheBus = 3,
        DeviceNotFound = 4,
        MultipleDeviceWithSameParametersFound = 5,
        ConnectionTypeIsNotSuppported = 6,
        ConnectionOptionIsNotSupported = 7,
        NoMoreConnections = 8,
        NoMoreUniqueConnections = 9,
        AlreadyConnected = 10,
        ConnectionRefused = 11,
        AddressFamilyNotSupported = 12,
        AddressAlreadyInUseOrNotAvailable = 13,
        NetworkDownOrNotAvailable = 14,
        HostNotFoundOrUnreachable = 15,
        DeviceNotRespond = 16,
        MulticastNotUsed = 17,
        ConnectedInDifferentMode = 18,
        AlreadyOpenedExclusive = 19,
        UserLoginFailed = 20,
        ServerValidationFailed = 21,
        DeviceAlreadyOpened = 22,
        AlreadyOpenedInDifferentMode = 23,
        ModeNotSupported = 24,
        OpenParametersNotUnique = 25,
        ModeDoesNotAllowShare = 26,
        DeviceCurrentlyNotAvailable = 27,
        CannotOpenExclusiveBecauseAlreadyOpened = 28,
        ConnectorNotOpened = 29,
        LocalServiceNotSupported = 30,
        /// <summary>
        /// Value 13 covers both of these cases while 31 and 32 split them, so a switch on one
        /// member does not match the others.
        /// </summary>
        AddressAlreadyInUse = 31,
        AddressNotAvailable = 32,
        LocalServicesNotSupported = 33,
        ReceivedInvalidFrame = 34,
    }
}
