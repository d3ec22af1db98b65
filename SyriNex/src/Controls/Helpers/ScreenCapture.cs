/*
 * Captures the foreground window as a bitmap: user32 gives its handle and its rectangle in screen
 * coordinates, and that part of the screen is copied into an image of the same size.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace SyriNex.Controls.Helpers
{
    /// <summary>
    /// Pictures of what is on the screen.
    /// </summary>
    public static class ScreenCapture
    {
        /// <summary>
        /// The window in the foreground, frame included, as it shows on the screen.
        /// </summary>
        public static Image CaptureActiveWindow()
        {
            RECT rect;
            if (!GetWindowRect(GetForegroundWindow(), out rect))
            {
                throw new InvalidOperationException("There is no active window to capture");
            }

            // Right and Bottom lie just past the window, so Left 100 and Right 900 give a width of
            // 800.
            var image = new Bitmap(rect.Right - rect.Left, rect.Bottom - rect.Top);
            using (var graphics = Graphics.FromImage(image))
            {
                // Copies the screen's pixels, so anything drawn over the window at that moment is
                // in the picture too.
                graphics.CopyFromScreen(rect.Left, rect.Top, 0, 0, image.Size);
            }
            return image;
        }

        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetWindowRect(IntPtr hWnd, out RECT rect);

        /// <summary>
        /// Sequential layout keeps the fields in the order Win32 fills them; reordering them would
        /// swap the coordinates.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }
    }
}
