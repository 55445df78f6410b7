internal static partial class IntegrityHash
{
    /// <summary>
    /// The holder is also the monitor that ComputeHash locks, so reading the value, computing it
    /// and storing it all happen under one lock, and concurrent first calls cannot interleave.
    /// </summary>
    private static IntegrityHash.HashHolder holder = new IntegrityHash.HashHolder();
    /// <summary>
    /// NoInlining keeps ComputeHash as its own stack frame, which GetCallingAssembly and the fixed
    /// frame count in CheckCallerFrame both depend on.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static long ComputeHash()
    {
        // When either check fails, the method returns 0 without computing or storing anything. A
        // later call that passes both checks still computes the value.
        if ((object)System.Reflection.Assembly.GetCallingAssembly() != (object)typeof(IntegrityHash).Assembly || !IsCallerTrusted())
        {
            return 0L;
        }
        ulong value;
        System.Collections.Generic.List<byte> bytes;
        long hash;
        byte[] token;
        int index, typeToken, sourceToken;
        System.Reflection.AssemblyName assemblyName;
        System.Reflection.Assembly assembly;
        int count;
        long result;
        IntegrityHash.HashHolder lockTarget;
        // The lock covers the read, the computation and the store. The finally block releases it
        // even if reflection or encoding throws.
        System.Threading.Monitor.Enter((object)(lockTarget = holder));
        try
        {
            hash = holder.ep();
            // Zero from holder.ep() means no value has been stored yet. The HashHolder constructor
            // passes 0L to ep.
            if (hash == 0L)
            {
                assembly = System.Reflection.Assembly.GetExecutingAssembly();
                bytes = new System.Collections.Generic.List<byte>();
                try
                {
                    assemblyName = assembly.GetName();
                }
                catch
                {
                    assemblyName = new System.Reflection.AssemblyName(assembly.FullName);
                }
                token = assemblyName.GetPublicKeyToken();
                // An empty token is treated like a missing one, so an unsigned assembly adds no
                // token bytes.
                if (token != null && token.Length == 0)
                {
                    token = null;
                }
                if (token != null)
                {
                    bytes.AddRange(token);
                }
                // Encoding.Unicode is UTF-16 little-endian, so each character of the name adds two
                // bytes.
                bytes.AddRange(System.Text.Encoding.Unicode.GetBytes(assemblyName.Name));
                typeToken = GetToken(typeof(IntegrityHash));
                sourceToken = IntegrityHash.PrimaryTokenSource.eu();
                // The two tokens are interleaved byte by byte in the order bits 8-15, 0-7, 24-31,
                // 16-23. For example, a typeToken of 0x02000005 contributes 0x00, 0x05, 0x02 and
                // 0x00.
                bytes.Add((byte)(typeToken >> 8));
                bytes.Add((byte)(sourceToken >> 8));
                bytes.Add((byte)typeToken);
                bytes.Add((byte)sourceToken);
                bytes.Add((byte)(typeToken >> 24));
                bytes.Add((byte)(sourceToken >> 24));
                bytes.Add((byte)(typeToken >> 16));
                bytes.Add((byte)(sourceToken >> 16));
                count = bytes.Count;
                value = 0UL;
                // Each byte is added in, then the value is mixed by a left-shift add and a
                // right-shift XOR. The ulong arithmetic wraps silently. Starting from 0 with byte
                // 5, the value becomes 5, then 5242885, then 5244165. Every list entry is zeroed
                // after use.
                for (index = 0; index != count; index++)
                {
                    value += bytes[index];
                    value += value << 20;
                    value ^= value >> 12;
                    bytes[index] = 0;
                }
                // A final three-step avalanche spreads the last bytes across all 64 bits.
                value += value << 6;
                value ^= value >> 22;
                value += value << 30;
                hash = (long)value;
                hash ^= 1966812876388296994L;
                // The stored value lets later calls skip the computation.
                holder.ep(hash);
            }
            result = hash;
        }
        finally
        {
            System.Threading.Monitor.Exit((object)lockTarget);
        }
        return result;
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static bool IsCallerTrusted()
    {
        if (!CheckCallerFrame())
        {
            return false;
        }
        return true;
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static bool CheckCallerFrame()
    {
        // Frame 0 is CheckCallerFrame, 1 is IsCallerTrusted, 2 is ComputeHash and 3 is whoever
        // called ComputeHash. All three methods are marked NoInlining to keep this count stable.
        System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
        System.Diagnostics.StackFrame frame = stackTrace.GetFrame(3);
        System.Reflection.MethodBase method = frame == null ? null : frame.GetMethod();
        System.Type type = (object)method == null ? null : method.DeclaringType;
        if ((object)type == (object)typeof(System.RuntimeMethodHandle))
        {
            return false;
        }
        // The type is null when the stack has fewer than four frames or the method has no
        // declaring type.
        if ((object)type == null)
        {
            return false;
        }
        if ((object)type.Assembly != (object)typeof(IntegrityHash).Assembly)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// The hash depends on metadata tokens of nested types, so adding or reordering types here can
    /// change it, and with it the seed that StringDecryptor derives from it.
    /// </summary>
    private static int GetToken(System.Type type)
    {
        return type.MetadataToken;
    }
    private sealed partial class HashHolder
    {
        private int part1;
        private int part2;
        internal HashHolder()
        {
            ep(0L);
        }
    }
    private sealed class TokenCombiner
    {
        public TokenCombiner()
        {
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int Combine()
        {
            // The result combines the metadata tokens of four nested types, a constant and
            // SecondaryTokenSource.ey() through the p methods, so it also shifts when those tokens
            // change.
            return IntegrityHash.p.er(IntegrityHash.GetToken(typeof(IntegrityHash.TokenCombiner)), IntegrityHash.p.et(IntegrityHash.p.es(IntegrityHash.GetToken(typeof(IntegrityHash.SecondaryTokenSource)), IntegrityHash.GetToken(typeof(IntegrityHash.PrimaryTokenSource))), IntegrityHash.p.et(IntegrityHash.GetToken(typeof(IntegrityHash.TokenMarker)) ^ unchecked(-~-~-~~-~709858706), IntegrityHash.SecondaryTokenSource.ey())));
        }
    }
    private sealed partial class PrimaryTokenSource
    {
        public PrimaryTokenSource()
        {
        }
    }
    private sealed class ReservedMarkerA
    {
        public ReservedMarkerA()
        {
        }
    }
    private sealed class TokenMarker
    {
        public TokenMarker()
        {
        }
    }
    private sealed class ReservedMarkerB
    {
        public ReservedMarkerB()
        {
        }
    }
    private sealed partial class SecondaryTokenSource
    {
        public SecondaryTokenSource()
        {
        }
    }
}
