namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Controls where information is loaded from.
    /// This can be from network or cache, or a combination.
    /// </summary>
    public enum DataSource
    {
        /// <summary>
        /// The explicit values fix the integer each option stands for; keep them stable.
        /// </summary>
        ReadCacheOrNetwork = 0,
        ReadNetworkOnly = 1,

    }
}
