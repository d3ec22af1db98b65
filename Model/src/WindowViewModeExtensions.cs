namespace Model
{
    /// <summary>
    /// Helpers for EWindowViewMode values.
    /// </summary>
    public static class WindowViewModeExtensions
    {
        /// <summary>
        /// Check if focused graph in slideshow mode is on of four quadrants
        /// </summary>
        /// <param name="val">View type value</param>
        /// <returns>Focused flag</returns>
        public static bool IsFocusedOnACertainGraph(this EWindowViewMode val)
        {
            // Only the four quadrant values count as focused; every other view mode returns false.
            if (val == EWindowViewMode.LeftUpper || val == EWindowViewMode.LeftLower ||
                val == EWindowViewMode.RightUpper || val == EWindowViewMode.RightLower)
                return true;
            return false;
        }
    }
}
