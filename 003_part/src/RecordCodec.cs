/*
 * Converts SerialRecord to and from a fixed 40-byte layout. Sequence sits at bytes 0-3, Kind as an
 * Int32 at 4-7, FirstKey at 8-23 and SecondKey at 24-39, with integers in the machine's byte order
 * as BitConverter produces them. The static DeserializeRecord methods and the SerialRecord byte
 * constructor read this layout, and SerializeRecord and WriteTo write it; Timestamp is never part
 * of it.
 */
using System;
using System.Runtime.InteropServices;

internal static partial class RecordCodec
{
    public static SerialRecord DeserializeRecord(byte[] toByte)
    {
        return DeserializeRecord(toByte, 0);
    }

    /// <summary>
    /// Reads 40 bytes starting at offset; Buffer.BlockCopy throws if the array holds fewer than
    /// offset + 40 bytes.
    /// </summary>
    public static SerialRecord DeserializeRecord(byte[] toByte, int offset)
    {
        var record = new SerialRecord();
        record.FirstKey = new byte[16];
        record.SecondKey = new byte[16];
        // position counts from the start of the record, and offset is added at each copy.
        var position = 0;
        var intBytes = new byte[4];
        Buffer.BlockCopy(toByte, position + offset, intBytes, 0, 4);
        record.Sequence = BitConverter.ToInt32(intBytes, 0);
        position += 4;
        Buffer.BlockCopy(toByte, position + offset, intBytes, 0, 4);
        record.Kind = (RecordKind)BitConverter.ToInt32(intBytes, 0);
        position += 4;
        Buffer.BlockCopy(toByte, position + offset, record.FirstKey, 0, 16);
        position += 16;
        Buffer.BlockCopy(toByte, position + offset, record.SecondKey, 0, 16);
        return record;
    }

    public static byte[] SerializeRecord(SerialRecord record)
    {
        // A null key leaves its 16 bytes as zeros.
        var numArray = new byte[40];
        var bytes1 = BitConverter.GetBytes(record.Sequence);
        var bytes2 = BitConverter.GetBytes((int)record.Kind);
        Buffer.BlockCopy(bytes1, 0, numArray, 0, 4);
        Buffer.BlockCopy(bytes2, 0, numArray, 4, 4);
        if (record.FirstKey != null)
            Buffer.BlockCopy(record.FirstKey, 0, numArray, 8, 16);
        if (record.SecondKey != null)
            Buffer.BlockCopy(record.SecondKey, 0, numArray, 24, 16);
        return numArray;
    }

    internal sealed partial class SerialRecord
    {
        public int Sequence;
        public RecordKind Kind;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] FirstKey;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] SecondKey;
        public DateTime Timestamp;

        /// <summary>
        /// Performs the same reads as DeserializeRecord, with position starting at offset instead
        /// of adding it at each copy.
        /// </summary>
        internal SerialRecord(byte[] toByte, int offset)
        {
            FirstKey = new byte[16];
            SecondKey = new byte[16];
            var position = offset;
            var intBytes = new byte[4];
            Buffer.BlockCopy(toByte, position, intBytes, 0, 4);
            Sequence = BitConverter.ToInt32(intBytes, 0);
            position += 4;
            Buffer.BlockCopy(toByte, position, intBytes, 0, 4);
            Kind = (RecordKind)BitConverter.ToInt32(intBytes, 0);
            position += 4;
            Buffer.BlockCopy(toByte, position, FirstKey, 0, 16);
            position += 16;
            Buffer.BlockCopy(toByte, position, SecondKey, 0, 16);
        }

        /// <summary>
        /// Writes into a buffer owned by the caller, which needs room for offset + 40 bytes when
        /// both keys are set.
        /// </summary>
        internal void WriteTo(byte[] buffer, int offset)
        {
            var position = offset;
            var bytes1 = BitConverter.GetBytes(Sequence);
            var bytes2 = BitConverter.GetBytes((int)Kind);
            Buffer.BlockCopy(bytes1, 0, buffer, position, 4);
            position += 4;
            Buffer.BlockCopy(bytes2, 0, buffer, position, 4);
            position += 4;
            if (FirstKey != null)
            {
                Buffer.BlockCopy(FirstKey, 0, buffer, position, 16);
                position += 16;
            }
            if (SecondKey != null)
                Buffer.BlockCopy(SecondKey, 0, buffer, position, 16);
        }
    }
}
