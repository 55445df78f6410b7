// Stand-in for the KNX Falcon SDK (namespace Knx.Bus.Common), which is not served on NuGet.
// Only the members 016_KnxConsole150 calls: addresses, priorities, connection states and the
// received-telegram event data of the in-memory bus in Bus.cs.
using System;

namespace Knx.Bus.Common
{
    public enum BusConnectionStatus
    {
        Connected,
        Closed,
        Broken,
        FlashUpdate
    }

    public enum Priority
    {
        System,
        High,
        Alarm,
        Low
    }

    /// <summary>Result of Bus.CheckCommunication; the names are those of the client API's BusConnectionDetail.</summary>
    public enum CheckCommunicationResult
    {
        Ok,
        NotConnectedToTheBus
    }

    /// <summary>Three-level group address "main/middle/sub" (5/3/8 bits) or two-level "main/sub" (5/11 bits).</summary>
    public sealed class GroupAddress : IEquatable<GroupAddress>
    {
        public GroupAddress(ushort value) { Value = value; }

        public ushort Value { get; }

        public static GroupAddress Parse(string text)
        {
            string[] parts = text.Trim().Split('/');
            int value;
            if (parts.Length == 3)
            {
                value = Check(parts[0], 31) << 11 | Check(parts[1], 7) << 8 | Check(parts[2], 255);
            }
            else if (parts.Length == 2)
            {
                value = Check(parts[0], 31) << 11 | Check(parts[1], 2047);
            }
            else
            {
                value = Check(parts[0], 65535);
            }
            return new GroupAddress((ushort)value);
        }

        private static int Check(string part, int max)
        {
            int v = int.Parse(part);
            if (v < 0 || v > max) throw new FormatException("Group address part out of range: " + part);
            return v;
        }

        public static implicit operator GroupAddress(string text) => text == null ? null : Parse(text);

        public static implicit operator string(GroupAddress address) => address?.ToString();

        public override string ToString() => (Value >> 11) + "/" + ((Value >> 8) & 7) + "/" + (Value & 255);

        public bool Equals(GroupAddress other) => other != null && other.Value == Value;

        public override bool Equals(object obj) => Equals(obj as GroupAddress);

        public override int GetHashCode() => Value;
    }

    /// <summary>Individual (physical) address "area.line.device" (4/4/8 bits).</summary>
    public sealed class IndividualAddress : IEquatable<IndividualAddress>
    {
        public IndividualAddress(ushort value) { Value = value; }

        public ushort Value { get; }

        public static IndividualAddress Parse(string text)
        {
            string[] parts = text.Trim().Split('.');
            if (parts.Length != 3) throw new FormatException("Individual address must be area.line.device: " + text);
            int area = int.Parse(parts[0]), line = int.Parse(parts[1]), device = int.Parse(parts[2]);
            if (area < 0 || area > 15 || line < 0 || line > 15 || device < 0 || device > 255)
                throw new FormatException("Individual address out of range: " + text);
            return new IndividualAddress((ushort)(area << 12 | line << 8 | device));
        }

        public static implicit operator IndividualAddress(string text) => text == null ? null : Parse(text);

        public static implicit operator string(IndividualAddress address) => address?.ToString();

        public override string ToString() => (Value >> 12) + "." + ((Value >> 8) & 15) + "." + (Value & 255);

        public bool Equals(IndividualAddress other) => other != null && other.Value == Value;

        public override bool Equals(object obj) => Equals(obj as IndividualAddress);

        public override int GetHashCode() => Value;
    }

    /// <summary>A telegram seen on the bus.</summary>
    public sealed class GroupValueEventArgs : EventArgs
    {
        public GroupValueEventArgs(GroupAddress address, IndividualAddress source, Priority priority, GroupValues.GroupValue value, bool isWrite, bool isRead, bool isResponse)
        {
            Address = address;
            IndividualAddress = source;
            TelegramPriority = priority;
            Value = value ?? new GroupValues.GroupValue(new byte[0]);
            IsWrite = isWrite;
            IsRead = isRead;
            IsResponse = isResponse;
        }

        public GroupAddress Address { get; }
        public IndividualAddress IndividualAddress { get; }
        public Priority TelegramPriority { get; }
        public GroupValues.GroupValue Value { get; }
        public bool IsConfirmation { get; set; }
        public bool IsRead { get; }
        public bool IsResponse { get; }
        public bool IsSecure { get; set; }
        public bool IsWrite { get; }
    }

    /// <summary>Progress of a running search: the results so far, the latest one, and a way to end the search early.</summary>
    public sealed class AsyncProgress<TResult, TInfo>
    {
        private readonly System.Threading.CancellationTokenSource cancel;

        internal AsyncProgress(TResult result, TInfo info, System.Threading.CancellationTokenSource cancel)
        {
            Result = result;
            Info = info;
            this.cancel = cancel;
        }

        public TResult Result { get; }
        public TInfo Info { get; }
        public bool CanBeCanceled => !cancel.IsCancellationRequested;

        public void Cancel() => cancel.Cancel();
    }
}

namespace Knx.Bus.Common.GroupValues
{
    public sealed class TwoBit
    {
        public TwoBit(int value) { if (value < 0 || value > 3) throw new ArgumentOutOfRangeException(nameof(value)); Value = (byte)value; }
        public byte Value { get; }
    }

    public sealed class FourBit
    {
        public FourBit(int value) { if (value < 0 || value > 15) throw new ArgumentOutOfRangeException(nameof(value)); Value = (byte)value; }
        public byte Value { get; }
    }

    public sealed class SixBit
    {
        public SixBit(int value) { if (value < 0 || value > 63) throw new ArgumentOutOfRangeException(nameof(value)); Value = (byte)value; }
        public byte Value { get; }
    }

    /// <summary>A group value as its raw bytes (small values in one byte).</summary>
    public sealed class GroupValue
    {
        public GroupValue(bool value) { Value = new[] { value ? (byte)1 : (byte)0 }; }
        public GroupValue(byte value) { Value = new[] { value }; }
        public GroupValue(byte[] value) { Value = (byte[])(value ?? new byte[0]).Clone(); }
        public GroupValue(TwoBit value) { Value = new[] { value.Value }; }
        public GroupValue(FourBit value) { Value = new[] { value.Value }; }
        public GroupValue(SixBit value) { Value = new[] { value.Value }; }

        public byte[] Value { get; }
    }
}

namespace Knx.Bus.Common.Exceptions
{
    public class ConnectorException : Exception
    {
        /// <summary>Names are those of the client API's BusConnectionDetail.</summary>
        public enum Reason
        {
            DeviceNotFound,
            NotConnectedToTheBus,
            DeviceNotRespond,
            ConnectorNotOpened
        }

        public ConnectorException(string message, Reason reason) : base(message) { ErrorReason = reason; }

        public Reason ErrorReason { get; }
    }

    public class NoResponseReceivedException : ConnectorException
    {
        public NoResponseReceivedException(string message) : base(message, Reason.DeviceNotRespond) { }
    }
}
