namespace QuaraTo
{
    /// <summary>
    /// Services the platform start hands to the shared code.
    /// </summary>
    public static class AppHelper
    {
        /// <summary>
        /// Gets or sets the platform's cache of listing cells (set by MainActivity).
        /// </summary>
        public static IFastCellCache FastCellCache { get; set; }
    }
}
