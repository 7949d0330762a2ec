namespace AppSettings
{
    /// <summary>
    /// Scenes named by their build index.
    /// </summary>
    public enum LocationsTypes
    {
        /// <summary>
        /// The boss room; no other scene uses index 7 (0 loading, 1 start, 2 town, 3 road, 5 and 6
        /// arena).
        /// </summary>
        Bossroom = 7
    }
}
