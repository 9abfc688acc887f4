/*
 * Frames outgoing packets, splitting any body larger than ObjectSerializer.MaxPayloadLength into
 * numbered fragments, and rebuilds incoming packets from a byte stream that can arrive in
 * arbitrary chunks. When a cipher is present, incoming bytes are first gathered into
 * length-prefixed segments and decrypted, and the plaintext then goes through the same header/body
 * parser as unencrypted data. Parse progress is kept in fields between calls: segmentReceived and
 * segmentSize for segments, and headerReceived, headerBuffer and currentPacket for packets.
 * Fragments reaching RaiseMessageSent are joined in fragmentPacket, and whole packets are passed
 * to the handlers in dataReceived, which are added and removed without locks.
 */
using System;
using System.Threading;
using Serilog;

// ReSharper disable InconsistentNaming
#pragma warning disable CS1591
/// <summary>
/// 用户数据包缓冲
/// </summary>
internal sealed partial class ChannelSession : PacketSender, IChannel, IDisposable
{
    /// <summary>
    /// 当前包头大小
    /// </summary>
    private int headerReceived;

    /// <summary>
    /// 当前解析段的分包信息
    /// </summary>
    private Packet fragmentPacket;

    /// <summary>
    /// 封包头部是否已经解析长度
    /// </summary>
    private int segmentReceived;

    /// <summary>
    /// 段大小
    /// </summary>
    private ushort segmentSize;

    /// <summary>
    /// 完整的数据包回调
    /// </summary>
    private DataReceivedHandler? dataReceived;

    /// <summary>
    /// 包头缓冲
    /// </summary>
    private byte[] headerBuffer = new byte[ObjectSerializer.HeaderSize];

    /// <summary>
    /// 包缓冲
    /// </summary>
    private Packet currentPacket = new Packet();

    /// <summary>
    /// 加密传输的封包头，[段大小(2)]+[硬编码(12)]+[MD5(16)]
    /// </summary>
    private readonly byte[] segmentBuffer = new byte[ObjectSerializer.MarkerLength + 2 + 12 + 16];

    /// <summary>
    /// 用户数据包缓冲
    /// </summary>
    /// <param name="transport">实际发出数据的接口</param>
    public ChannelSession(ITransport transport) : base(transport)
    {
    }

    /// <summary>
    /// 添加收到完整数据包后的通知
    /// </summary>
    /// <param name="handler">回调</param>
    public void AddReceived(DataReceivedHandler handler)
    {
        // Lock-free add: combine the handler with a snapshot, then swap it in only if the field
        // still holds that snapshot. If another thread changed the field in between, retry with
        // the new value so that neither change is lost.
        var current = dataReceived;
        DataReceivedHandler? previous;

        do
        {
            previous = current;
            var combined = (DataReceivedHandler?)Delegate.Combine(previous, handler);
            current = Interlocked.CompareExchange(ref dataReceived, combined, previous);
        } while (!ReferenceEquals(current, previous));
    }

    /// <summary>
    /// 移除收到完整数据包后的通知
    /// </summary>
    /// <param name="handler">回调</param>
    public void RemoveReceived(DataReceivedHandler handler)
    {
        // Same compare-and-swap retry as AddReceived. Delegate.Remove leaves the list unchanged
        // when the handler is absent, and it yields null once the last handler is removed.
        var current = dataReceived;
        DataReceivedHandler? previous;

        do
        {
            previous = current;
            var remaining = (DataReceivedHandler?)Delegate.Remove(previous, handler);
            current = Interlocked.CompareExchange(ref dataReceived, remaining, previous);
        } while (!ReferenceEquals(current, previous));
    }

    /// <summary>
    /// 发送数据包
    /// </summary>
    /// <param name="sourceId">包头标识</param>
    /// <param name="targetId">包头标识</param>
    /// <param name="command">命令码</param>
    /// <param name="payload">数据对象或字节数组</param>
    /// <param name="options">超长包加密方式</param>
    /// <returns></returns>
    public bool Send(byte[] sourceId, byte[] targetId, CommandCode command, object payload, ReceiveOptions options = ReceiveOptions.None)
    {
        byte[]? body = null;
        // A byte[] payload is sent as-is. Any other object is serialized first.
        var buf = payload as byte[];

        body = buf;

        if (body is null)
        {
            // Commands at or above CommandCode.AES use Serializer, and the options argument
            // decides its encryption flag. Lower commands use ObjectSerializer.SerializeObject.
            if (command >= CommandCode.AES)
            {
                body = Serializer.Serialize(payload, options == ReceiveOptions.Encrypted);
            }
            else
            {
                body = ObjectSerializer.SerializeObject(payload);
            }
        }

        var packet = new Packet(sourceId, targetId, command, body);

        return Send(packet);
    }

    /// <summary>
    /// 发送数据包
    /// </summary>
    /// <param name="packet">分包对象</param>
    /// <returns></returns>
    public bool Send(Packet packet)
    {
        // Returns false only when the transport is not ready. Otherwise the packet is framed and
        // handed to TrySend, and the method returns true.
        if (!IsReady())
        {
            return false;
        }

        if (packet.Header.Length > ObjectSerializer.MaxPayloadLength)
        {
            // Number of fragments, rounded up. For example, if the limit were 1000 and the body
            // 2500 bytes, count is 3, sent as 1000, 1000 and 500 bytes.
            var count = (int)Math.Ceiling(packet.Header.Length / (double)ObjectSerializer.MaxPayloadLength);
            var offset = 0;

            for (var index = 0; index < count; index++)
            {
                var part = new Packet();
                part.Header.SourceId = packet.Header.SourceId;
                part.Header.TargetId = packet.Header.TargetId;
                part.Header.Command = packet.Header.Command;
                // Index is 1-based and runs to Count. The receiver uses Index 1 to start
                // reassembly and Index == Count to finish it.
                part.Header.Index = index + 1;
                part.Header.Count = count;
                // Every fragment but the last carries a full MaxPayloadLength. The last one
                // carries the remaining bytes, tracked by offset.
                part.Header.Length = index < count - 1 ? ObjectSerializer.MaxPayloadLength : (packet.Header.Length - offset);
                part.Body = new Byte[part.Header.Length];
                System.Buffer.BlockCopy(packet.Body, offset, part.Body, 0, part.Header.Length);

                offset += part.Header.Length;

                var bytes = ObjectSerializer.BuildPacket(part);
                TrySend(bytes, 0, bytes.Length);
            }
        }
        else
        {
            // A zero Index or Count defaults to 1, so the receiver treats the packet as single
            // (Count not above 1) and does not buffer it as a fragment.
            if (packet.Header.Index == 0) packet.Header.Index = 1;
            if (packet.Header.Count == 0) packet.Header.Count = 1;

            var bytes = ObjectSerializer.BuildPacket(packet);
            TrySend(bytes, 0, bytes.Length);
        }

        return true;
    }

    /// <summary>
    /// Resets the plain packet parser so that parsing on a new connection starts at a packet
    /// header.
    /// </summary>
    protected override void OnConnected()
    {
        headerReceived = 0;
        headerBuffer = new Byte[ObjectSerializer.HeaderSize];
    }

    protected override void OnDataReceived(byte[] buffer, int offset, int count)
    {
        int position = 0;

        if (HasCipher())
        {
            // One buffer can hold several segments or only part of one, so the loop resumes from
            // the saved segmentReceived state each time.
            while (position < count)
            {
                // 第一步，先判断包头是否解析长度
                if (segmentReceived < 2)
                {
                    // Collects the 2-byte segment length prefix, which may be split across two
                    // calls.
                    int headerLength = Math.Min(2 - segmentReceived, count - position);
                    Buffer.BlockCopy(buffer, offset + position, segmentBuffer, segmentReceived, headerLength);

                    segmentReceived += headerLength;
                    position += headerLength;

                    if (segmentReceived == 2)
                    {
                        // Read with BitConverter, so the prefix is in host byte order. A segment
                        // whose prefix plus data would not fit segmentBuffer ends the connection.
                        segmentSize = BitConverter.ToUInt16(segmentBuffer, 0);

                        if (segmentSize + 2 > segmentBuffer.Length)
                        {
                            Log.Logger.Error("加密传输的段大小超过范围 " + ToString());
                            segmentReceived = 0;
                            Disconnect();
                            return;
                        }
                    }
                }

                // 第二步，接收段数据
                if (segmentReceived < (segmentSize + 2))
                {
                    // Bytes still missing from this segment. For example, with segmentSize 20 and
                    // segmentReceived 12, 10 bytes are still missing.
                    int dataLength = Math.Min(segmentSize - (segmentReceived - 2), count - position);

                    if (dataLength > 0)
                    {
                        Buffer.BlockCopy(buffer, offset + position, segmentBuffer, segmentReceived, dataLength);

                        segmentReceived += dataLength;
                        position += dataLength;
                    }
                }

                // 第三步，解密并接收数据
                if (segmentReceived == (segmentSize + 2))
                {
                    // Decrypts only the data after the 2-byte prefix. A segment can end in the
                    // middle of a packet, and ParsePackets keeps its own state across segments.
                    byte[] decrypted = cipher.Decrypt(segmentBuffer, 2, segmentSize);
                    ParsePackets(decrypted, 0, decrypted.Length);

                    segmentReceived = 0;
                }
            }
        }
        else
        {
            ParsePackets(buffer, offset, count);
        }
    }

    private void ParsePackets(byte[] buffer, int offset, int count)
    {
        int position = 0;

        while (position < count)
        {
            // headerReceived counts header and body bytes together. Below HeaderSize it is still
            // filling headerBuffer.
            if (headerReceived < ObjectSerializer.HeaderSize)
            {
                int headerLength = Math.Min(ObjectSerializer.HeaderSize - headerReceived, count - position);
                Buffer.BlockCopy(buffer, offset + position, headerBuffer, headerReceived, headerLength);

                headerReceived += headerLength;
                position += headerLength;

                if (headerReceived == ObjectSerializer.HeaderSize)
                {
                    currentPacket.Header = ObjectSerializer.ParseHeader(headerBuffer);

                    // The marker must match the fixed value, otherwise the stream is out of sync
                    // and the connection is dropped.
                    if (currentPacket.Header.Marker != 636490665)
                    {
                        Log.Logger.Error(string.Format("包头的标志字段不是预期的 {0} {1}", 636490665, currentPacket.Header.Marker));

                        Disconnect();
                        return;
                    }

                    if (currentPacket.Header.Length > 0)
                    {
                        // Bodies above MaxPayloadLength are refused, because Send never emits a
                        // single packet body larger than that.
                        if (currentPacket.Header.Length > ObjectSerializer.MaxPayloadLength)
                        {
                            Log.Logger.Error("加密传输的包体大小超过范围 " + ToString());
                            Disconnect();
                            return;
                        }

                        currentPacket.Body = new byte[currentPacket.Header.Length];
                    }
                    else
                        currentPacket.Body = null;
                }
            }

            // The write position in Body is headerReceived - HeaderSize. For example, with Length
            // 100 and 40 body bytes already copied, up to 60 more go to Body[40].
            if (currentPacket.Header.Length > 0 && headerReceived >= ObjectSerializer.HeaderSize && headerReceived < (currentPacket.Header.Length + ObjectSerializer.HeaderSize))
            {
                int bodyLength = Math.Min(currentPacket.Header.Length - (headerReceived - ObjectSerializer.HeaderSize), count - position);

                if (bodyLength > 0)
                {
                    Buffer.BlockCopy(buffer, offset + position, currentPacket.Body, headerReceived - ObjectSerializer.HeaderSize, bodyLength);

                    headerReceived += bodyLength;
                    position += bodyLength;
                }
            }

            // A zero-length packet completes as soon as its header is parsed, because the required
            // total is then just HeaderSize.
            if (headerReceived == (currentPacket.Header.Length + ObjectSerializer.HeaderSize))
            {
                InformQueueForSending(currentPacket);

                // A fresh Packet is made because the completed one has been handed off and must
                // not be overwritten by the next parse.
                currentPacket = new Packet();
                headerReceived = 0;

                if (position != count && (GetSettings() & ConnectionOptions.ContinuousReceive) != ConnectionOptions.ContinuousReceive)
                {
                    IsConnected();
                }
            }
        }
    }

    protected override void RaiseMessageSent(object state)
    {
        var packet = (Packet)state;

        // Fragments are joined in arrival order, and only Index 1 and Index == Count are checked.
        // Index 1 starts a new copy and discards any earlier partial one.
        if (packet.Header.Count > 1)
        {
            if (packet.Header.Index == 1)
            {
                fragmentPacket = new Packet(packet);
                return;
            }

            // Fragments that arrive before any first fragment has been stored are dropped.
            if (!ReferenceEquals(fragmentPacket, default))
            {
                byte[] merged = new Byte[fragmentPacket.Body.Length + packet.Header.Length];

                Buffer.BlockCopy(fragmentPacket.Body, 0, merged, 0, fragmentPacket.Body.Length);
                Buffer.BlockCopy(packet.Body, 0, merged, fragmentPacket.Body.Length, packet.Header.Length);

                fragmentPacket.Body = merged;

                // On the last fragment the header is rewritten to describe one whole packet (Index
                // 1, Count 1, full length) before handlers see it.
                if (packet.Header.Index == packet.Header.Count)
                {
                    fragmentPacket.Header.Index = 1;
                    fragmentPacket.Header.Count = 1;
                    fragmentPacket.Header.Length = fragmentPacket.Body.Length;

                    NotifyReceived(fragmentPacket);
                }
            }
        }
        else
        {
            NotifyReceived((Packet)state);
        }
    }

    private void NotifyReceived(Packet packet)
    {
        try
        {
            // Copies the delegate into a local first, so a concurrent RemoveReceived cannot clear
            // it between the null check and the call. An exception from a handler is logged by its
            // message, and handlers later in the list are not called.
            var handler = dataReceived;
            handler?.Invoke(this, new DataReceivedEventArgs { Packet = packet });
        }
        catch (Exception ex)
        {
            Log.Logger.Error(ex.Message);
        }
    }
}
