using System;
using System.IO;
using Serilog;

/// <summary>
/// Represents an active binary log file.
/// Implements IDisposable to guarantee the file is closed.
/// </summary>
public sealed class LogFileWriter : WriterBase, IDisposable
{
    #region Private Fields

    private string _filePath;
    private BinaryWriter _writer;
    private bool _disposed;

    #endregion

    #region Properties

    /// <summary>
    /// Checks if the internal writer is currently open and ready for writes.
    /// </summary>
    public bool IsOpen => !string.IsNullOrEmpty(_filePath) && _writer?.BaseStream?.CanWrite == true;

    #endregion

    #region Public Methods

    /// <summary>
    /// Checks if the passed path identifies the file currently managed by this wrapper.
    /// </summary>
    public bool IsCurrentPath(string path)
    {
        // This is false once the file is closed, even if the path matches the last file.
        return IsOpen && _filePath == path;
    }

    /// <summary>
    /// Attaches the wrapper to a new file to write logs.
    /// </summary>
    public void Open(string path)
    {
        // Opening over an open file closes the previous handle first, so one instance never holds
        // two.
        if (IsOpen)
        {
            Log.Logger.Warning(StringTable.Lookup(998805983) + _filePath + StringTable.Lookup(998805535));
            Close2();
        }

        _filePath = path;
        // Append creates a missing file and keeps existing content. If File.Open throws, the new
        // path is kept but _writer stays null, so IsOpen stays false.
        _writer = new BinaryWriter(File.Open(_filePath, FileMode.Append));
    }

    /// <summary>
    /// Writes binary array bytes into the attached file.
    /// </summary>
    public void Write(byte[] data)
    {
        if (!IsOpen)
            throw new InvalidOperationException(StringTable.Lookup(998805526));

        // A null data array throws NullReferenceException here.
        _writer.Write(data, 0, data.Length);
    }

    /// <summary>
    /// Closes the underlying file handle and clears the wrapper state.
    /// </summary>
    public void Close2()
    {
        // A second call does nothing further because the writer is already null.
        _writer?.Close();
        _writer = null;
        _filePath = null;
    }

    #endregion

    #region IDisposable Implementation

    /// <summary>
    /// Protected method to handle actual disposal pattern.
    /// </summary>
    protected void Dispose(bool disposing)
    {
        // Only the first call closes the file.
        if (!_disposed)
        {
            if (disposing)
            {
                Close2();
            }
            _disposed = true;
        }
    }

    /// <summary>
    /// Closes the attached file.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    #endregion
}
