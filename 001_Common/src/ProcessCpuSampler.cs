/*
 * Samples per-process CPU share and working set on Linux by reading kernel tick counters from text
 * files. Each refresh compares the current ticks of every running process, and of the whole
 * system, with those stored at the previous refresh. Results are kept in a table keyed by process
 * id, and entries for processes that are gone or unreadable are pruned. Table access is serialised
 * on one lock. The constructor records the first system baseline, and Reset clears the table so
 * that the next refresh only re-baselines. A separate pair of fields tracks the sampler's own
 * process for GetCpuUsage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Versioning;

[SupportedOSPlatform("linux")]
internal sealed class ProcessCpuSampler : ProcessSamplerBase
{
	/// <summary>
	/// One table entry per process id; LastCpuTicks carries that process's tick total from one
	/// refresh to the next.
	/// </summary>
	private sealed class ProcessSample
	{
		public int ProcessId;

		public string ProcessName;

		public bool WasSeen;

		public bool IsAlive;

		public double CpuFraction;

		public long WorkingSetBytes;

		public long LastCpuTicks;
	}

	private long lastSystemTicks;

	private bool isFirstUpdate;

	private readonly Hashtable samples;

	private readonly object syncRoot;

	private long lastOwnProcessTicks;

	private long lastOwnSystemTicks;

	public ProcessCpuSampler()
	{
		syncRoot = new object();
		isFirstUpdate = true;
		samples = new Hashtable();
		Update();
	}

	public override List<ProcessSnapshot> GetProcessList()
	{
		lock (syncRoot)
		{
			Update();
			List<ProcessSnapshot> list = new List<ProcessSnapshot>();
			foreach (ProcessSample value in samples.Values)
			{
				// CpuFraction is scaled by 10,000, so a fraction of 0.25 is reported as 2500.
				list.Add(new ProcessSnapshot
				{
					CpuUsage = (int)(value.CpuFraction * 10000.0),
					ProcessId = value.ProcessId,
					WorkingSet = (int)value.WorkingSetBytes,
					ProcessName = value.ProcessName
				});
			}
			return list;
		}
	}

	public override string GetProcessName(int processId)
	{
		lock (syncRoot)
		{
			if (samples.ContainsKey(processId))
			{
				return ((ProcessSample)samples[processId]).ProcessName;
			}
			return string.Empty;
		}
	}

	public override void Reset()
	{
		lock (syncRoot)
		{
			isFirstUpdate = true;
			samples.Clear();
		}
	}

	/// <summary>
	/// This method does not take the lock and uses its own baseline fields, separate from Update.
	/// The first call only stores the system ticks and returns 0. Later calls return a percentage,
	/// for example 50 process ticks over 200 system ticks gives 25.0.
	/// </summary>
	public override double GetCpuUsage()
	{
		long systemTicks = ReadSystemTicks();
		if (lastOwnSystemTicks == 0L)
		{
			lastOwnSystemTicks = systemTicks;
			return 0.0;
		}
		long elapsedTicks = systemTicks - lastOwnSystemTicks;
		long processTicks = ReadProcessTicks(Process.GetCurrentProcess().Id);
		long val = processTicks - lastOwnProcessTicks;
		val = Math.Max(val, 0L);
		lastOwnProcessTicks = processTicks;
		lastOwnSystemTicks = systemTicks;
		return (double)val / (double)elapsedTicks * 100.0;
	}

	/// <summary>
	/// On the first call after construction or Reset this only records the baseline, so every
	/// sample produced afterwards covers a full interval.
	/// </summary>
	private void Update()
	{
		long systemTicks = ReadSystemTicks();
		if (isFirstUpdate)
		{
			isFirstUpdate = false;
			lastSystemTicks = systemTicks;
			return;
		}
		long elapsedTicks = systemTicks - lastSystemTicks;
		// Every entry is first marked dead; only processes that are listed again and read without
		// error are marked alive, so vanished processes are pruned below.
		foreach (ProcessSample value in samples.Values)
		{
			value.IsAlive = false;
		}
		Process[] processes = Process.GetProcesses();
		foreach (Process process in processes)
		{
			ProcessSample sample = (samples.ContainsKey(process.Id) ? ((ProcessSample)samples[process.Id]) : new ProcessSample());
			try
			{
				sample.WasSeen = true;
				sample.ProcessId = process.Id;
				sample.ProcessName = process.ProcessName;
				long val = ReadProcessTicks(process.Id) - sample.LastCpuTicks;
				val = Math.Max(val, 0L);
				sample.CpuFraction = (double)val / (double)elapsedTicks;
				sample.LastCpuTicks = ReadProcessTicks(process.Id);
				sample.WorkingSetBytes = process.WorkingSet64;
				sample.IsAlive = true;
			}
			catch (Exception)
			{
				sample.IsAlive = false;
			}
			samples[process.Id] = sample;
		}
		// Keys are collected first because a Hashtable cannot be modified while its keys are being
		// enumerated.
		List<int> list = new List<int>();
		foreach (int key in samples.Keys)
		{
			if (!((ProcessSample)samples[key]).IsAlive)
			{
				list.Add(key);
			}
		}
		foreach (int item in list)
		{
			samples.Remove(item);
		}
		lastSystemTicks = systemTicks;
	}

	/// <summary>
	/// Reads the first line of a counter file, skips its leading label token and sums the next four
	/// numeric fields.
	/// </summary>
	private static long ReadSystemTicks()
	{
		long result;
		using (StreamReader streamReader = new StreamReader(ResourceStringDecoder.DecodeString(923218651)))
		{
			result = streamReader.ReadLine().Split(new char[1] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Skip(1)
				.Take(4)
				.Select((string s) => long.Parse(s))
				.Sum();
		}
		return result;
	}

	/// <summary>
	/// Builds a per-process file path around the id, skips the first 13 space-separated fields and
	/// sums the next two.
	/// </summary>
	private static long ReadProcessTicks(int processId)
	{
		return File.ReadAllText(ResourceStringDecoder.DecodeString(923218602) + processId + ResourceStringDecoder.DecodeString(923218621)).Split(new char[1] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Skip(13)
			.Take(2)
			.Select((string s) => long.Parse(s))
			.Sum();
	}
}
