/*
 * Holds the subset of the saved game state that is synced to the cloud. It copies progress,
 * tutorial and rating flags from a GameState; playedLevels is shared by reference, not copied.
 */
using System.Collections.Generic;

[System.Serializable]
public class CloudGameState
{
    public int highestFreeMode = 2;
    public Dictionary<string, LevelState> playedLevels = new Dictionary<string, LevelState>();

    public bool tutorialShown_AllDisabled;
    public bool tutorialShown_FreeMode;

    public bool alreadyRated;

    public CloudGameState(GameState gameState)
    {
        this.highestFreeMode = gameState.highestFreeMode;
        this.playedLevels = gameState.playedLevels;
        this.tutorialShown_AllDisabled = gameState.tutorialShown_AllDisabled;
        this.tutorialShown_FreeMode = gameState.tutorialShown_FreeMode;
        this.alreadyRated = gameState.alreadyRated;
    }
}
