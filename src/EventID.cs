namespace SydaTia.Game
{
    /// <summary>
    /// Game events sent through Qarth's EventSystem.
    /// </summary>
    public enum EventID
    {
        ChangeBullect,
        GameOver,
        GameStart,
        OnCoinsAdd,
        OnDailyGiftTimerCutDown,
        OnScoreChange,
        OnStageChange,
        Relive,
        Restart,
        ShowCombo,
    }
}
