namespace ElviRix.Silverlight.Forms
{
    /// <summary>
    /// Definct featured type of game
    /// </summary>
    public enum FeaturedType
    {  
        /// <summary>
        /// featured game type.
        /// </summary>
        Featured,

        /// <summary>
        /// most online game type.
        /// </summary>
        MostOnline,

        /// <summary>
        /// hot game type.
        /// </summary>
        Hot,
        
        /// <summary>
        /// new game type.
        /// </summary>
        New,

        /// <summary>
        /// recent played game type.
        /// </summary>
        Recent
    }
}
