namespace SydaTia.Game
{
    /// <summary>
    /// Keys of the const table.
    /// </summary>
    public class ConstType
    {
        public const string NORMAL_HIT = "NORMAL_HIT";
        public const string COMBO_HIT = "COMBO_HIT";
        public const string BGM_MAIN = "BGM_MAIN";
    }
}
