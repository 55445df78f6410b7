// Helper types the string decoder (StringDecryptor, IntegrityHash, KeySequence) names but the first
// commit does not hold. Written from their call sites only so that the decoder compiles: the key
// sequence yields no values and nothing here holds or recovers any text. The decoder's resource is
// not part of the project, so StringDecryptor.Get finds no data to read.

/// <summary>Sequence source (enumerable shape): hands out its enumerator.</summary>
internal interface l<T> : i
{
    w<T> GetEnumerator();
}

/// <summary>Non-generic sequence marker.</summary>
internal interface i
{
}

/// <summary>Enumerator shape: current value; release through v.</summary>
internal interface w<T> : v
{
    T __n3fad23e913cca1d85aa0b165();
}

/// <summary>Release of an enumerator.</summary>
internal interface v
{
    void __n02e654b5666da4d761f516de();
}

/// <summary>Advance of an enumerator.</summary>
internal interface k
{
    bool __n3fad23e913cca1d85aa0b165();
}

internal static partial class KeySequence
{
    internal sealed partial class Iterator
    {
        w<int> l<int>.GetEnumerator()
        {
            return this;
        }

        /// <summary>The sequence is empty: there is nothing to advance to.</summary>
        bool k.__n3fad23e913cca1d85aa0b165()
        {
            return false;
        }

        int w<int>.__n3fad23e913cca1d85aa0b165()
        {
            return current;
        }

        void v.__n02e654b5666da4d761f516de()
        {
        }
    }
}

internal static partial class StringDecryptor
{
    private sealed partial class ResourceReader
    {
        /// <summary>Reads a 16-bit little-endian value.</summary>
        internal short vs()
        {
            return (short)System.BitConverter.ToInt16(vv(2), 0);
        }

        /// <summary>Reads a 32-bit little-endian value.</summary>
        internal int vt()
        {
            return System.BitConverter.ToInt32(vv(4), 0);
        }

        /// <summary>Reads count bytes.</summary>
        internal byte[] vv(int count)
        {
            byte[] data = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(data, read, count - read);
                if (n <= 0)
                {
                    throw new System.IO.EndOfStreamException();
                }
                read += n;
            }
            return data;
        }

        /// <summary>The underlying stream.</summary>
        internal System.IO.Stream ei()
        {
            return stream;
        }

        /// <summary>Closes the underlying stream.</summary>
        internal void ej()
        {
            stream.Dispose();
        }
    }
}

internal static partial class IntegrityHash
{
    private sealed partial class HashHolder
    {
        internal long ep()
        {
            return (long)(((ulong)(uint)part1 << 32) | (uint)part2);
        }

        internal void ep(long value)
        {
            part1 = (int)(value >> 32);
            part2 = (int)value;
        }
    }

    /// <summary>Integer combiners used by TokenCombiner.</summary>
    private static class p
    {
        internal static int er(int a, int b)
        {
            return a ^ b;
        }

        internal static int es(int a, int b)
        {
            return a + b;
        }

        internal static int et(int a, int b)
        {
            return a - b;
        }
    }

    private sealed partial class PrimaryTokenSource
    {
        internal static int eu()
        {
            return GetToken(typeof(PrimaryTokenSource));
        }
    }

    private sealed partial class SecondaryTokenSource
    {
        internal static int ey()
        {
            return GetToken(typeof(SecondaryTokenSource));
        }
    }
}
