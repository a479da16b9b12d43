/*
 * Each member's integer value follows its place in the list, so inserting a member shifts the
 * values of all members after it.
 */
namespace SydaTia.Game
{
    /// <summary>
    /// Panel ids registered in UIDataModule.
    /// </summary>
    public enum UIID
    {
        LogoPanel,
        GamingPanel,
        ScoreFloatMsgPanel,
        UnLockTipsPanel,
        SettingPanelNew,
        GameStartPanel,
        DyingPanel,
        SettlementPanel,
        CoinsPopPanel,
        SkinPanel,
        SuggestionPanel,
    }
}
