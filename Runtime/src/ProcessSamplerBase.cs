using System.Collections.Generic;

/// <summary>
/// Samples the machine's processes and this process's CPU use (001 <c>ProcessCpuSampler</c> on
/// Linux).
/// </summary>
internal abstract class ProcessSamplerBase
{
    public abstract List<ProcessSnapshot> GetProcessList();

    public abstract string GetProcessName(int processId);

    public abstract void Reset();

    public abstract double GetCpuUsage();
}

/// <summary>
/// One process at the last sample: CPU use in hundredths of a percent, working set in bytes.
/// </summary>
internal sealed class ProcessSnapshot
{
    public int CpuUsage { get; set; }

    public int ProcessId { get; set; }

    public int WorkingSet { get; set; }

    public string ProcessName { get; set; }
}
