namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Represents te position where an ad is shown.
    /// </summary>
    public enum AdPosition
    {
        /// <summary>
        /// Represents the top of the screen.
        /// </summary>
        Top,
        /// <summary>
        /// Represent the bottom of the screen.
        /// </summary>
        Bottom
    }
}
