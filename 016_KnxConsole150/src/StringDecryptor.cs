internal static partial class StringDecryptor
{
    /// <summary>
    /// These are flags: the static constructor ORs one of them into callerFlags, and Decrypt later
    /// tests callerFlags against a computed mask.
    /// </summary>
    [System.Flags]
    private enum CallerKind
    {
        Unverified = 1,
        Reflection = 4,
        Trusted = 16
    }

    /// <summary>
    /// storedKeyLength is read only when no shared key exists. A value of -1 makes Decrypt read a
    /// separate length before each entry.
    /// </summary>
    private static short storedKeyLength;
    /// <summary>
    /// The cache maps ids to decrypted strings and doubles as the lock object in Get. Nothing shown
    /// ever replaces it.
    /// </summary>
    private static System.Collections.Generic.Dictionary<int, string> cache;
    /// <summary>
    /// The reader stays null until the first decryption and is set back to null once the cache
    /// reaches a fixed size, which forces a fresh setup on the next miss.
    /// </summary>
    private static ResourceReader reader;
    private static int decryptionSeed;
    private static CallerKind callerFlags;
    private static byte[] sharedKey;
    /// <summary>
    /// Consumed and cleared to zero by the first setup in Decrypt.
    /// </summary>
    private static int constructorSalt;
    private static byte[] publicKeyToken;
    private static int state;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    static StringDecryptor()
    {
        int salt;
        int mask1 = -518710146;
        int mask2 = 395321971 - mask1;
        cache = new System.Collections.Generic.Dictionary<int, string>(1432741863 + mask1 ^ mask2);
        int frameIndex = 2;
        System.Diagnostics.StackFrame frame;
        // StackTrace(2, false) skips two frames, so GetFrame(0) returns the first frame after
        // them. If that frame is null, a full trace is taken and frame 1 is used instead.
        System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace(frameIndex, false);
        frameIndex -= 2;
        frame = stackTrace.GetFrame(frameIndex);
        int callerIndex = frameIndex;
        if (frame == null)
        {
            stackTrace = new System.Diagnostics.StackTrace();
            callerIndex = 1;
            frame = stackTrace.GetFrame(callerIndex);
        }
        salt = -~~-(-~-~~((mask1 ^ 1035245772) + mask2)) ^ -~~-(-~~-(-~~(81118351 - mask1 - mask2)));
        System.Type callerType;
        System.Reflection.MethodBase callerMethod = frame == null ? null : frame.GetMethod();
        if (frame != null)
        {
            salt ^= ~-(-~~-~-~(-97919606 + mask1 ^ mask2));
        }
        callerType = (object)callerMethod == null ? null : callerMethod.DeclaringType;
        // Three outcomes are possible: a RuntimeMethodHandle frame sets Reflection; a missing type
        // lets IsTrustedCaller choose between Trusted and Unverified; any other type sets Trusted.
        // Each branch XORs a different value into salt.
        if ((object)callerType == (object)typeof(System.RuntimeMethodHandle))
        {
            salt ^= -1432741456 - mask1 + mask2 + frameIndex;
            callerFlags |= CallerKind.Reflection;
        }
        else if ((object)callerType == null)
        {
            if (IsTrustedCaller(stackTrace, callerIndex))
            {
                salt ^= -~~-~-~-~((-680545168 ^ mask1) - mask2) - frameIndex;
                callerFlags = CallerKind.Trusted | callerFlags;
            }
            else
            {
                callerFlags |= CallerKind.Unverified;
                salt ^= -~~-(-~-~~(-1432779308 - mask1 + mask2));
            }
        }
        else
        {
            callerFlags = CallerKind.Trusted | callerFlags;
            salt ^= -~-~~-(-~-~~(mask1 ^ 680639381 ^ mask2)) - frameIndex;
        }
        // constructorSalt is still zero here, since static fields start at zero, so this
        // effectively stores salt.
        constructorSalt = salt + constructorSalt;
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static string Get(int id)
    {
        // Both the cache lookup and Decrypt's cache writes run under this lock.
        System.Collections.Generic.Dictionary<int, string> lockTarget = cache;
        System.Threading.Monitor.Enter((object)lockTarget);
        try
        {
            string cached;
            if (cache.TryGetValue(id, out cached))
            {
                return cached;
            }
            return Decrypt(id, true);
        }
        finally
        {
            System.Threading.Monitor.Exit((object)lockTarget);
        }
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static string Decrypt(int id, bool cacheResult)
    {
        int mask1 = -897390424;
        int mask2 = 998206673 - mask1;
        int charPair, seed;
        System.Text.StringBuilder builder;
        int header;
        string result = null;
        // The loop repeats only when an entry redirects to another id that is not yet cached.
        // Every other path returns.
        while (true)
        {
            int skipFrames;
            byte[] data;
            int check, index, byteIndex, position;
            byte[] output, key;
            System.Diagnostics.StackTrace stackTrace;
            int mix;
            bool suspicious;
            System.Diagnostics.StackFrame frame;
            int keyIndex, charIndex, outputLength;
            w<int> enumerator;
            byte[] encrypted;
            ushort keystream;
            byte tokenByte;
            char[] fallback;
            byte[] redirect;
            int shift;
            byte previous;
            uint generator;
            int callerIndex;
            byte[] keyBytes;
            short keyLength;
            System.Type callerType;
            System.Reflection.MethodBase callerMethod;
            System.Reflection.Assembly executingAssembly;
            short sharedKeyLength;
            int encryptedLength;
            byte cipherByte;
            System.Reflection.Assembly assembly;
            char[] asciiChars;
            byte keyByte;
            bool compressed;
            int sequenceResult, combinedSeed;
            long integrityHash;
            int sequenceValue;
            byte streamByte;
            System.Reflection.AssemblyName assemblyName;
            System.IO.Stream resourceStream;
            bool skipCache, isAscii;
            // The one-time setup runs on the first miss, and again after the reader has been
            // released.
            if (reader == null)
            {
                executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                assembly = System.Reflection.Assembly.GetCallingAssembly();
                state |= (1168041713 ^ mask1) + mask2;
                System.Reflection.Assembly resourceAssembly = executingAssembly;
                // The resource name is assembled at runtime from UTF-16 pairs packed into ints.
                // Each int supplies two characters, low half first at two places and high half
                // first elsewhere.
                builder = new System.Text.StringBuilder();
                charPair = 461475030 - mask1 ^ mask2;
                builder.Append((char)charPair).Append((char)(charPair >> 16));
                charPair = -964510845 + mask1 - mask2;
                builder.Append((char)(charPair >> 16)).Append((char)charPair);
                charPair = mask1 ^ -1703392127 ^ mask2;
                builder.Append((char)(charPair >> 16)).Append((char)charPair);
                charPair = 2039252104 - mask1 + mask2;
                builder.Append((char)(charPair >> 16)).Append((char)charPair);
                charPair = mask1 + -2039366781 ^ mask2;
                builder.Append((char)(charPair >> 16)).Append((char)charPair);
                charPair = 1535151323 - mask1 - mask2;
                builder.Append((char)(charPair >> 16)).Append((char)charPair);
                charPair = (mask1 ^ 1703375689) + mask2;
                builder.Append((char)charPair).Append((char)(charPair >> 16));
                resourceStream = resourceAssembly.GetManifestResourceStream(builder.ToString());
                // This repeats the static constructor's frame inspection but XORs the outcomes
                // into state instead of callerFlags.
                skipFrames = 2;
                stackTrace = new System.Diagnostics.StackTrace(skipFrames, false);
                state ^= 998213143 - mask1 - mask2 | skipFrames;
                skipFrames -= 2;
                frame = stackTrace.GetFrame(skipFrames);
                callerIndex = skipFrames;
                if (frame == null)
                {
                    stackTrace = new System.Diagnostics.StackTrace();
                    callerIndex = 1;
                    frame = stackTrace.GetFrame(callerIndex);
                }
                callerMethod = frame != null ? frame.GetMethod() : null;
                state ^= skipFrames + (mask1 + -998206545 + mask2);
                callerType = (object)callerMethod != null ? callerMethod.DeclaringType : null;
                if (frame == null)
                {
                    state ^= 998425922 - mask1 ^ mask2;
                }
                suspicious = (object)callerType == (object)typeof(System.RuntimeMethodHandle);
                state ^= (mask1 ^ 1166120159) + mask2;
                if (!suspicious)
                {
                    suspicious = (object)callerType == null;
                    if (suspicious)
                    {
                        if (IsTrustedCaller(stackTrace, callerIndex))
                        {
                            suspicious = false;
                        }
                        else
                        {
                            state ^= 998425956 - mask1 - mask2;
                        }
                    }
                }
                // stackTrace is never null at this point, so bit 32 of state is toggled exactly
                // when suspicious is true.
                if (suspicious == (stackTrace != null))
                {
                    state ^= 32;
                }
                state ^= (mask1 ^ 1166114197) + mask2 | skipFrames + 1;
                reader = new ResourceReader(resourceStream);
                // A non-zero first value is the length of one shared key, read immediately. Zero
                // means a second value supplies storedKeyLength.
                sharedKeyLength = (short)(reader.vs() ^ (short)(-~-~-~~-~(mask1 + -1502001253 - mask2)));
                if (sharedKeyLength == 0)
                {
                    storedKeyLength = (short)(reader.vs() ^ (short)(-~-~-~-~~-~((1166109171 ^ mask1) + mask2)));
                }
                else
                {
                    sharedKey = reader.vv((int)sharedKeyLength);
                }
                assembly = executingAssembly;
                assemblyName = GetAssemblyName(assembly);
                publicKeyToken = GetPublicKeyToken(assemblyName);
                seed = constructorSalt;
                constructorSalt = 0;
                seed ^= 1603466169 - mask1 - mask2;
                // Only the low 32 bits of the hash enter the seed. ComputeHash returns 0 when its
                // caller checks fail, which gives a different seed and therefore different stream
                // positions later.
                integrityHash = IntegrityHash.ComputeHash();
                seed ^= (int)integrityHash;
                seed ^= -1701655753 + mask1 ^ mask2;
                seed ^= -2116920810 - mask1 + mask2;
                combinedSeed = seed;
                int seedCopy = combinedSeed;
                int mixSeed;
                // int multiplication wraps, and % keeps the sign of the dividend, so the product
                // can be negative.
                int product = seedCopy * (-1166116820 ^ mask1 ^ mask2) % (-1474238098 + mask1 - mask2);
                shift = 0;
                mix = product + ((mask1 ^ 1083825427) + mask2) ^ (-2033940319 - mask1 ^ mask2);
                mixSeed = mix;
                // The iterator is seeded with mixSeed, and each value it yields is folded into mix
                // and shift. The finally block always makes the enumerator's final call, even if
                // enumeration throws.
                enumerator = ((l<int>)new KeySequence.Iterator((-1166119793 ^ mask1) - mask2) { seedArgument = mixSeed }).GetEnumerator();
                try
                {
                    while (((k)enumerator).__n3fad23e913cca1d85aa0b165())
                    {
                        sequenceValue = enumerator.__n3fad23e913cca1d85aa0b165();
                        mix ^= sequenceValue - shift;
                        shift += mix >> 1;
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        enumerator.__n02e654b5666da4d761f516de();
                    }
                }
                seed ^= 1502694833 - mask1 + mask2 + ~-~-(-~~-~(mask1 ^ 1166119498 ^ mask2));
                sequenceResult = mix;
                seed ^= ~-~-(-~-~~-~(-1810301933 - mask1 + mask2));
                seed += sequenceResult;
                // Stored so that later calls take the else branch and skip the setup.
                decryptionSeed = seed;
                state = state & (-1266642253 + mask1 ^ mask2) ^ (-1166117371 ^ mask1) - mask2;
                // If callerFlags lacks the bits in the computed mask, state is forced to a fixed
                // value.
                if (((int)callerFlags & -~-~-~~-~(mask1 + -998206688 + mask2)) == 0)
                {
                    state = 998185019 - mask1 ^ mask2;
                }
            }
            else
            {
                seed = decryptionSeed;
            }
            // This branch returns a fixed three-character string without reading the stream, and
            // that string is not cached.
            if (state == -1501935813 + mask1 - mask2)
            {
                fallback = new char[3];
                fallback[0] = (char)(998206745 - mask1 ^ mask2);
                fallback[1] = '0';
                fallback[2] = (char)((1166120071 ^ mask1) + mask2);
                result = new string(fallback);
                return result;
            }
            // The stream position comes from the id XORed with constants and the seed, so a
            // different seed reads a different position.
            position = id ^ (-1647295858 + mask1 ^ mask2) ^ seed;
            position ^= -705806515 - mask1 + mask2;
            reader.ei().Position = (long)position;
            if (sharedKey != null)
            {
                key = sharedKey;
            }
            else
            {
                if (storedKeyLength == -1)
                {
                    // With storedKeyLength at -1, each entry stores its own key length, XORed with
                    // constants and its position.
                    keyLength = (short)(reader.vs() ^ (mask1 ^ -1166128199) - mask2 ^ position);
                }
                else
                {
                    keyLength = storedKeyLength;
                }
                if (keyLength == 0)
                {
                    key = null;
                }
                else
                {
                    key = reader.vv((int)keyLength);
                    for (keyIndex = 0; keyIndex != key.Length; keyIndex++)
                    {
                        // Key bytes cycle through the four bytes of decryptionSeed, lowest first.
                        // For example, keyIndex 5 gives (3 & 5) << 3 = 8, so it uses bits 8-15.
                        key[keyIndex] ^= (byte)(decryptionSeed >> ((3 & keyIndex) << 3));
                    }
                }
            }
            header = reader.vt() ^ position ^ -~~-~-(-~~-~(-1491794361 + mask1 + mask2)) ^ seed;
            // A header equal to this marker means the entry holds only a reference to another id.
            if (header == (mask1 ^ 1166119807 ^ mask2))
            {
                redirect = reader.vv(4);
                id = mask1 + -504618987 + mask2 ^ seed;
                // The four bytes are assembled as byte 2 in bits 0-7, byte 0 in bits 8-15, byte 3
                // in bits 16-23 and byte 1 in bits 24-31, then XORed with the negated seed value.
                // A cache hit returns immediately; otherwise the loop decrypts the target id, and
                // its result is cached under that target id.
                id = (redirect[2] | redirect[3] << 16 | redirect[0] << 8 | redirect[1] << 24) ^ -id;
                if (cache.TryGetValue(id, out result))
                {
                    return result;
                }
                continue;
            }
            // Three header bits mark ASCII, compressed and no-cache entries. The remaining bits
            // give the payload length in bytes.
            isAscii = (header & (981363841 ^ mask1) - mask2) != 0;
            compressed = (header & (-2038850687 + mask1 ^ mask2)) != 0;
            skipCache = (header & (92377983 ^ mask1) + mask2) != 0;
            header &= 1233544318 - mask1 ^ mask2;
            byte[] keyCopy = key;
            encrypted = reader.vv(header);
            keyBytes = keyCopy;
            keyByte = keyBytes[1];
            encryptedLength = encrypted.Length;
            // The starting feedback byte depends on the length and key[1]. For example, a length
            // of 10 with key[1] = 0 gives 21 ^ 7 = 18.
            previous = (byte)(11 + encryptedLength ^ keyByte + 7);
            generator = (keyBytes[0] | (uint)keyBytes[2] << 8) + ((uint)previous << 3);
            keystream = 0;
            index = 0;
            while (index < encryptedLength)
            {
                if ((index & 1) == 0)
                {
                    // A 32-bit linear congruential step that wraps silently. Its upper 16 bits
                    // supply keystream bytes for two positions, low byte first.
                    generator = generator * (uint)((-1166204786 ^ mask1) - mask2) + (uint)(995951506 - mask1 ^ mask2);
                    keystream = (ushort)(generator >> 16);
                }
                streamByte = (byte)keystream;
                keystream >>= 8;
                cipherByte = encrypted[index];
                // + binds tighter than ^, so each byte is XORed with key[1], with 3 plus the
                // previous ciphertext byte, and with a keystream byte. The saved ciphertext byte
                // becomes the next feedback, and decryption happens in place.
                encrypted[index] = (byte)(cipherByte ^ keyByte ^ 3 + previous ^ streamByte);
                index++;
                previous = cipherByte;
            }
            data = encrypted;
            // The != operators group from the left. The XOR applies when a token exists and state
            // equals the value, or when no token exists and state differs.
            if (publicKeyToken != null != !(state == -996598859 + mask1 + mask2))
            {
                for (byteIndex = 0; byteIndex < header; byteIndex = 1 + byteIndex)
                {
                    tokenByte = publicKeyToken[7 & byteIndex];
                    // This rotates the byte left by 3. For example, 0x81 becomes 0x0C. Token bytes
                    // repeat every 8 positions.
                    tokenByte = (byte)(tokenByte << 3 | tokenByte >> 5);
                    data[byteIndex] = (byte)(data[byteIndex] ^ tokenByte);
                }
            }
            // check gates the ASCII path and the final comparison below.
            check = state - 12;
            if (!compressed)
            {
                output = data;
                outputLength = header;
            }
            else
            {
                // The first four bytes give the decompressed length: byte 2 in bits 0-7, byte 3 in
                // bits 8-15, byte 0 in bits 16-23 and byte 1 in bits 24-31. The compressed data
                // starts at offset 4.
                outputLength = data[2] | data[0] << 16 | data[3] << 8 | data[1] << 24;
                output = new byte[outputLength];
                Decompress(data, 4, output);
            }
            // The ASCII path widens each byte to a char. Otherwise the whole output is read as
            // UTF-16 little-endian.
            if (isAscii && check == (996603131 - mask1 ^ mask2))
            {
                asciiChars = new char[outputLength];
                for (charIndex = 0; charIndex < outputLength; charIndex = 1 + charIndex)
                {
                    asciiChars[charIndex] = (char)output[charIndex];
                }
                result = new string(asciiChars);
            }
            else
            {
                result = System.Text.Encoding.Unicode.GetString(output, 0, output.Length);
            }
            check += (mask1 ^ 1166120190) + mask2 + (3 & check) << 5;
            // If check does not match, the result is replaced by a number derived from the id and
            // header, formatted with a one-character format string.
            if (check != (996607323 - mask1 ^ mask2))
            {
                int formatted = id + header ^ (mask1 ^ 1167273703) + mask2 ^ check & 998207966 - mask1 - mask2;
                builder = new System.Text.StringBuilder();
                charPair = -1501979703 + mask1 ^ mask2;
                builder.Append((char)(byte)charPair);
                result = formatted.ToString(builder.ToString());
            }
            // The single & evaluates both operands. Cached strings are interned first.
            if (!skipCache & cacheResult)
            {
                result = string.Intern(result);
                cache[id] = result;
                // Once the cache holds a fixed number of entries, the reader and both keys are
                // released. A later miss then repeats the setup.
                if (cache.Count == 1501980175 - mask1 + mask2)
                {
                    reader.ej();
                    reader = null;
                    sharedKey = null;
                    publicKeyToken = null;
                }
            }
            return result;
        }
    }
    private static System.Reflection.AssemblyName GetAssemblyName(System.Reflection.Assembly assembly)
    {
        try
        {
            return assembly.GetName();
        }
        catch
        {
            return new System.Reflection.AssemblyName(assembly.FullName);
        }
    }
    private static byte[] GetPublicKeyToken(System.Reflection.AssemblyName assemblyName)
    {
        byte[] token = assemblyName.GetPublicKeyToken();
        if (token != null && token.Length == 0)
        {
            token = null;
        }
        return token;
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static bool IsTrustedCaller(System.Diagnostics.StackTrace stackTrace, int frameIndex)
    {
        // The frame after frameIndex is tested first and passes if its assembly's token has eight
        // bytes with fixed first and last values. After that, any later frame from this assembly
        // passes, and running past the last frame fails.
        System.Diagnostics.StackFrame frame = stackTrace.GetFrame(frameIndex = frameIndex + 1);
        System.Reflection.Assembly assembly = frame != null ? frame.GetMethod()?.DeclaringType?.Assembly : null;
        if ((object)assembly != null)
        {
            System.Reflection.AssemblyName assemblyName = GetAssemblyName(assembly);
            byte[] token = GetPublicKeyToken(assemblyName);
            if (token != null && token.Length == 8 && token[0] == 183 && token[7] == 137)
            {
                return true;
            }
        }
        while (true)
        {
            frame = stackTrace.GetFrame(frameIndex = frameIndex + 1);
            if (frame == null)
            {
                return false;
            }
            assembly = frame.GetMethod()?.DeclaringType?.Assembly;
            if ((object)assembly != null && (object)assembly == (object)typeof(StringDecryptor).Assembly)
            {
                return true;
            }
        }
    }
    private static void Decompress(byte[] source, int sourceIndex, byte[] output)
    {
        int outputIndex = 0;
        int flagMask, copyIndex;
        int flags = 0;
        flagMask = 128;
        int outputLength = output.Length;
        // Flag bits are read least-significant first: flagMask starts at 128, so the first shift
        // reaches 256 and loads a new flag byte every eight items.
        while (outputIndex < outputLength)
        {
            if ((flagMask = flagMask << 1) == 256)
            {
                flagMask = 1;
                flags = source[sourceIndex++];
            }
            if ((flags & flagMask) != 0)
            {
                // A set bit means a two-byte match, where count is the top six bits plus 3 and
                // distance is the low ten bits. For example, 0x08 0x05 gives a count of 5 and a
                // distance of 5.
                int count = (source[sourceIndex] >> 2) + 3;
                int distance = (source[sourceIndex] << 8 | source[sourceIndex + 1]) & 1023;
                sourceIndex += 2;
                copyIndex = outputIndex - distance;
                // A distance reaching before the start of the output stops decoding, leaving the
                // rest of the output at zero.
                if (copyIndex < 0)
                {
                    return;
                }
                // Copying byte by byte lets a match overlap its own output and repeat recent
                // bytes, and it never writes past the output length.
                while ((count = count - 1) >= 0 && outputIndex < outputLength)
                {
                    output[outputIndex++] = output[copyIndex++];
                }
            }
            else
            {
                // A clear bit copies one literal byte.
                output[outputIndex++] = source[sourceIndex++];
            }
        }
    }
    private sealed partial class ResourceReader
    {
        private System.IO.Stream stream;
        private byte[] buffer;
        public ResourceReader(System.IO.Stream stream)
        {
            // The reader keeps the resource stream and allocates a four-byte buffer once per
            // instance.
            this.stream = stream;
            buffer = new byte[4];
        }
    }
}
