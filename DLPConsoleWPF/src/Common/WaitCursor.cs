/*
 * Sets Mouse.OverrideCursor for the life of a using block, with the Wait cursor by default.
 * Dispose restores the previous override, so nested instances unwind in order.
 */
using System;
using System.Windows.Input;

namespace DLPConsoleWPF.Common
{
    public class WaitCursor : IDisposable
    {
        private readonly Cursor _cursor;

        public WaitCursor(Cursor c = null)
        {
            _cursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = c ?? Cursors.Wait;
        }

        public void Dispose()
        {
            Mouse.OverrideCursor = _cursor;
        }
    }
}
