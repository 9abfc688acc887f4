using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using Xunit;
using ZENSATIA.Common;

public class CipherTests
{
    static readonly byte[] Key = Enumerable.Range(1, 32).Select(i => (byte)i).ToArray();
    static readonly byte[] IV = Enumerable.Range(100, 16).Select(i => (byte)i).ToArray();
    static readonly byte[] Plain = Encoding.UTF8.GetBytes("remote assistance session payload");

    [Fact]
    public void CbcRoundTripsAndRejectsTamperedPadding()
    {
        using var cipher = new AesCbcCipher(Key, IV);
        byte[] sealedData = cipher.Encrypt(Plain, 0, Plain.Length);
        Assert.Equal(48, sealedData.Length);
        Assert.Equal(Plain, cipher.Decrypt(sealedData, 0, sealedData.Length));
        sealedData[^1] ^= 0x5A;
        Assert.ThrowsAny<CryptographicException>(() => cipher.Decrypt(sealedData, 0, sealedData.Length));
        Assert.Throws<ArgumentException>(() => new AesCbcCipher(new byte[16], IV));
    }

    [Fact]
    public void GcmRoundTripsWithFreshNonceAndRejectsTampering()
    {
        using var cipher = new AesGcmCipher(Key);
        byte[] first = cipher.Encrypt(Plain, 0, Plain.Length);
        byte[] second = cipher.Encrypt(Plain, 0, Plain.Length);
        Assert.Equal(12 + Plain.Length + 16, first.Length);
        Assert.NotEqual(first, second);
        Assert.Equal(Plain, cipher.Decrypt(first, 0, first.Length));
        first[20] ^= 1;
        Assert.ThrowsAny<CryptographicException>(() => cipher.Decrypt(first, 0, first.Length));
        Assert.Throws<ArgumentException>(() => cipher.Decrypt(first, 0, 27));
        Assert.Throws<ArgumentException>(() => new AesGcmCipher(IV));
    }

    [Fact]
    public void DisposedCipherRefusesWork()
    {
        var cipher = new AesCbcCipher(Key, IV);
        cipher.Dispose();
        Assert.Throws<ObjectDisposedException>(() => cipher.Encrypt(Plain, 0, Plain.Length));
    }
}

public class VersionTests
{
    [Fact]
    public void PackedVersionParsesPacksAndCompares()
    {
        var version = ZENSATIAVersion.Parse("3.9.0.12");
        Assert.Equal(3000900000012L, version.ToNumber());
        Assert.True(version == new ZENSATIAVersion(version.ToNumber()));
        Assert.True(version < ZENSATIAVersion.Parse("3.10"));
        Assert.Equal(ZensatiaVersionGates.Version3_9_0_12, new ZENSATIAVersion(3U, 9U, 0U, 12U).ToNumber());
        Assert.Throws<FormatException>(() => ZENSATIAVersion.Parse("3..1"));
    }

    [Fact]
    public void VersionNumberEncodesAndDecodes()
    {
        var version = new VersionNumber(3120456);
        Assert.Equal(new VersionNumber(3, 12, 456), version);
        Assert.Equal(3120456, version.ToEncodedValue());
        Assert.Equal(new VersionNumber(7, 9, 0), new VersionNumber(new ZENSATIAVersion(7, 9, 5, 0)));
    }

    [Fact]
    public void PackedUpdateNumbersSplitAndCompareOnPrefix()
    {
        Assert.Equal((2U, 3U, 45U), (ZensatiaVersionGates.GetMajor(2030045), ZensatiaVersionGates.GetMinor(2030045), ZensatiaVersionGates.GetBuild(2030045)));
        Assert.Equal(0, ZensatiaVersionGates.CompareVersionPrefix(2030045, 2039999));
        Assert.True(ZensatiaVersionGates.CompareVersionPrefix(2030045, 2040000) < 0);
    }

    [Theory]
    [InlineData(1011U, "8.1", 1012U, "8.1", true)]
    [InlineData(1013U, "8.1", 1012U, "9.0", false)]
    [InlineData(0U, "9.0", 0U, "8.9", false)]
    [InlineData(0U, "9.1", 0U, "9.2", true)]
    [InlineData(0U, "9.1", 0U, "9.1", false)]
    [InlineData(0U, "8.1", 0U, "8.9", true)]
    public void UpdateCompatibilityFollowsTheGates(uint client, string version, uint target, string targetVersion, bool expected)
    {
        long Pack(string v) => ZENSATIAVersion.Parse(v).ToNumber();
        Assert.Equal(expected, ZensatiaVersionGates.IsCompatibleWith(client, Pack(version), target, Pack(targetVersion)));
    }
}

public class EncodingTests
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    struct Header
    {
        public int Kind;
        public short Size;
        public byte Flag;
    }

    [Fact]
    public void StructsMarshalToBytesAndBack()
    {
        var header = new Header { Kind = 0x01020304, Size = 7, Flag = 9 };
        byte[] bytes = StructMarshaler.ToBytes(header);
        Assert.Equal(new byte[] { 4, 3, 2, 1, 7, 0, 9 }, bytes);
        Assert.Equal(header, StructMarshaler.FromBytesAt<Header>(new byte[] { 0xFF }.Concat(bytes).ToArray(), 1));
        Assert.ThrowsAny<ArgumentException>(() => StructMarshaler.FromBytes<Header>(new byte[3]));
    }

    [Fact]
    public void ZlibRoundTrips()
    {
        byte[] data = Encoding.ASCII.GetBytes(string.Concat(Enumerable.Repeat("assist ", 200)));
        byte[] packed = ZLibCompression.Compress(data, CompressionLevel.Optimal);
        Assert.True(packed.Length < data.Length);
        Assert.Equal(data, ZLibCompression.Decompress(packed, data.Length));
    }
}
