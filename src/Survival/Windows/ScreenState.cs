namespace Survival.Windows
{
    // The screen the player is on (ScreenStateChange, the "ScreenState" observable, the activities' IsActual).
    // Playing on the raft with no window open is one value that callers name None, Default, Static, Game,
    // InGame, Active or Undefined; each window the HUD and the stations open has its own.
    public enum ScreenState
    {
        None = 0,
        Default = None,
        Static = None,
        Game = None,
        InGame = None,
        Active = None,
        Undefined = None,
        Backpack = 1,
        Crafting = 2,
        Pause = 3,
        Station = 4
    }
}
