using System.Runtime.Versioning;

[SupportedOSPlatform("linux")]
public sealed class InotifyWatcher
{
	public readonly string WatchPath;
	protected bool UsedFallbackMode;
	private Thread? _thread;
	protected int WatchDescriptor = -1;

	public InotifyWatcher(string id, int type, int event_mask)
	{
		WatchPath = id;
		if (Environment.Is64BitProcess)
		{
			var addr = new NativeMethods.WideRect()
			{
				Left = 0,
				Top = event_mask,
				Bottom = 0,
				Right = type,
			};
			WatchDescriptor = NativeMethods.MqOpen64(id, 2, 511, ref addr);
			if (WatchDescriptor == -1)
			{
				WatchDescriptor = NativeMethods.MqOpen64(id, 66, 511, ref addr);
				if (WatchDescriptor == -1)
					throw new Exception(ResourceStringLoader.GetString(1742156313) + id + ResourceStringLoader.GetString(1742156300));

				UsedFallbackMode = true;
			}

			return;
		}

		var addr32 = new NativeMethods.IntRect()
		{
			Left = 0,
			Top = event_mask,
			Bottom = 0,
			Right = type,
		};
		WatchDescriptor = NativeMethods.MqOpen32(id, 2, 511, ref addr32);
		if (WatchDescriptor == -1)
		{
			WatchDescriptor = NativeMethods.MqOpen32(id, 66, 511, ref addr32);
			if (WatchDescriptor == -1)
				throw new Exception(ResourceStringLoader.GetString(1742156313) + id + ResourceStringLoader.GetString(1742156300));

			UsedFallbackMode = true;
		}
	}

	public bool IsFallback()
		=> UsedFallbackMode;

	public bool WriteWithTimeout(byte[] data, uint priority)
	{
		var utc = DateTime.UtcNow - new DateTime(1970, 1, 1);
		var msec = (long)utc.TotalMilliseconds + 1000;
		var timeout = new NativeMethods.Timestamp64
		{
			Seconds = (ulong)(msec / 1000),
			Nanoseconds = (msec % 1000) * 1000000
		};
		var is64Bit = false;

		if (Environment.Is64BitProcess)
			is64Bit = NativeMethods.MqTimedSend64(WatchDescriptor, data, data.Length, priority, ref timeout)
				      == 0;
		else
		{
			var timeout32 = new NativeMethods.Timestamp32
			{
				Seconds = (uint)timeout.Seconds,
				Nanoseconds = (int)timeout.Nanoseconds
			};
			is64Bit = NativeMethods.MqTimedSend(WatchDescriptor, data, data.Length, priority, ref timeout32)
				      == 0;
		}

		return is64Bit;
	}

	public void StartReading(ReadCallback callback)
	{
		_thread = new Thread(() => Run(callback))
		{
			IsBackground = true
		};
		_thread?.Start();
	}

	private void Run(ReadCallback callback)
	{
		byte[]? messageBuf = null;
		var rc = 0;

		try
		{
			var buf = new byte[0x80];
			messageBuf = buf;

			while (true)
			{
				uint priority;
				rc = NativeMethods.MqReceive(WatchDescriptor, messageBuf, messageBuf.Length, out priority);
				if (rc == -1)
					break;

				callback(messageBuf, rc, priority);
			}
		}
		catch
		{
		}
	}

	public delegate void ReadCallback(byte[] p0, int p1, uint p2);
}
