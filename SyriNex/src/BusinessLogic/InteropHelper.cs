namespace SyriNex.BusinessLogic
{
    using System;
    using System.Windows;
    using System.Runtime.InteropServices;
    using System.Windows.Interop;

    /// <summary>
    /// A class for helping with tasks that requires calling unmanaged code.
    /// </summary>
    public static class InteropHelper
    {
        #region Constants

        /// <summary>
        /// A constant indicating the GWL_STYLE identifier for win32 api.
        /// </summary>
        private const int GWL_STYLE = -16;

        /// <summary>
        /// A constant indicating the WS_SYSMENU flag for win32 api.
        /// </summary>
        private const int WS_SYSMENU = 0x80000;

        #endregion

        #region Methods

        #region Unmanaged windows methods

        /// <summary>
        /// Retrieves information about the specified window.
        /// </summary>
        /// <param name="hWnd">A handle to the window and, indirectly, the class to which the window belongs.</param>
        /// <param name="nIndex"> The zero-based offset to the value to be retrieved.</param>
        /// <returns>If the function succeeds, the return value is the requested value. 
        /// If the function fails, the return value is zero.</returns>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        /// <summary>
        /// Changes an attribute of the specified window.
        ///</summary>
        /// <param name="hWnd">A handle to the window and, indirectly, the class to which the window belongs.</param>
        /// <param name="nIndex">The zero-based offset to the value to be set.</param>
        /// <param name="dwNewLong">The replacement value.</param>
        /// <returns>If the function succeeds, the return value is the previous value of the specified 32-bit integer.
        /// If the function fails, the return value is zero.</returns>
        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        #endregion

        /// <summary>
        /// Hides the close button of the window supplied.
        /// </summary>
        /// <param name="window">
        /// The window.
        /// </param>
        public static void HideWindowCloseButton(Window window)
        {
            // The window must already have a native handle; before it is shown, Handle is zero and
            // the style calls do nothing useful.
            var currWindow = new WindowInteropHelper(window);
            // A failed read returns zero, and writing zero back below would clear every style bit.
            var windowLong = GetWindowLong(currWindow.Handle, GWL_STYLE);
            // Clearing only the system-menu bit keeps the other style flags; the menu and close
            // button go, but Alt+F4 is not blocked here.
            SetWindowLong(currWindow.Handle, GWL_STYLE, windowLong & ~WS_SYSMENU);
        }

        #endregion
    }
}
