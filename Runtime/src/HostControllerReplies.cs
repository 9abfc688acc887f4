using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// The runtime's messages on the pipe become <see cref="RuntimeService.TVMessage"/> calls. A
/// reply carries the code of its request (10, 29, 39, 52, 56, 58, 61, 64, 67); status changes come
/// unasked under 23, the code that asks for them on the first open, and errors under 24, the code
/// of an error report. Other codes are not for this client and are dropped.
/// </summary>
sealed partial class HostController
{
    internal void HandleHostCallback(OutgoingMessage message)
    {
        byte[] data = message.Payload ?? Array.Empty<byte>();
        switch ((int)message.TLPPacket.ID_nSharedIDTLPType)
        {
            case 10:
                Raise(AppEventKind.ServerConnection, (RemoteControlResult)ReadInt(data));
                break;
            case 23:
                Raise(AppEventKind.AnonymousChanged, Read<StatusChangedEventArgs>(data));
                break;
            case 24:
                Raise(AppEventKind.Error, Read<ErrorReport>(data));
                break;
            case 29:
                Raise(AppEventKind.SupervisorsList, ReadSupervisors(data));
                break;
            case 39:
                Raise(AppEventKind.ConnectionLogsNoInteractiveExportCompleted, ReadInt(data));
                break;
            case 52:
                Raise(AppEventKind.DeviceOpenRequestAssistanceNoInteractiveReply, Read<DeviceOpenRequestAssistanceNoInteractiveReply>(data));
                break;
            case 56:
                Raise(AppEventKind.DeviceCloseRequestAssistanceNoInteractiveReply, Read<ConnectionHolder>(data));
                break;
            case 58:
                Raise(AppEventKind.DeviceCanRequestAssistanceNotify, Read<DeviceCanRequestAssistanceNotify>(data));
                break;
            case 61:
                Raise(AppEventKind.DeviceCloseRequestAssistanceReply, Read<ConnectionHolder>(data));
                break;
            case 64:
                Raise(AppEventKind.RequestAssistanceIntialValue, Read<RequestAssistanceIntialValue>(data));
                break;
            case 67:
                Raise(AppEventKind.DeviceRequireInfoForAssistanceRequestNotify, Read<DeviceRequireInfoForAssistanceRequestNotify>(data));
                break;
        }
    }

    void Raise(AppEventKind kind, object payload) => TVMessage?.Invoke(kind, payload);

    /// <summary>
    /// A payload shorter than its type reads as zeros past its end.
    /// </summary>
    static T Read<T>(byte[] data) where T : struct
    {
        byte[] bytes = new byte[Marshal.SizeOf<T>()];
        Array.Copy(data, bytes, Math.Min(data.Length, bytes.Length));
        return StructMarshaler.FromBytes<T>(bytes);
    }

    static int ReadInt(byte[] data) => data.Length < sizeof(int) ? 0 : BitConverter.ToInt32(data, 0);

    static List<UserEntry> ReadSupervisors(byte[] data)
    {
        int size = Marshal.SizeOf<SupervisorRecord>();
        var list = new List<UserEntry>();
        for (int offset = 0; offset + size <= data.Length; offset += size)
        {
            SupervisorRecord record = StructMarshaler.FromBytesAt<SupervisorRecord>(data, offset);
            list.Add(new UserEntry { bel = record.bel, bem = record.bem, ben = record.ben, beo = record.beo });
        }
        return list;
    }
}
