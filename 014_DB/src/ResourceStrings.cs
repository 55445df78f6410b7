using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

internal static partial class ResourceStrings
{
	private static short sharedKeyLength;
	private static Dictionary<int, string> cache;
	private static BinaryStreamReader reader;
	private static int keySeed;
	private static CallerFlags callerFlags;
	private static byte[] sharedKey;
	private static int callerHash;
	private static byte[] publicKeyToken;
	private static int state;

	/// <summary>
	/// Records how the class was first reached (through reflection, from a frame with no declaring
	/// type, or normally) in callerFlags and callerHash. The first Decode consumes callerHash and
	/// resets it to zero.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	static ResourceStrings()
	{
		int salt = 324603006;
		int offset = -1914336210 + salt;
		cache = new Dictionary<int, string>((salt ^ -1301834188) - offset);
		int skip = 2;
		StackTrace trace = new StackTrace(skip, false);
		skip -= 2;
		StackFrame frame = trace.GetFrame(skip);
		int frameIndex = skip;
		if (frame == null)
		{
			trace = new StackTrace();
			frameIndex = 1;
			frame = trace.GetFrame(frameIndex);
		}
		int hash = ~-~-(-~~-~-~(-1444719248 - salt + offset)) ^ -~-~~-(-~-~~(2066427468 + salt - offset));
		MethodBase method = frame != null ? frame.GetMethod() : null;
		if (frame != null)
		{
			hash ^= ~-(-~~-~-~(1596091183 ^ salt ^ offset));
		}
		Type callerType = method != null ? method.DeclaringType : null;
		// A declaring type of RuntimeMethodHandle means the first touch came through reflection.
		if (callerType == typeof(RuntimeMethodHandle))
		{
			hash ^= -1914335403 + salt - offset + skip;
			callerFlags |= CallerFlags.Reflection;
		}
		else if (callerType == null)
		{
			if (IsTrustedCaller(trace, frameIndex))
			{
				hash ^= -~-~~-(-~-~~(1301821132 ^ salt ^ offset)) - skip;
				callerFlags |= CallerFlags.Trusted;
			}
			else
			{
				callerFlags |= CallerFlags.Unverified;
				hash ^= -~-~-~~-~(salt + -1914373255 - offset);
			}
		}
		else
		{
			callerFlags |= CallerFlags.Trusted;
			hash ^= -~-~~-(-~~-~(1914324782 - salt ^ offset)) - skip;
		}
		callerHash = hash + callerHash;
	}

	/// <summary>
	/// All decoding runs inside this lock, because Decode reads and replaces the shared reader, key
	/// and seed fields.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static string GetString(int id)
	{
		lock (cache)
		{
			string value;
			if (cache.TryGetValue(id, out value))
			{
				return value;
			}
			return Decode(id, true);
		}
	}

	/// <summary>
	/// Entries are found by position, derived from the id and the seed. The loop only repeats when
	/// an entry redirects to another id.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	private static string Decode(int id, bool intern)
	{
		int salt = 667514884;
		int mask = -1122634059 ^ salt;
		bool redirected = false;
		string result;
		while (true)
		{
			// After a redirect the target id may already be cached, which saves reading the stream
			// again.
			if (redirected && cache.TryGetValue(id, out result))
			{
				return result;
			}

			int seed;
			// The resource stream, key header and seed are read once and reused by later calls
			// until the reader is released below.
			if (reader == null)
			{
				Assembly executing = Assembly.GetExecutingAssembly();
				state |= 1932241199 + salt - mask;
				StringBuilder resourceName = new StringBuilder();
				int pair = -492362052 - salt ^ mask;
				resourceName.Append((char)pair).Append((char)(pair >> 16));
				pair = (-1561401005 ^ salt) + mask;
				resourceName.Append((char)(pair >> 16)).Append((char)pair);
				pair = -1826801999 + salt - mask;
				resourceName.Append((char)(pair >> 16)).Append((char)pair);
				pair = -1393161894 - salt + mask;
				resourceName.Append((char)(pair >> 16)).Append((char)pair);
				pair = -1827981651 + salt ^ mask;
				resourceName.Append((char)(pair >> 16)).Append((char)pair);
				Stream resource = executing.GetManifestResourceStream(resourceName.ToString());

				int skip = 2;
				StackTrace trace = new StackTrace(skip, false);
				state ^= (-1122639885 ^ salt) - mask | skip;
				skip -= 2;
				StackFrame frame = trace.GetFrame(skip);
				int frameIndex = skip;
				if (frame == null)
				{
					trace = new StackTrace();
					frameIndex = 1;
					frame = trace.GetFrame(frameIndex);
				}
				MethodBase method = frame != null ? frame.GetMethod() : null;
				state ^= skip + (salt + 1930630701 ^ mask);
				Type callerType = method != null ? method.DeclaringType : null;
				if (frame == null)
				{
					state ^= -1930411514 - salt + mask;
				}
				bool suspicious = callerType == typeof(RuntimeMethodHandle);
				state ^= (-1122633899 ^ salt) - mask;
				if (!suspicious)
				{
					suspicious = callerType == null;
					if (suspicious)
					{
						if (IsTrustedCaller(trace, frameIndex))
						{
							suspicious = false;
						}
						else
						{
							state ^= -1029091802 - salt ^ mask;
						}
					}
				}
				if (suspicious == (trace != null))
				{
					state = 32 ^ state;
				}
				state ^= (salt ^ -1122643949) - mask | skip + 1;

				reader = new BinaryStreamReader(resource);
				// A zero length means there is no shared key. Each entry then carries its own key,
				// of the length read next, or of a length stored per entry when that value is -1.
				short keyLength = (short)(reader.ReadInt16() ^ (short)(-~~-(-~-~~(-1930640842 - salt + mask))));
				if (keyLength == 0)
				{
					sharedKeyLength = (short)(reader.ReadInt16() ^ (short)(-~-~-~~-~(salt + 1930613479 - mask)));
				}
				else
				{
					sharedKey = reader.ReadBytes(keyLength);
				}
				// An empty token is stored as null, so the masking step below only has to test for
				// null.
				publicKeyToken = GetPublicKeyToken(GetAssemblyName(executing));

				seed = callerHash;
				callerHash = 0;
				seed ^= -426213283 - salt ^ mask;
				long licenseKey = LicenseKeyProvider.GetLicenseKey();
				seed ^= (int)(uint)licenseKey;
				seed ^= -1996730717 + salt - mask;
				seed ^= (-1431953694 ^ salt) + mask;
				int mixed = seed * (salt + 1930633752 ^ mask) % ((-1152736102 ^ salt) - mask);
				int accumulator = 0;
				int checksum = mixed + (973193041 + salt ^ mask) ^ 1504314659 - salt + mask;
				// Folds a fixed sequence into checksum. The result is added to the seed, so the
				// derived seed depends on every step of this loop.
				ISequence<int> sequence = new Sequences.SequenceIterator(salt + 1930630827 - mask) { Count = checksum };
				ITypedCursor<int> cursor = sequence.GetEnumerator();
				try
				{
					while (cursor.MoveNext())
					{
						int item = cursor.Current;
						checksum ^= item - accumulator;
						accumulator += checksum >> 1;
					}
				}
				finally
				{
					if (cursor != null)
					{
						cursor.Dispose();
					}
				}
				seed ^= (1122443909 ^ salt) + mask + ~-~-~-(-~~-~(1930630519 + salt - mask));
				seed ^= -~-~~-(-~~((-688292087 ^ salt) + mask));
				seed += checksum;
				state = state & -760871385 - salt - mask ^ 1029313487 + salt + mask;
				keySeed = seed;
				if ((callerFlags & CallerFlags.Trusted) == 0)
				{
					state = 1930674791 + salt - mask;
				}
			}
			else
			{
				seed = keySeed;
			}

			// In this state a fixed three-character marker is returned instead of the stored text.
			if (state == -1930586867 - salt + mask)
			{
				char[] marker = new char[3];
				marker[0] = (char)(1930630885 + salt ^ mask);
				marker[1] = '0';
				marker[2] = (char)((1122634147 ^ salt) + mask);
				return new string(marker);
			}

			int position = id ^ (salt + 607774099 ^ mask) ^ seed;
			position ^= 1057874307 - salt - mask;
			reader.BaseStream.Position = position;

			byte[] key;
			if (sharedKey != null)
			{
				key = sharedKey;
			}
			else
			{
				short entryKeyLength;
				if (sharedKeyLength == -1)
				{
					// A per-entry length is itself masked with the entry position, so the same
					// bytes read differently at another offset.
					entryKeyLength = (short)(reader.ReadInt16() ^ (-1122643973 ^ salt ^ mask) ^ position);
				}
				else
				{
					entryKeyLength = sharedKeyLength;
				}
				if (entryKeyLength == 0)
				{
					key = null;
				}
				else
				{
					key = reader.ReadBytes(entryKeyLength);
					for (int index = 0; index != key.Length; index++)
					{
						// Each key byte is XORed with one byte of keySeed, cycling through bytes 0
						// to 3. For example, index 5 uses bits 8 to 15.
						key[index] ^= (byte)(keySeed >> ((3 & index) << 3));
					}
				}
			}

			int header = reader.ReadInt32() ^ position ^ -~-~-~~-~-~(-1668513196 - salt - mask) ^ seed;
			// A redirect entry holds a 4-byte id in place of text. The loop continues with that id
			// and sets redirected so the cache is checked first.
			if (header == 1029306697 + salt + mask)
			{
				byte[] target = reader.ReadBytes(4);
				id = (salt ^ -415274218) - mask ^ seed;
				id = (target[2] | target[3] << 16 | target[0] << 8 | target[1] << 24) ^ -id;
				redirected = true;
				continue;
			}

			// The high bits of the header are flags for ASCII, compressed and not cached. The
			// remaining bits, kept by the mask below, are the data length.
			bool ascii = (header & (1118176949 - salt ^ mask)) != 0;
			bool compressed = (header & (-1659504971 ^ salt) - mask) != 0;
			bool noCache = (header & salt + 2103048523 + mask) != 0;
			header &= (salt ^ -1927940428) - mask;
			int dataLength = header;

			byte[] data = reader.ReadBytes(dataLength);
			byte keyByte = key[1];
			int count = data.Length;
			// previous starts from the length and key, then follows the encrypted bytes. Each
			// output byte therefore depends on the stored byte before it, not the decoded one.
			byte previous = (byte)(11 + count ^ 7 + keyByte);
			uint generator = (key[0] | (uint)key[2] << 8) + ((uint)previous << 3);
			ushort keystream = 0;
			for (int index = 0; index < count; index++)
			{
				// One generator step gives 16 bits. The low byte is used on even indexes and the
				// high byte on odd indexes.
				if ((1 & index) == 0)
				{
					generator = generator * (uint)(salt + 1930843464 ^ mask) + (uint)(-1928099818 - salt + mask);
					keystream = (ushort)(generator >> 16);
				}
				byte low = (byte)keystream;
				keystream >>= 8;
				byte current = data[index];
				data[index] = (byte)(current ^ keyByte ^ previous + 3 ^ low);
				previous = current;
			}

			// Masks with the assembly public key token, rotated left by 3 bits and cycling every 8
			// bytes.
			if ((publicKeyToken != null) != (state != 1932238643 + salt - mask))
			{
				for (int index = 0; index < dataLength; index++)
				{
					byte tokenByte = publicKeyToken[index & 7];
					tokenByte = (byte)(tokenByte << 3 | tokenByte >> 5);
					data[index] = (byte)(data[index] ^ tokenByte);
				}
			}

			int check = state - 12;
			int size;
			byte[] plain;
			if (!compressed)
			{
				size = dataLength;
				plain = data;
			}
			else
			{
				// The decompressed size is stored in the first 4 bytes in byte order 1, 0, 3, 2
				// (most significant first). Compressed data starts after them.
				size = data[2] | data[0] << 16 | data[3] << 8 | data[1] << 24;
				plain = new byte[size];
				Decompress(data, 4, plain);
			}

			// ASCII entries store one byte per character. All other entries are UTF-16 little
			// endian.
			if (ascii && check == (salt ^ 1123189197) + mask)
			{
				char[] chars = new char[size];
				for (int index = 0; index < size; index++)
				{
					chars[index] = (char)plain[index];
				}
				result = new string(chars);
			}
			else
			{
				result = Encoding.Unicode.GetString(plain, 0, plain.Length);
			}

			check += -1029306572 - salt - mask + (check & 3) << 5;
			// If the check value does not match, the text is replaced by a number formatted with a
			// one-character format string.
			if (check != salt + 1030918629 + mask)
			{
				int fallback = id + dataLength ^ (-1029948211 - salt ^ mask) ^ check & (-1122636870 ^ salt) - mask;
				StringBuilder format = new StringBuilder();
				int formatChar = salt + 1029306787 + mask;
				format.Append((char)(byte)formatChar);
				result = fallback.ToString(format.ToString());
			}

			// Entries flagged as not cached are decoded again on every request.
			if (!noCache && intern)
			{
				result = string.Intern(result);
				cache[id] = result;
				// Once the cache holds the set number of entries, the stream and keys are
				// released. A later miss reopens the resource and derives the seed again.
				if (cache.Count == (-1029306573 - salt ^ mask))
				{
					reader.Close();
					reader = null;
					sharedKey = null;
					publicKeyToken = null;
				}
			}
			return result;
		}
	}

	private static AssemblyName GetAssemblyName(Assembly assembly)
	{
		try
		{
			return assembly.GetName();
		}
		catch
		{
			return new AssemblyName(assembly.FullName);
		}
	}

	private static byte[] GetPublicKeyToken(AssemblyName name)
	{
		byte[] token = name.GetPublicKeyToken();
		if (token != null && token.Length == 0)
		{
			token = null;
		}
		return token;
	}

	/// <summary>
	/// Returns true if the frame above index belongs to an assembly whose 8-byte token has the
	/// given first and last bytes. Otherwise it walks up the stack and returns true if any frame
	/// belongs to this assembly.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	private static bool IsTrustedCaller(StackTrace trace, int index)
	{
		StackFrame frame = trace.GetFrame(++index);
		Assembly assembly = frame?.GetMethod()?.DeclaringType?.Assembly;
		if (assembly != null)
		{
			byte[] token = GetPublicKeyToken(GetAssemblyName(assembly));
			if (token != null && token.Length == 8 && token[0] == 183 && token[7] == 137)
			{
				return true;
			}
		}
		while (true)
		{
			frame = trace.GetFrame(++index);
			if (frame == null)
			{
				return false;
			}
			assembly = frame.GetMethod()?.DeclaringType?.Assembly;
			if (assembly != null && assembly == typeof(ResourceStrings).Assembly)
			{
				return true;
			}
		}
	}

	/// <summary>
	/// Back-reference decompressor. A flag byte precedes each group of 8 tokens; a set bit marks a
	/// 2-byte reference, a clear bit a literal byte. For example, the bytes 0x0C 0x05 give run
	/// 3+3=6 and distance 5. Runs are 3 to 66 bytes and distances at most 1023.
	/// </summary>
	private static void Decompress(byte[] source, int offset, byte[] target)
	{
		int written = 0;
		int flags = 0;
		int bit = 128;
		int total = target.Length;
		while (written < total)
		{
			if ((bit <<= 1) == 256)
			{
				bit = 1;
				flags = source[offset++];
			}
			if ((flags & bit) != 0)
			{
				int run = (source[offset] >> 2) + 3;
				int distance = (source[offset] << 8 | source[offset + 1]) & 1023;
				offset += 2;
				int from = written - distance;
				// A reference before the start of the output stops decoding, and the rest of
				// target stays zero.
				if (from < 0)
				{
					return;
				}
				// Copying byte by byte lets a run overlap the bytes it is producing.
				while (--run >= 0 && written < total)
				{
					target[written++] = target[from++];
				}
			}
			else
			{
				target[written++] = source[offset++];
			}
		}
	}

	private sealed class BinaryStreamReader
	{
		private Stream stream;
		private byte[] buffer;

		public BinaryStreamReader(Stream stream)
		{
			this.stream = stream;
			buffer = new byte[4];
		}

		public Stream BaseStream
		{
			get { return stream; }
		}

		/// <summary>
		/// Values are read little endian.
		/// </summary>
		public short ReadInt16()
		{
			Fill(2);
			return (short)(buffer[0] | buffer[1] << 8);
		}

		public int ReadInt32()
		{
			Fill(4);
			return buffer[0] | buffer[1] << 8 | buffer[2] << 16 | buffer[3] << 24;
		}

		private void ThrowEndOfStream()
		{
			throw new EndOfStreamException();
		}

		private void Fill(int count)
		{
			int offset = 0;
			int read;
			if (count == 1)
			{
				read = stream.ReadByte();
				if (read == -1)
				{
					ThrowEndOfStream();
				}
				buffer[0] = (byte)read;
				return;
			}
			do
			{
				read = stream.Read(buffer, offset, count - offset);
				if (read == 0)
				{
					ThrowEndOfStream();
				}
				offset += read;
			}
			while (offset < count);
		}

		public void Close()
		{
			Stream current = stream;
			stream = null;
			if (current != null)
			{
				current.Close();
			}
			buffer = null;
		}

		/// <summary>
		/// Returns a shorter array at end of stream instead of throwing. ReadInt16 and ReadInt32
		/// throw EndOfStreamException instead.
		/// </summary>
		public byte[] ReadBytes(int count)
		{
			if (count < 0)
			{
				throw new ArgumentOutOfRangeException();
			}
			byte[] result = new byte[count];
			int total = 0;
			do
			{
				int read = stream.Read(result, total, count);
				if (read == 0)
				{
					break;
				}
				total += read;
				count -= read;
			}
			while (count > 0);
			if (total != result.Length)
			{
				byte[] copy = new byte[total];
				Buffer.BlockCopy(result, 0, copy, 0, total);
				result = copy;
			}
			return result;
		}
	}
}
