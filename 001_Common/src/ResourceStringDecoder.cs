/*
 * Returns strings by integer token, reading them from an embedded manifest resource and caching
 * them in Heap. DecodeString answers from the cache and otherwise calls ForceGetString. On first
 * use, ForceGetString opens the resource through ResourceStreamReader, reads its key header and
 * derives a stored offset. For each token it seeks to an address derived from the token and reads
 * a record, then undoes the byte transformation, optionally expands the bytes with Decompress, and
 * builds the string. All stream and key state is shared and is touched under a lock on Heap. Once
 * the cache reaches a computed count, the reader and key material are released, and the next cache
 * miss reopens the resource.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

/// <summary>
/// Decodes strings stored in the encrypted resource table.
/// </summary>
internal static class ResourceStringDecoder
{
    /// <summary>
    /// Key shared by every record, set when the resource header gives a nonzero key length; cleared
    /// when the reader is released.
    /// </summary>
    private static byte[] RawKey;
    private static ResourceOptions Failure;
    private static int Token;
    /// <summary>
    /// Compared against computed values: one value makes ForceGetString return a fixed
    /// three-character string, and its copy in status decides the ASCII path and the second key
    /// pass.
    /// </summary>
    private static int TokenStatus;
    /// <summary>
    /// Null before the first lookup and again after release; that null test decides whether the
    /// header is read again.
    /// </summary>
    private static ResourceStreamReader Resolver;
    /// <summary>
    /// Per-record key length, used only when there is no shared key; the value -1 means each record
    /// stores its own length.
    /// </summary>
    private static short KeyLength;
    /// <summary>
    /// Offset derived on first load and reused on later calls; its four bytes are also XORed into
    /// every per-record key.
    /// </summary>
    private static int KeyToken;
    private static byte[] PublicTokenId;
    /// <summary>
    /// Cache from token to decoded string, also used as the lock object for all shared state.
    /// </summary>
    private static readonly ConcurrentDictionary<int, string> Heap;

    [Flags]
    private enum ResourceOptions
    {
        None = 0,
        NoToken = 1,
        NoResource = 2,
        Loaded = 16
    }

    /// <summary>
    /// Prepares the cache and the seed used on first lookup.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    static ResourceStringDecoder()
    {
        int
            h1 = -1509537975,
            h2 = -454360367 + h1;
        Heap = new ConcurrentDictionary<int, string>();
        // Token gets a computed seed here; ForceGetString consumes it and sets it to zero on first
        // load.
        Token += -~-~-~-~~-~(1045091467 - h1 - h2);
        Failure |= ResourceOptions.Loaded;
    }

    /// <summary>
    /// String getter using the cache first.
    /// </summary>
    /// <param name="token">Token number of the string.</param>
    /// <returns>The decoded string.</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string DecodeString(int token)
    {
        string value;
        // A cache hit returns without taking the lock.
        if (Heap.TryGetValue(token, out value))
            return value;

        return ForceGetString(token, true);
    }

    /// <summary>
    /// Explicit string getter that does not check the cache before loading.
    /// </summary>
    /// <param name="token">Token number of the string.</param>
    /// <param name="enableCache">Enable caching for this string.</param>
    /// <returns>The decoded string.</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static string ForceGetString(int token, bool enableCache)
    {
        int mixA = -1416683210;
        int mixB = -785355840 - mixA;
        string result;
        int header = 0;
        int status = 0;
        int expected = 0;
        int flags = 0;
        byte[] localKey = null;
        byte[] data = null;
        byte[] tokenKey = null;

        while (true)
        {
            // Set when a record only points to another token; the loop then runs again with that
            // token.
            bool redirected = false;
            // Seeking and reading must stay together, so setting Position and every following read
            // happen under one lock.
            lock (Heap)
            {
                int offset;
                if (Resolver == null)
                {
                    var assembly = Assembly.GetExecutingAssembly();
                    TokenStatus |= (mixA ^ 1912104654) + mixB;

                    // The resource name is built from the bytes of three computed integers, ten
                    // characters in all, each chunk with its own byte order.
                    var resourceName = new StringBuilder();
                    int chunk = -1419837252 + mixA ^ mixB;
                    resourceName.Append((char)(byte)(chunk >> 24)).Append((char)(byte)(chunk >> 16)).Append((char)(byte)chunk).Append((char)(byte)(chunk >> 8));
                    chunk = (mixA ^ -314520431) + mixB;
                    resourceName.Append((char)(byte)chunk).Append((char)(byte)(chunk >> 16)).Append((char)(byte)(chunk >> 8)).Append((char)(byte)(chunk >> 24));
                    chunk = -785364228 - mixA ^ mixB;
                    resourceName.Append((char)(byte)chunk).Append((char)(byte)(chunk >> 8));

                    var resourceStream = assembly.GetManifestResourceStream(resourceName.ToString());
                    Resolver = new ResourceStreamReader(resourceStream);

                    // A nonzero length means one key is stored for all records. A zero length
                    // means a second header value gives the per-record key length instead.
                    short sharedKeyLength = (short)(Resolver.ReadInt16() ^ (short)~-(-~~-(-~~-~((1909458959 ^ mixA) + mixB))));
                    if (sharedKeyLength != 0)
                        RawKey = Resolver.ReadBytes(sharedKeyLength);
                    else
                        KeyLength = (short)(Resolver.ReadInt16() ^ (short)(-~-~~-(-~~(-2048012383 - mixA ^ mixB))));

                    var asmName = SuperGetName(assembly);
                    PublicTokenId = SuperGetToken(asmName);
                    // The seed is read and zeroed here, so it affects only this first derivation.
                    offset = Token;
                    Token = 0;
                    offset ^= (-818754933 ^ mixA) - mixB;
                    offset ^= -1116661746 - mixA + mixB;

                    int hash = (-1438792539 ^ mixA) - mixB ^ offset;
                    int step = 2048010697 + mixA ^ mixB;
                    RangeEnumerable<int> range = new CountedRange(-2048010582 - mixA | mixB) { Start = hash };
                    ValueEnumerator<int> enumerator = range.GetEnumerator();
                    try
                    {
                        // Each enumerated value is folded into hash, and step shrinks by the
                        // shifted hash; the result seeds the stored offset.
                        while (enumerator.MoveNext())
                        {
                            int current = enumerator.GetCurrent();
                            hash ^= current - step;
                            step -= hash + 3 >> 8;
                        }
                    }
                    finally
                    {
                        if (enumerator != null)
                        {
                            enumerator.Dispose();
                        }
                    }

                    int mixed = hash * (mixA + 785361133 + mixB) % (mixA ^ -1886837167 ^ mixB);
                    offset ^= -~~-(-~-~~(318833526 - mixA - mixB));
                    offset = mixed + offset;
                    KeyToken = offset;

                    TokenStatus = TokenStatus & (mixA ^ 1104254430) + mixB ^ -785349052 - mixA - mixB;
                    // When none of the masked bits of Failure are set, TokenStatus is replaced by
                    // a computed value.
                    if (((int)Failure & ~-~-(-~~-~(785355821 + mixA + mixB))) == 0)
                        TokenStatus = -785311878 - mixA - mixB;
                }
                else
                {
                    offset = KeyToken;
                }

                if (TokenStatus == (1909473286 ^ mixA) + mixB)
                {
                    return new string(new[] { (char)(-785355752 - mixA - mixB), '0', (char)((mixA ^ 1909560568) + mixB) });
                }

                // A record's position is derived from the token, the stored offset and a constant,
                // so the lookup needs no index table.
                int address = token ^ 475442411 - mixA - mixB ^ offset;
                address ^= (mixA ^ -1202123290) + mixB;
                Resolver.GetStream().Position = address;

                if (RawKey != null)
                    localKey = RawKey;
                else
                {
                    short keyLength;
                    // With -1, the record's own length is read and unmasked with the address. A
                    // zero length leaves no key.
                    if (KeyLength == -1)
                        keyLength = (short)(Resolver.ReadInt16() ^ -785383569 - mixA - mixB ^ address);
                    else
                        keyLength = KeyLength;

                    if (keyLength == 0)
                        localKey = null;
                    else
                    {
                        localKey = Resolver.ReadBytes(keyLength);
                        // Key byte i is XORed with byte i mod 4 of KeyToken: for i = 5, (3 & 5) <<
                        // 3 = 8, so bits 8 to 15 are used.
                        for (var i = 0; i != localKey.Length; ++i)
                            localKey[i] ^= (byte)(KeyToken >> ((3 & i) << 3));
                    }
                }

                // The unmasked header is either a redirect marker or a set of flags whose masked
                // low part is the payload length.
                header = Resolver.ReadInt32() ^ address ^ -~~-(-~-~-~~(mixA + -2053050756 + mixB)) ^ offset;
                if (header == (-2048010582 - mixA | mixB))
                {
                    var redirect = Resolver.ReadBytes(4);
                    token = mixA ^ 654364282 ^ mixB ^ offset;
                    // Byte order of the redirect: redirect[2] gives bits 0 to 7, [0] bits 8 to 15,
                    // [3] bits 16 to 23 and [1] bits 24 to 31.
                    token = (redirect[2] | redirect[3] << 16 | redirect[0] << 8 | redirect[1] << 24) ^ -token;
                    redirected = true;
                }
                else
                {
                    status = TokenStatus;
                    expected = mixA + 2049618394 - mixB;
                    flags = header;
                    header &= -1779575125 - mixA + mixB;
                    data = Resolver.ReadBytes(header);
                    tokenKey = PublicTokenId;
                }
            }

            // Decoding below runs outside the lock and uses only the locals filled in above.
            if (!redirected)
                break;

            // A cached target ends the chain early; otherwise the loop reads the target record.
            if (Heap.TryGetValue(token, out result))
                return result;
        }

        int check = status - 12;
        // Header bits choose one byte per char, compression, and whether the result stays out of
        // the cache.
        bool isAscii = (flags & (237923260 ^ mixA ^ mixB)) != 0;
        bool isCompressed = (flags & -1710085804 + mixA - mixB) != 0;
        bool skipCache = (flags & (mixA ^ -1311665088) + mixB) != 0;

        // Reads key bytes 0, 1 and 2, so the key must hold at least three bytes here.
        byte prev = localKey[1];
        int length = data.Length;
        byte mix = (byte)(11 + length ^ prev + 7);
        uint state = (localKey[0] | (uint)localKey[2] << 8) + ((uint)mix << 3);
        ushort pool = 0;
        // A multiply-add step advances state every second byte. Its upper 16 bits feed two bytes
        // of noise, low byte then high byte. Each output byte also mixes in the previous cipher
        // byte, so one damaged byte garbles the byte after it too.
        for (int j = 0; j < length; j++)
        {
            if ((j & 1) == 0)
            {
                state = state * (uint)(-785141827 - mixA - mixB) + (uint)(-1912015489 ^ mixA ^ mixB);
                pool = (ushort)(state >> 16);
            }
            byte noise = (byte)pool;
            pool >>= 8;
            byte cipher = data[j];
            data[j] = (byte)(prev ^ cipher ^ mix + 3 ^ noise);
            mix = cipher;
        }

        // The second pass runs when the key token's presence matches status == expected. It cycles
        // the eight token bytes, each rotated left 3 bits, so 0x81 becomes 0x0C.
        if ((tokenKey != null) == (status == expected))
        {
            for (var k = 0; k < header; k++)
            {
                var keyByte = tokenKey[k & 7];
                keyByte = (byte)(keyByte << 3 | keyByte >> 5);
                data[k] = (byte)(data[k] ^ keyByte);
            }
        }

        int size;
        byte[] text;
        if (!isCompressed)
        {
            size = header;
            text = data;
        }
        else
        {
            // A compressed payload starts with its expanded size, with data[2] as bits 0 to 7,
            // data[3] as 8 to 15, data[0] as 16 to 23 and data[1] as 24 to 31.
            size = data[2] | data[0] << 16 | data[3] << 8 | data[1] << 24;
            text = new byte[size];
            Decompress(data, 4, text);
        }

        // The one-byte-per-char path also needs status == expected; otherwise the bytes are read
        // as little-endian two-byte chars, size / 2 of them.
        if (isAscii && check == expected - 12)
        {
            var chars = new char[size];
            for (var j = 0; j < size; j++)
                chars[j] = (char)text[j];
            result = new string(chars);
        }
        else
        {
            var chars = new char[size / 2];
            var k2 = 0;
            var j2 = 0;
            for (; k2 < size; k2 += 2)
                chars[j2++] = (char)(text[k2] | text[k2 + 1] << 8);
            result = new string(chars);
        }

        check += -2048010453 - mixA + mixB + (check & 3) << 5;
        // If the check value does not match, the string is replaced by a number derived from the
        // token, header and check, formatted with a one-character format string.
        if (check != expected - 12 + ((mixA + 2048010687 ^ mixB) + (expected - 12 & 3) << 5))
        {
            int suffix = token + header ^ (mixA ^ -1910459340) - mixB ^ check & (mixA + 2048011857 ^ mixB);
            var format = new StringBuilder();
            format.Append((char)(byte)((mixA ^ 1909560568) + mixB));
            result = suffix.ToString(format.ToString());
        }

        // Results are interned and cached unless the record's flag or the caller forbids it.
        // Reaching the computed count closes the stream and clears the keys.
        if (!skipCache & enableCache)
        {
            result = string.Intern(result);
            Heap[token] = result;
            if (Heap.Count == (-785355481 - mixA ^ mixB))
                lock (Heap)
                    if (Resolver != null)
                    {
                        Resolver.CloseStream();
                        Resolver = null;
                        RawKey = null;
                        PublicTokenId = null;
                    }
        }
        return result;
    }

    #region Inner Structures

    private static AssemblyName SuperGetName(Assembly assembly)
    {
        try
        {
            // If GetName throws, the name is parsed from FullName instead.
            return assembly.GetName();
        }
        catch
        {
            return new AssemblyName(assembly.FullName);
        }
    }

    private static byte[] SuperGetToken(AssemblyName name)
    {
        byte[] publicTokenId = name.GetPublicKeyToken();
        // An empty token is turned into null, so later tests treat it as absent.
        if (publicTokenId != null && publicTokenId.Length == 0)
            publicTokenId = null;
        return publicTokenId;
    }

    /// <summary>
    /// Expands data packed with back references into the output buffer.
    /// </summary>
    /// <param name="input">The compressed data.</param>
    /// <param name="inp">Index pointer into input.</param>
    /// <param name="output">Buffer to write the expanded data to.</param>
    private static void Decompress(byte[] input, int inp, byte[] output)
    {
        // Each flag byte governs the next eight items, low bit first. Mask starts at 128 so the
        // first shift reaches 256 and a flag byte is read before the first item.
        int outp = 0;
        int flag = 0;
        int mask = 128;
        int outputLen = output.Length;
        while (outp < outputLen)
        {
            if ((mask = mask << 1) == 256)
            {
                mask = 1;
                flag = input[inp++];
            }
            if ((flag & mask) != 0)
            {
                // A reference uses two bytes: length is the top six bits plus 3, so 3 to 66, and
                // distance is the low ten bits. For 0x08 0x05, 5 bytes are copied from 5 back.
                int len = (input[inp] >> 2) + 3;
                int dist = ((input[inp] << 8) | input[inp + 1]) & 1023;
                inp += 2;
                int refence = outp - dist;
                // A reference before the start of the output stops expansion and leaves the rest
                // of the buffer zero.
                if (refence < 0)
                    return;
                // Copying byte by byte lets an overlapping reference repeat a short run.
                while (--len >= 0 && outp < outputLen)
                    output[outp++] = output[refence++];
            }
            else
                output[outp++] = input[inp++];
        }
    }

    /// <summary>
    /// Reads the resource that holds the encoded strings.
    /// </summary>
    private sealed class ResourceStreamReader
    {
        private Stream stream;
        private byte[] tmp;

        public ResourceStreamReader(Stream stream)
        {
            this.stream = stream;
            tmp = new byte[4];
        }

        public Stream GetStream()
        {
            return stream;
        }

        /// <summary>
        /// Values are little-endian and read through the four-byte tmp buffer.
        /// </summary>
        public short ReadInt16()
        {
            Read(2);
            return (short)(tmp[0] | (tmp[1] << 8));
        }

        public int ReadInt32()
        {
            Read(4);
            return (tmp[0] | (tmp[1] << 8)) | (tmp[2] << 16) | (tmp[3] << 24);
        }

        private static void ThrowExEnded()
        {
            throw new EndOfStreamException();
        }

        /// <summary>
        /// Loops until num bytes arrive and throws EndOfStreamException if the stream ends first; a
        /// single byte uses ReadByte.
        /// </summary>
        private void Read(int num)
        {
            int bytesRead = 0;
            int num2 = 0;
            if (num != 1)
            {
                while (true)
                {
                    num2 = stream.Read(tmp, bytesRead, num - bytesRead);
                    if (num2 == 0)
                        ThrowExEnded();
                    bytesRead += num2;
                    if (bytesRead >= num)
                        break;
                }
                return;
            }
            num2 = stream.ReadByte();
            if (num2 == -1)
                ThrowExEnded();
            tmp[0] = (byte)num2;
        }

        public void CloseStream()
        {
            // The fields are cleared, so this reader can't read again; ForceGetString drops it and
            // opens a new one when needed.
            Stream baseStream = stream;
            stream = null;

            // Close stream
            if (baseStream != null)
                baseStream.Close();
            tmp = null;
        }

        public byte[] ReadBytes(int count)
        {
            if (count < 0)
                throw new ArgumentOutOfRangeException();

            // Unlike Read, reaching the end doesn't throw: the array is trimmed to the bytes
            // actually read. A negative count throws.
            var array = new byte[count];
            var num = 0;
            while (true)
            {
                var num2 = stream.Read(array, num, count);
                if (num2 == 0)
                    break;
                num += num2;
                count -= num2;
                if (count <= 0)
                    break;
            }
            if (num != array.Length)
            {
                var array2 = new byte[num];
                Buffer.BlockCopy(array, 0, array2, 0, num);
                array = array2;
            }
            return array;
        }
    }
    #endregion
}
