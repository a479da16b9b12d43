namespace SydaTia.Game
{
    /// <summary>
    /// Skin shop pages; the value is the page index and the name is the Type column of the bullet theme table.
    /// </summary>
    public enum SkinType
    {
        Coins1,
        AD4,
        Boss,
    }
}
