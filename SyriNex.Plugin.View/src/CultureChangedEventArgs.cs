/*
 * Event data carrying a culture name; the property is set only through the constructor.
 */
using System;

namespace SyriNex.Plugin.View
{
    public sealed class CultureChangedEventArgs : EventArgs
    {
        public string CurrentCulture { get; private set; }
        
        public CultureChangedEventArgs(string currentCulture)
        {
            CurrentCulture = currentCulture;
        }
    }
}
