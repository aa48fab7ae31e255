namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Represents values for specifying the gender of the user.
    /// </summary>
    public enum Gender
    {
        /// <summary>
        /// Represents an unknown gender.
        /// </summary>
        Unknown,
        /// <summary>
        /// Represents that the user is male.
        /// </summary>
        Male,
        /// <summary>
        /// Represents that the user is female.
        /// </summary>
        Female
    }
}
