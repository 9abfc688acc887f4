/*
 * Holds two runtime helpers. FieldOrderRegistry checks that each public field of a type has
 * exactly one FieldIdAttribute, with ids starting at 0 and ending at count minus one. It returns
 * the fields sorted by FieldOrderComparer and answers lookups from a shared type-to-fields cache.
 * SecureSocketConnection wraps a Socket in a SecureChannel and forwards asynchronous send and
 * receive calls, state queries and static certificate operations to it. After Dispose, its Begin
 * and End calls become no-ops or return sentinel values.
 */
using System;
using System.Net.Sockets;
using System.IO;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Linq;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using BrandingResources;

internal static partial class FieldOrderRegistry
{
  // One registry with 001/src/FieldOrderRegistry.cs, whose static constructor fills the cache.
  private static Dictionary<Type, FieldInfo[]> fieldCache => packageTypeToPackageFieldInfo;
  /// <summary>
  /// Keeps only types that carry exactly one SerializableTypeAttribute, counting inherited ones, so
  /// types with none are dropped.
  /// </summary>
  private static Type[] GetSerializableTypes(Assembly assembly)
  {
    Type[] types = assembly.GetTypes();
    return Enumerable.ToArray<Type>(Enumerable.Where<Type>(types,
      (Type type) => type.GetCustomAttributes(typeof(SerializableTypeAttribute), true).Length == 1));
  }
  private static bool IsValidType(Type type)
  {
    // Order matters: IdsAreContiguous reads element [0] of each field's attribute array, which
    // would throw for a field that has no FieldIdAttribute.
    if (!AllFieldsHaveIds(type))
    {
      return false;
    }
    return IdsAreContiguous(type);
  }
  private static bool AllFieldsHaveIds(Type type)
  {
    FieldInfo[] fields = type.GetFields();
    return Enumerable.All<FieldInfo>(fields,
      (FieldInfo field) => field.GetCustomAttributes(typeof(FieldIdAttribute), true).Length == 1);
  }
  private static bool IdsAreContiguous(Type type)
  {
    List<int> list = new List<int>();
    foreach (FieldInfo field in type.GetFields())
    {
      FieldIdAttribute attribute = field.GetCustomAttributes(typeof(FieldIdAttribute), true)[0] as FieldIdAttribute;
      list.Add(attribute.GetId());
    }
    // After sorting, only the two ends are checked. For ids {2,0,1} the sorted list is 0,1,2, the
    // first is 0 and the last is 2, which equals Count - 1, so it passes; {1,2,3} fails because it
    // starts at 1.
    list.Sort();
    // A type with no public fields counts as valid.
    if (list.Count == 0)
    {
      return true;
    }
    return list[0] == 0 && list[list.Count - 1] == list.Count - 1;
  }
  private static FieldInfo[] GetOrderedFields(Type type)
  {
    if (!IsValidType(type))
    {
      // The message is a resource format string filled with the type's name.
      throw new Exception(
        string.Format(ResourceStrings.GetString(-64292714), (object)type.Name)
      );
    }
    FieldInfo[] fieldInfoArray = type.GetFields();
    Array.Sort<FieldInfo>(fieldInfoArray, (IComparer<FieldInfo>)(new FieldOrderComparer()));
    return fieldInfoArray;
  }
  public static FieldInfo[] GetFields<T>()
  {
    return GetFields(typeof(T));
  }
  public static FieldInfo[] GetFields(Type type)
  {
    FieldInfo[] result = null;
    // Only the cache is consulted and fields are never computed on demand, so an unregistered type
    // throws a bare Exception. The array handed back is the cached instance itself, so changing it
    // changes what later lookups return.
    if (!fieldCache.TryGetValue(type, out result))
    {
      throw new Exception();
    }
    return result;
  }
}
internal sealed class SecureSocketConnection : IDisposable
{
  private readonly Socket socket;
  private SecureChannel channel;
  private bool disposed;
  /// <summary>
  /// The channel gets true only when type is TransportMode.SSL, and leaveOpen is passed through
  /// unchanged.
  /// </summary>
  public SecureSocketConnection(Socket socket, TransportMode type, bool leaveOpen = false)
  {
    this.socket = socket;
    channel = new SecureChannel(socket, type == TransportMode.SSL, leaveOpen);
  }
  public string DescribeConnection()
  {
    // Channel is null after Dispose2, so a disposed connection describes itself as an empty
    // string.
    if (channel == null)
    {
      return string.Empty;
    }
    string text =
      ResourceStrings.GetString(-64291645) + channel.cvh().cyn();
    // The middle segment is added only when cyn() differs from the resource string it is compared
    // with.
    if (channel.cvh().cyn() !=
      ResourceStrings.GetString(-64291628))
    {
      text =
        text +
          ResourceStrings.GetString(-64291610) +
            channel.cvh().cyp() +
              ResourceStrings.GetString(-64291585) +
                channel.cvh().cyr();
    }
    return
      text +
        ResourceStrings.GetString(-64291690) +
          channel.cvh().cyt() +
            ResourceStrings.GetString(-64291669) +
              channel.cvh().cyv();
  }
  public ConnectionState2 GetConnectionState()
  {
    if (channel == null)
    {
      // A disposed connection also reports NOT_CONNECTED.
      return ConnectionState2.NOT_CONNECTED;
    }
    return channel.cvh().cyf();
  }
  public Socket GetSocket()
  {
    return socket;
  }
  internal void BeginSendText(string value, AsyncCallback callback, object state)
  {
    // After disposal these calls silently do nothing, and the ones that return values give null,
    // so callers must check for that.
    if (disposed)
    {
      return;
    }
    channel.cvl(value, callback, state);
  }
  internal void BeginReceive(AsyncCallback callback, object state)
  {
    if (disposed)
    {
      return;
    }
    channel.cvn(callback, state);
  }
  internal IAsyncResult BeginSendBytes(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
  {
    if (disposed)
    {
      return null;
    }
    return channel.cvr(buffer, offset, count, callback, state);
  }
  internal IAsyncResult BeginWriteBytes(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
  {
    if (disposed)
    {
      return null;
    }
    return channel.cvp(buffer, offset, count, callback, state);
  }
  internal void EndSendText(IAsyncResult result)
  {
    if (disposed)
    {
      return;
    }
    channel.cvm(result);
  }
  internal void EndSendBytes(IAsyncResult result)
  {
    if (disposed)
    {
      return;
    }
    channel.cvo(result);
  }
  internal void EndWriteBytes(IAsyncResult result)
  {
    if (disposed)
    {
      return;
    }
    channel.cvs(result);
  }
  internal int EndReceiveCount(IAsyncResult result)
  {
    if (disposed)
    {
      // A result of -1 means the connection was disposed, not that a receive happened.
      return -1;
    }
    return channel.cvq(result);
  }
  public static void ClearTrustedCertificate(string value)
  {
    SecureChannel.cvc(value);
  }
  public static X509Certificate2 LoadCertificate(string file)
  {
    return SecureChannel.cvd(file);
  }
  public static void InstallCertificate(X509Certificate2 certificate)
  {
    SecureChannel.cve(certificate);
  }
  public static bool VerifyCertificate(string value, string issuer, string subject)
  {
    return SecureChannel.cvf(value, issuer, subject);
  }
  public static void StoreCertificate(string hostname, string ipAddress)
  {
    SecureChannel.cvg(hostname, ipAddress);
  }
  public X509Certificate2 GetLocalCertificate()
  {
    return channel.cvk();
  }
  public void Dispose()
  {
    Dispose2(true);
  }
  /// <summary>
  /// Exceptions from channel.Dispose are swallowed and the channel is cleared, while the socket
  /// field itself is not disposed here. Disposed is set true even when disposing is false, so a
  /// later call with true skips channel cleanup.
  /// </summary>
  protected void Dispose2(bool disposing)
  {
    if (!disposed)
    {
      if (disposing)
      {
        try
        {
          if (channel != null)
          {
            channel.Dispose();
          }
        }
        catch (Exception)
        {
        }
        channel = null;
      }
    }
    disposed = true;
  }
}
