using System;
using System.Text;

/// <summary>
/// MD4 hash function implementation.
/// </summary>
internal sealed class Md5Hasher
{

    #region Private member variables ///////////////////////////////////////

    private long _length;                    // number of bytes processed
    private uint[] _state = new uint[4];     // hash state
    private byte[] _buf = new byte[64];      // input buffer
    private uint[] _w = new uint[16];        // workspace

    #endregion

    /// <summary>
    /// Construct a hasher object with default values.
    /// </summary>
    public Md5Hasher()
    {
        initialize();
    }

    /// <summary>
    /// Copies the running state, buffer and byte count so the copy can continue the same message.
    /// The workspace is not copied because every block refills it.
    /// </summary>
    private Md5Hasher(Md5Hasher toBeCopied) : this()
    {
        this._state = (uint[])toBeCopied._state.Clone();
        this._buf = (byte[])toBeCopied._buf.Clone();
        this._length = toBeCopied._length;
    }

    /// <summary>
    /// Returns an independent hasher that carries this one's partial message state.
    /// </summary>
    public Object Clone()
    {
        Md5Hasher copy = new Md5Hasher(this);
        return copy;
    }

    /// <summary>
    /// Initialize the hashing engine.
    /// </summary>
    private void initialize()
    {
        // Load the MD4 constants
        _state[0] = 0x67452301;
        _state[1] = 0xefcdab89;
        _state[2] = 0x98badcfe;
        _state[3] = 0x10325476;

        _length = 0;

        // Clears leftover bytes so a reset hasher holds nothing from the previous message.
        for (int i = 0; i < 64; i++)
            _buf[i] = 0;
    }

    /// <summary>
    /// Update the hash from a single byte
    /// </summary>
    /// <param name="b">byte to add to the hash.</param>
    private void updateHash(byte b)
    {

        // find out where in the current 64-byte block we are
        int offset = (int)(_length % 64);

        // The offset is read before the increment, so the block is hashed when its 64th byte lands
        // at offset 63.
        _length++;

        _buf[offset] = b;
        if (offset == 63)
            updateHash(ref _buf, 0);
    }

    /// <summary>
    /// Update the hash from a block of bytes
    /// </summary>
    /// <param name="source">byte[] source buffer.</param>
    /// <param name="srcPos">int starting position in source.</param>
    /// <param name="count">int bytes to add.</param>
    private void updateHash(byte[] source, int srcPos, int count)
    {
        // The sum is done in long so a large srcPos plus count cannot wrap past int.MaxValue and
        // pass the check.
        if (srcPos < 0 || count < 0 || (srcPos + (long)count) > source.Length)
        {
            throw new ArgumentOutOfRangeException();
        }

        // find out where in the current 64-byte block we are
        int offset = (int)(_length % 64);

        // The offset was already read from the old length, so bumping it here does not shift where
        // the copy lands.
        _length += count;     // we processed another block

        // This is the number of bytes needed to complete the pending block. Example: offset 10 and
        // count 100 copy 54 bytes and hash that block. Fewer than 64 bytes are left, so the last
        // 46 are buffered at offset 0.
        int copyAmt = 64 - offset;
        int currentPos = 0;
        if (count >= copyAmt)
        {
            // fill up the current block
            Array.Copy(source, srcPos + currentPos, _buf, offset, copyAmt);
            updateHash(ref _buf, 0);
            currentPos = copyAmt;
            // Whole 64-byte blocks are hashed straight from source without being copied into _buf.
            while (currentPos + 63 < count)
            {
                updateHash(ref source, srcPos + currentPos);
                currentPos += 64;
            }
            offset = 0;
        }
        // A tail shorter than a block stays in _buf until more data arrives or the hash is
        // finalized.
        if (currentPos < count)
            Array.Copy(source, srcPos + currentPos, _buf, offset, count - currentPos);
    }

    /// <summary>
    /// Make our final manipulations and return the hash.
    /// </summary>
    /// <returns>16-byte byte[] containing the MD4 hash.</returns>
    private byte[] finalizeHash()
    {
        // how many bytes do we need to add to the buffer?
        int offset = (int)(_length % 64);
        // Pads to 56 mod 64 so the 8 length bytes close the block, and at least the 0x80 byte is
        // always added. Example: after 3 bytes, padLen is 53 and padding is 61 bytes, 64 in total.
        // Offset 56 needs a whole extra block, so padLen is 64.
        int padLen = (offset < 56) ? (56 - offset) : (120 - offset);

        // Make the buffer to update the last 64 bytes
        byte[] padding = new byte[padLen + 8];
        padding[0] = 0x80;      // first the 0x80, then the encoded length
        // The length is encoded before the padding is hashed, because hashing the padding raises
        // _length.
        for (int i = 0; i < 8; i++)
        {
            // The length is represented in little endian form, but we multiply by 8
            // to get the bit size
            padding[padLen + i] = (byte)((_length * 8) >> (8 * i));
        }

        updateHash(padding, 0, padding.Length);

        // Encode the hash result into block
        byte[] result = new byte[16];
        // Each state word is emitted low byte first, giving 16 bytes.
        for (int wordnum = 0; wordnum < 4; wordnum++)
        {
            for (int byteloc = 0; byteloc < 4; byteloc++)
            {
                result[wordnum * 4 + byteloc] = (byte)(_state[wordnum] >> (8 * byteloc));
            }
        }

        // Don't forget to restart
        initialize();

        return result;
    }


    #region BCL replacement code ///////////////////////////////////////////

    /// <summary>
    /// Each Compute method hashes on a fresh hasher, so this instance's buffered state is neither
    /// read nor changed. Text is hashed as UTF-8. Empty input still yields a digest of the padding
    /// alone.
    /// </summary>
    public byte[] ComputeStringHash(string sIn)
    {
        byte[] byIn = Encoding.UTF8.GetBytes(sIn);
        Md5Hasher tempCopy = new Md5Hasher();
        tempCopy.updateHash(byIn, 0, byIn.Length);
        return tempCopy.finalizeHash();
    }

    public byte[] ComputeHash(byte[] byIn)
    {
        Md5Hasher tempCopy = new Md5Hasher();
        tempCopy.updateHash(byIn, 0, byIn.Length);
        return tempCopy.finalizeHash();
    }

    public string ComputeHashHex(byte[] byIn)
    {
        byte[] byOut = ComputeHash(byIn);
        return beautify(byOut, byOut.Length);
    }

    public byte[] ComputeByteHash(byte byIn)
    {
        Md5Hasher tempCopy = new Md5Hasher();
        tempCopy.updateHash(byIn);
        return tempCopy.finalizeHash();
    }

    public string ComputeByteHashHex(byte byIn)
    {
        byte[] byOut = ComputeByteHash(byIn);
        return beautify(byOut, byOut.Length);
    }

    public string ComputeStringHashHex(string sIn)
    {
        byte[] byOut = ComputeStringHash(sIn);
        return beautify(byOut, byOut.Length);
    }

    /// <summary>
    /// Strips the dashes from BitConverter's "AB-CD" form, giving uppercase hex: 32 characters for
    /// a 16-byte digest.
    /// </summary>
    private static string beautify(byte[] byArray, int iSize)
    {
        // via http://stackoverflow.com/questions/311165/how-do-you-convert-byte-array-to-hexadecimal-string-and-vice-versa
        string sBeautiful = BitConverter.ToString(byArray);
        StringBuilder r = new StringBuilder((iSize - 2) / 2);
        for (int i = 0; i < sBeautiful.Length; i++)
        {
            if (sBeautiful[i] != '-')
                r.Append(sBeautiful[i]);
        }
        return r.ToString();
    }

    #endregion


    #region 128-bit MD4 implementation /////////////////////////////////////

    /// <summary>
    /// Perform the hash operation on a 64-byte block.
    /// </summary>
    /// <param name="buf">The buffer on which to perform the hash.</param>
    /// <param name="offset">The offset into buf[] that the hash should start at. </param>
    private void updateHash(ref byte[] buf, int offset)
    {
        // Reads 64 bytes from offset as 16 little-endian words, so the caller must supply that
        // many bytes.
        uint A, B, C, D;

        for (int i = 0; i < 16; i++)
        {
            _w[i] = (uint)(buf[offset++] & 0xFF)
                    | ((uint)(buf[offset++] & 0xFF) << 8)
                    | ((uint)(buf[offset++] & 0xFF) << 16)
                    | ((uint)(buf[offset++] & 0xFF) << 24);
        }

        A = _state[0];
        B = _state[1];
        C = _state[2];
        D = _state[3];

        // Round 1 takes the words in order, with shifts 3, 7, 11 and 19.
        A = f1(A, B, C, D, _w[0], 0x3);
        D = f1(D, A, B, C, _w[1], 0x7);
        C = f1(C, D, A, B, _w[2], 0xB);
        B = f1(B, C, D, A, _w[3], 0x13);
        A = f1(A, B, C, D, _w[4], 0x3);
        D = f1(D, A, B, C, _w[5], 0x7);
        C = f1(C, D, A, B, _w[6], 0xB);
        B = f1(B, C, D, A, _w[7], 0x13);
        A = f1(A, B, C, D, _w[8], 0x3);
        D = f1(D, A, B, C, _w[9], 0x7);
        C = f1(C, D, A, B, _w[10], 0xB);
        B = f1(B, C, D, A, _w[11], 0x13);
        A = f1(A, B, C, D, _w[12], 0x3);
        D = f1(D, A, B, C, _w[13], 0x7);
        C = f1(C, D, A, B, _w[14], 0xB);
        B = f1(B, C, D, A, _w[15], 0x13);

        // Round 2 takes the words column-wise (0, 4, 8, 12, 1, ...), with shifts 3, 5, 9 and 13.
        A = f2(A, B, C, D, _w[0], 0x3);
        D = f2(D, A, B, C, _w[4], 0x5);
        C = f2(C, D, A, B, _w[8], 0x9);
        B = f2(B, C, D, A, _w[12], 0xD);
        A = f2(A, B, C, D, _w[1], 0x3);
        D = f2(D, A, B, C, _w[5], 0x5);
        C = f2(C, D, A, B, _w[9], 0x9);
        B = f2(B, C, D, A, _w[13], 0xD);
        A = f2(A, B, C, D, _w[2], 0x3);
        D = f2(D, A, B, C, _w[6], 0x5);
        C = f2(C, D, A, B, _w[10], 0x9);
        B = f2(B, C, D, A, _w[14], 0xD);
        A = f2(A, B, C, D, _w[3], 0x3);
        D = f2(D, A, B, C, _w[7], 0x5);
        C = f2(C, D, A, B, _w[11], 0x9);
        B = f2(B, C, D, A, _w[15], 0xD);

        // Round 3 takes the words in the order 0, 8, 4, 12, 2, 10, ..., with shifts 3, 9, 11 and
        // 15.
        A = f3(A, B, C, D, _w[0], 0x3);
        D = f3(D, A, B, C, _w[8], 0x9);
        C = f3(C, D, A, B, _w[4], 0xB);
        B = f3(B, C, D, A, _w[12], 0xF);
        A = f3(A, B, C, D, _w[2], 0x3);
        D = f3(D, A, B, C, _w[10], 0x9);
        C = f3(C, D, A, B, _w[6], 0xB);
        B = f3(B, C, D, A, _w[14], 0xF);
        A = f3(A, B, C, D, _w[1], 0x3);
        D = f3(D, A, B, C, _w[9], 0x9);
        C = f3(C, D, A, B, _w[5], 0xB);
        B = f3(B, C, D, A, _w[13], 0xF);
        A = f3(A, B, C, D, _w[3], 0x3);
        D = f3(D, A, B, C, _w[11], 0x9);
        C = f3(C, D, A, B, _w[7], 0xB);
        B = f3(B, C, D, A, _w[15], 0xF);

        // These additions rely on uint wrapping mod 2^32, and a checked context would make them
        // throw.
        _state[0] += A;
        _state[1] += B;
        _state[2] += C;
        _state[3] += D;
    }

    /// <summary>
    /// The first of the three nonlinear functions used in MD4.
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <param name="c"></param>
    /// <param name="d"></param>
    /// <param name="xk"></param>
    /// <param name="s"></param>
    /// <returns></returns>
    private uint f1(uint a, uint b, uint c, uint d, uint xk, int s)
    {
        // Each bit of b selects c where it is set and d where it is clear. The rotate needs s
        // between 1 and 31, and every s used here is between 3 and 19.
        uint temp = a + ((b & c) | (~b & d)) + xk;
        return (temp << s) | (temp >> (32 - s));
    }

    private uint f2(uint a, uint b, uint c, uint d, uint xk, int s)
    {
        // Per bit, this takes the majority of b, c and d.
        uint temp = a + ((b & (c | d)) | (c & d)) + xk + 0x5A827999;
        return (temp << s) | (temp >> (32 - s));
    }

    private uint f3(uint a, uint b, uint c, uint d, uint xk, int s)
    {
        // Per bit, this takes the parity of b, c and d.
        uint temp = a + (b ^ c ^ d) + xk + 0x6ED9EBA1;
        return (temp << s) | (temp >> (32 - s));
    }

    #endregion
}
