using System;
using System.Globalization;
using System.IO;

/// <summary>
/// The range and the output file of a connection-log export. Dates are read in the invariant
/// culture (for example 2024-05-31); a missing end means today, and a missing start the day of the
/// end.
/// </summary>
internal static class DateAndPathHelper
{
    /// <summary>
    /// The last tick of the given day.
    /// </summary>
    public static DateTime ParseEndOfDay(string date)
    {
        DateTime day = string.IsNullOrEmpty(date) ? DateTime.Today : DateTime.Parse(date, CultureInfo.InvariantCulture).Date;
        return day.AddDays(1).AddTicks(-1);
    }

    /// <summary>
    /// The first tick of the given day.
    /// </summary>
    public static DateTime ParseStartOfDay(string date, DateTime end)
    {
        return string.IsNullOrEmpty(date) ? end.Date : DateTime.Parse(date, CultureInfo.InvariantCulture).Date;
    }

    /// <summary>
    /// Makes the folder of the output file and returns the file's full path. An empty or missing
    /// path (the dates-only export) makes no folder and is handed on empty.
    /// </summary>
    public static string EnsureDirectory(string outputPath)
    {
        if (string.IsNullOrEmpty(outputPath))
            return string.Empty;
        string fullPath = Path.GetFullPath(outputPath);
        Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
        return fullPath;
    }

    /// <summary>
    /// Creates the file empty, in place of an earlier one, so that a path that cannot be written
    /// fails here and not in the runtime. An empty path makes no file.
    /// </summary>
    public static string PrepareOutputFile(string outputPath)
    {
        if (!string.IsNullOrEmpty(outputPath))
            File.Create(outputPath).Dispose();
        return outputPath;
    }
}
