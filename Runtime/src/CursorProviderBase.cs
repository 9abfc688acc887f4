using System.Collections.Generic;
using System.Drawing;

/// <summary>
/// Where the mouse cursor is and which standard cursor it shows (001 <c>CursorNative</c> on
/// Windows).
/// </summary>
internal abstract class CursorProviderBase
{
    private CursorTable cursorTable;

    public abstract bool GetCursorPosition(ref Point lpPoint);

    public abstract int GetCursorType();

    protected CursorTable GetCursorTable() => cursorTable ??= new CursorTable();

    /// <summary>
    /// The shared handles of the system's standard cursors; a cursor's type is its IDC_ id
    /// (32512 the arrow … 32651 help), 0 for any other cursor.
    /// </summary>
    protected sealed class CursorTable
    {
        private static readonly int[] StandardCursorIds = { 32512, 32513, 32514, 32515, 32516, 32642, 32643, 32644, 32645, 32646, 32648, 32649, 32650, 32651 };

        private readonly Dictionary<nint, int> types = new Dictionary<nint, int>();

        public CursorTable()
        {
            foreach (int id in StandardCursorIds)
            {
                types[NativeMethods.LoadCursor(0, id)] = id;
            }
        }

        public int GetCursorType(nint cursor) => types.TryGetValue(cursor, out int id) ? id : 0;
    }
}
