/// <summary>
/// A mutable value type holding four native-sized fields and one int, reachable only through
/// Get/Set method pairs. The getters are readonly, so calling them on a readonly copy needs no
/// defensive copy.
/// </summary>
public struct NativeBuffer
{
    nint _BaseAddress;
    nint _Handle;
    int _Flags;
    nint _Reserved;
    nint _Context;

    public readonly nint GetBaseAddress() { return _BaseAddress; }
    public void SetBaseAddress(nint value) { _BaseAddress = value; }
    public readonly nint GetHandle() { return _Handle; }
    public void SetHandle(nint value) { _Handle = value; }
    public readonly int GetFlags() { return _Flags; }
    public void SetFlags(int value) { _Flags = value; }
    public readonly nint GetReserved() { return _Reserved; }
    public void SetReserved(nint value) { _Reserved = value; }
    public readonly nint GetContext() { return _Context; }
    public void SetContext(nint value) { _Context = value; }
}
