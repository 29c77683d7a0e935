/*
 * Keeps the player's persistent progress and settings: level results, lives with timed
 * restoration, paid status, tutorial and rating flags, and the best free-mode size. Awake builds a
 * Cryptor from two byte arrays and then loads the encrypted state and config files from the
 * persistent data path. When a decrypt returns null, it falls back to a new object, so the cryptor
 * must exist before any load or save. Most setters write the whole state back through SaveGS at
 * once. Level results and free-mode changes also start a cloud sync that unlocks achievements,
 * posts a score and opens the saved game, and CgsComparer reconciles the cloud and local progress.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Galrotra;

/// <summary>
/// Singleton scene object holding the GameState and GameConfig that every other manager reads
/// through Instance. Awake must call base.Awake before anything else.
/// </summary>
public class GameStateController : Singleton<GameStateController>
{
    [SerializeField]
    private GameState gameState;
    [SerializeField]
    private GameConfig config;

    #region statics

    /// <summary>
    /// Minutes, turned into LifeRestoringTimeSpan in Awake.
    /// </summary>
    public const int lifeRestoringTime = 15;
    /// <summary>
    /// Hours, turned into TellFriendsTimeSpan in Awake.
    /// </summary>
    public const int tellFriendsTime = 12;

    #endregion statics

    #region refs

    /// <summary>
    /// Read only by NeedToShowHint here; nothing in this class changes it.
    /// </summary>
    public int loseStreak;

    /// <summary>
    /// UI references switched between the free and paid look by HeartDisplay and BecomePaid.
    /// </summary>
    public Button noAds;
    public GameObject livesText;
    public GameObject infinity;
    public GameObject twitter1;
    public GameObject twitter2;

    #endregion refs

    #region Properties

    /// <summary>
    /// True once the streak reaches lsForHint, so with the value 2, the second loss in a row turns
    /// the hint on.
    /// </summary>
    public bool NeedToShowHint
    {
        get
        {
            return loseStreak >= lsForHint;
        }
    }
    /// <summary>
    /// Age after which one entry in lifesWereTakenAt is turned back into a life by
    /// LifeAutoRestoration.
    /// </summary>
    public TimeSpan LifeRestoringTimeSpan { get; private set; }
    /// <summary>
    /// Cooldown that CanTellFriends measures from tellFriendsUsedAt.
    /// </summary>
    public TimeSpan TellFriendsTimeSpan { get; private set; }

    #endregion Properties

    #region configs

    private int lsForHint = 2;
    /// <summary>
    /// Cap on lives. LifeAutoRestoration keeps lives plus pending timestamps equal to this number.
    /// </summary>
    private int maxLives = 6;

    #endregion configs

    #region Configure_Enc

    /// <summary>
    /// Null until ConfigureEnc runs. Every load and save goes through it.
    /// </summary>
    private Cryptor cryptor;
    /// <summary>
    /// Needed because ConfigureEnc changes encA and encB in place, so a second run would transform
    /// them again and yield a different key.
    /// </summary>
    private bool encConfigured = false;
    /// <summary>
    /// Both arrays are rewritten element by element through C before they are passed to the
    /// Cryptor.
    /// </summary>
    private byte[] encA = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 };
    private byte[] encB = new byte[] { 8, 7, 6, 5, 4, 3, 2, 1 };

    #endregion Configure_Enc

    #region MonoBehaviour

    /// <summary>
    /// ConfigureEnc must come before LoadGS and LoadConfig because they need the cryptor.
    /// LifeAutoRestoration runs last so lives restored while the game was closed are credited as
    /// soon as the state is loaded.
    /// </summary>
    protected override void Awake ()
    {
        base.Awake ();

        LifeRestoringTimeSpan = new TimeSpan (0, lifeRestoringTime, 0);
        TellFriendsTimeSpan = new TimeSpan (tellFriendsTime, 0, 0);

        ConfigureEnc ();
        LoadGS ();
        LoadConfig ();
        LifeAutoRestoration ();
    }

    void Start ()
    {
        // Rechecks timers every 5 seconds after a 5-second delay. The method is invoked by its
        // string name, so renaming it stops the repeat without a compile error.
        InvokeRepeating ("LifeAutoRestoration", 5f, 5f);

        // The no-ads purchase button stays clickable only while the player has not paid.
        noAds.interactable = !GetPaid ();
        HeartDisplay ();
    }

    #endregion MonoBehaviour

    #region Methods

    /// <summary>
    /// Writes to disk only when the name really changes, which avoids a file write on every replay
    /// of the same level.
    /// </summary>
    public void TryToSetLastPlayedLevel (string levelName)
    {
        if (gameState.lastPlayedLevel != levelName)
        {
            gameState.lastPlayedLevel = levelName;
            SaveGS ();
        }
    }

    /// <summary>
    /// Called when a level is won. It gives back a life at once, points lastPlayedLevel at the next
    /// level or at "FREE" when none follows, and stores the result only if it is better. Better
    /// means more remaining moves, or equal remaining moves with fewer real moves. Example: stored
    /// 3/10, then 3/8 replaces it, while 2/5 is ignored.
    /// </summary>
    public void TryToSetLevelState (Level level, int remainingMoves, int realMoves)
    {
        RestoreLife (true);

        Level nextLvl = LevelManager.Instance.GetNextLevel ();
        if (nextLvl != null)
        {
            TryToSetLastPlayedLevel (nextLvl.name);
        } else
        {
            TryToSetLastPlayedLevel ("FREE");
        }

        if (gameState.playedLevels.ContainsKey (level.name))
        {
            if (remainingMoves > gameState.playedLevels [level.name].remainingMoves)
            {
                SetLevelState (level, remainingMoves, realMoves);
            } else if (remainingMoves == gameState.playedLevels [level.name].remainingMoves)
            {
                if (realMoves < gameState.playedLevels [level.name].realMoves)
                {
                    SetLevelState (level, remainingMoves, realMoves);
                }
            }
        } else
        {
            SetLevelState (level, remainingMoves, realMoves);
        }
    }

    public string GetLastPlayedLevel ()
    {
        return gameState.lastPlayedLevel;
    }

    public int GetLives ()
    {
        return gameState.lives;
    }

    /// <summary>
    /// Paid players never lose lives and always succeed. Others fail only when lives are already 0.
    /// </summary>
    public bool TryToTakeLife ()
    {
        if (GetPaid ())
        {
            return true;
        }
            
        if (TakeLife ())
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Overwrites without comparing, because callers decide what counts as better. It then saves
    /// and pushes progress to the cloud.
    /// </summary>
    private void SetLevelState (Level level, int remainingMoves, int realMoves)
    {
        gameState.playedLevels [level.name] = new LevelState (remainingMoves, realMoves);
        SaveGS ();
        SyncProgress ();
    }

    /// <summary>
    /// Earliest timestamp among pending restorations, or the current time when none are pending.
    /// </summary>
    public DateTime OldestLifeWasTakenAt ()
    {
        DateTime oldest = DateTime.Now;
        foreach (DateTime l in gameState.lifesWereTakenAt)
        {
            if (oldest > l)
            {
                oldest = l;
            }
        }

        return oldest;
    }

    #region TellFriends

    /// <summary>
    /// Grants one immediate life, and RestoreLife runs before SaveGS so that life is written
    /// together with the new timestamp.
    /// </summary>
    public void SetTellFriendsUsedAt ()
    {
        gameState.tellFriendsUsedAt = DateTime.Now;
        RestoreLife (true);
        SaveGS ();
    }

    /// <summary>
    /// Example: if used at 09:00, this becomes true only after 21:00 the same day.
    /// </summary>
    public bool CanTellFriends
    {
        get
        {
            return DateTime.Now > gameState.tellFriendsUsedAt.Add (TellFriendsTimeSpan);
        }
    }

    #endregion TellFriends

    #region Tutorials

    /// <summary>
    /// Each tutorial setter saves at once, even when the value is unchanged.
    /// </summary>
    public bool GetTutorialShown_AllDisabled ()
    {
        return gameState.tutorialShown_AllDisabled;
    }
    public void SetTutorialShown_AllDisabled (bool toggle)
    {
        gameState.tutorialShown_AllDisabled = toggle;
        SaveGS ();
    }

    public bool GetTutorialShown_FreeMode ()
    {
        return gameState.tutorialShown_FreeMode;
    }
    public void SetTutorialShown_FreeMode (bool toggle)
    {
        gameState.tutorialShown_FreeMode = toggle;
        SaveGS ();
    }

    #endregion Tutorials

    #region FM

    public int GetHFM ()
    {
        return gameState.highestFreeMode;
    }
    /// <summary>
    /// Saves and syncs on any different value, smaller ones included. Equal values do nothing.
    /// </summary>
    public void SetHFM (int size)
    {
        if (gameState.highestFreeMode != size)
        {
            gameState.highestFreeMode = size;
            SaveGS ();
            SyncProgress ();
        }
    }

    #endregion FM

    public bool GetAlreadyRated ()
    {
        return gameState.alreadyRated;
    }
    /// <summary>
    /// One-way flag. Nothing here sets it back to false.
    /// </summary>
    public void SetAlreadyRated ()
    {
        if (!gameState.alreadyRated)
        {
            gameState.alreadyRated = true;
            SaveGS ();
        }
    }

    public bool GetPaid ()
    {
        return gameState.paid;
    }
    /// <summary>
    /// A change in paid status refills lives to maxLives and drops every pending timestamp, so
    /// restoration starts from a full, empty-timer state.
    /// </summary>
    private void SetPaid (bool paid)
    {
        if (gameState.paid != paid)
        {
            gameState.paid = paid;
            gameState.lives = maxLives;
            gameState.lifesWereTakenAt.Clear ();
            SaveGS ();
        }
    }

    /// <summary>
    /// Does nothing when already paid. Otherwise it sets the flag, disables the purchase button,
    /// shows the localized "become_paid" one-button window and refreshes the hearts UI.
    /// </summary>
    public void BecomePaid ()
    {
        if (!GetPaid ())
        {
            SetPaid (true);
            noAds.interactable = false;
            ModalWindowController.Instance.ShowWindow (
                new ModalWindowAttributes
                (
                    ModalWindowType.OneButton,
                    LocalizationManager.Instance.GetString ("become_paid"),
                    true,
                    new TextActionPair [] { new TextActionPair ("yes") }
                )
            );
            HeartDisplay ();
        }    
    }

    /// <summary>
    /// Shows the infinity sign in place of the lives counter and hides the no-ads button once paid.
    /// twitter1 stays active but loses its image and click handling, while twitter2 is shown in its
    /// place.
    /// </summary>
    public void HeartDisplay ()
    {
        livesText.SetActive (!GetPaid ());
        infinity.SetActive (GetPaid ());
        noAds.gameObject.SetActive (!GetPaid ());
        twitter2.gameObject.SetActive (GetPaid ());
        twitter1.GetComponent<Image> ().enabled = !GetPaid ();
        twitter1.GetComponent<Button> ().enabled = !GetPaid ();
    }

    public bool GetSoundMuted ()
    {
        return config.soundMuted;
    }

    /// <summary>
    /// Config setters write the config file only when the value changes.
    /// </summary>
    public void SetSoundMuted (bool muted)
    {
        if (config.soundMuted != muted)
        {
            config.soundMuted = muted;
            SaveConfig ();
        }
    }

    public bool GetCloudServices ()
    {
        return config.cloudServices;
    }

    public void SetCloudServices (bool cs)
    {
        if (config.cloudServices != cs)
        {
            config.cloudServices = cs;
            SaveConfig ();
        }
    }

    /// <summary>
    /// First pass goes backwards so RemoveAt does not shift entries not yet checked. Each timestamp
    /// older than LifeRestoringTimeSpan becomes one life. The second part restores the rule lives +
    /// pending = maxLives.
    /// </summary>
    private void LifeAutoRestoration ()
    {        
        bool changed = false;
        for (int i = gameState.lifesWereTakenAt.Count - 1; i >= 0; i--)
        {
            if (DateTime.Now - gameState.lifesWereTakenAt [i] > LifeRestoringTimeSpan)
            {
                gameState.lifesWereTakenAt.RemoveAt (i);
                RestoreLife ();
                changed = true;
            }
        }

        // Example with maxLives 6: lives 3 with 1 pending gives 2, so two timestamps dated now are
        // added and those lives return after a full period. Lives 5 with 3 pending gives -2, so
        // the two oldest entries are removed.
        int realDelta = maxLives - gameState.lifesWereTakenAt.Count - gameState.lives;
        if (realDelta > 0)
        {
            for (int i = 0; i < realDelta; i++)
            {
                gameState.lifesWereTakenAt.Add (DateTime.Now);
            }
            changed = true;
        } else if (realDelta < 0)
        {
            // Lives above the cap are clamped and every timer is dropped, since none can be
            // pending.
            if (gameState.lives > maxLives)
            {
                gameState.lives = maxLives;
                gameState.lifesWereTakenAt.Clear ();
            } else
            {
                gameState.lifesWereTakenAt.RemoveRange (0, -realDelta);
            }
            changed = true;
        }
        if (changed)
        {
            SaveGS ();
        }
    }

    /// <summary>
    /// With immediately set, the first pending timestamp is dropped so the timer count stays in
    /// step with the life given back. Lives never pass maxLives. No save is made here, so callers
    /// must persist.
    /// </summary>
    public void RestoreLife (bool immediately = false)
    {
        if (immediately)
        {
            if (gameState.lifesWereTakenAt.Count > 0)
            {
                gameState.lifesWereTakenAt.RemoveAt (0);
            }
        }

        if (gameState.lives < maxLives)
        {
            gameState.lives += 1;
        }
    }

    /// <summary>
    /// Appends a timestamp so LifeAutoRestoration can return this life later. With 0 lives nothing
    /// changes and nothing is saved.
    /// </summary>
    private bool TakeLife ()
    {
        if (gameState.lives > 0)
        {
            gameState.lifesWereTakenAt.Add (DateTime.Now);
            gameState.lives -= 1;
            SaveGS ();
            return true;
        }
        return false;
    }

    #region QUERY-METHODS

    /// <summary>
    /// Returns a new list, so callers cannot change the stored dictionary through it.
    /// </summary>
    public List<string> GetPlayedLevels ()
    {
        return new List<string> (gameState.playedLevels.Keys);
    }

    /// <summary>
    /// Looks the level up by name and then grades moves used, which is movesCountAll minus
    /// remainingMoves, against gold, silver and bronze in that order. Example: all 20, remaining 8
    /// gives 12 used. With gold 10 and silver 12 the result is Two.
    /// </summary>
    public Stars GetStars (string levelName)
    {
        if (gameState.playedLevels.ContainsKey (levelName))
        {
            Level lvl = LevelManager.Instance.GetLevelByName (levelName);
            if (lvl.movesCountAll - gameState.playedLevels [levelName].remainingMoves <= lvl.movesCountGold)
            {
                return Stars.Three;
            } else if (lvl.movesCountAll - gameState.playedLevels [levelName].remainingMoves <= lvl.movesCountSilver)
            {
                return Stars.Two;
            } else if (lvl.movesCountAll - gameState.playedLevels [levelName].remainingMoves <= lvl.movesCountBronze)
            {
                return Stars.One;
            } else
            {
                return Stars.Zero;
            }
        } else
        {
            return Stars.NotPassed;
        } 
    }

    /// <summary>
    /// Same grading as the name overload, but it uses the given Level without a lookup.
    /// </summary>
    public Stars GetStars (Level level)
    {
        if (gameState.playedLevels.ContainsKey (level.name))
        {
            if (level.movesCountAll - gameState.playedLevels [level.name].remainingMoves <= level.movesCountGold)
            {
                return Stars.Three;
            } else if (level.movesCountAll - gameState.playedLevels [level.name].remainingMoves <= level.movesCountSilver)
            {
                return Stars.Two;
            } else if (level.movesCountAll - gameState.playedLevels [level.name].remainingMoves <= level.movesCountBronze)
            {
                return Stars.One;
            } else
            {
                return Stars.Zero;
            }
        } else
        {
            return Stars.NotPassed;
        }
    }

    #endregion QUERY-METHODS

    #region PgsSync

    /// <summary>
    /// Achievements load first, and SyncingProgress runs as the callback once they are available.
    /// </summary>
    public void SyncProgress ()
    {
        GPGSManager.Instance.LoadAchievements (SyncingProgress);
    }

    /// <summary>
    /// Goes through every category. A level with no result, or any unknown value, clears all flags
    /// and ends that category's loop early. Zero to Two stars clear only the three-star flags. A
    /// category achievement is unlocked only if every level in it was passed.
    /// </summary>
    private void SyncingProgress ()
    {
        bool passedAll = true;
        bool passedAll3stars = true;
        foreach (LevelCategory lc in LevelManager.Instance.levelCategories)
        {
            bool passedCategory = true;
            bool category3stars = true;
            foreach (Level lvl in lc.levels)
            {
                switch (GetStars (lvl))
                {
                    case Stars.NotPassed:
                    default:
                        category3stars = false;
                        passedCategory = false;
                        passedAll3stars = false;
                        passedAll = false;
                        break;
                    
                    case Stars.Zero:
                    case Stars.One:
                    case Stars.Two:
                        category3stars = false;
                        passedAll3stars = false;
                        break;
                    
                    case Stars.Three:
                        // do nothing
                        break;
                }
                if (!passedCategory)
                    break;
            }
            if (passedCategory)
            {
                AchievementsManager.Instance.UnlockPassed (lc.name, category3stars);
            }
        }
        if (passedAll)
        {
            AchievementsManager.Instance.UnlockPassedAll ();
        }
        if (passedAll3stars)
        {
            AchievementsManager.Instance.UnlockPassedAll3Stars ();
        }
        // Strict comparisons, so a free-mode size of exactly 5 or 10 does not unlock its
        // achievement.
        if (gameState.highestFreeMode > 5)
        {
            AchievementsManager.Instance.UnlockPassedFM5 ();
        }
        if (gameState.highestFreeMode > 10)
        {
            AchievementsManager.Instance.UnlockPassedFM10 ();
        }
        // Example: remaining moves summing to 40 and highestFreeMode 4 give 40 + 200 = 240. A
        // free-mode value below 2 subtracts, and only a positive total is posted.
        int score = 0;
        foreach (LevelState ls in gameState.playedLevels.Values)
        {
            score += ls.remainingMoves;
        }
        score += (gameState.highestFreeMode - 2) * 100;
        if (score > 0)
        {
            AchievementsManager.Instance.PostScore (score);
        }

        GPGSManager.Instance.OpenSavedGame ();
    }

    /// <summary>
    /// Performs full comparison of loaded and in-game GameState and saves efficient variant to resultData
    /// </summary>
    /// <returns>Returns which data was more efficient</returns>
    public DataComparisonResult CgsComparer (byte [] cloudData, out byte [] resultData)
    {
        // Stays empty for the CloudBetter and Identical results, where the caller has nothing to
        // upload.
        resultData = new byte[0];
        // No cloud save yet: local data wins and is packed for upload.
        if (cloudData == null)
        {
            resultData = EncryptCloudGameState (new CloudGameState (gameState));
            return DataComparisonResult.LocalBetter;
        }

        CloudGameState cloudGameState = DecryptCloudGameState (cloudData);
        // A blob that decrypts to null is handled the same as a missing one.
        if (cloudGameState == null)
        {
            resultData = EncryptCloudGameState (new CloudGameState (gameState));
            return DataComparisonResult.LocalBetter;
        }

        // Only level presence, remainingMoves and highestFreeMode are compared. realMoves and the
        // flags never affect the result.
        bool localHasBetter = false;
        bool cloudHasBetter = false;
        // foreach cloud pair
        foreach (KeyValuePair <string, LevelState> cloudLevel in cloudGameState.playedLevels)
        {
            // if local doesn't contain this key - cloud is better
            if (!gameState.playedLevels.ContainsKey (cloudLevel.Key))
            {
                cloudHasBetter = true;
            // or else if value is higher in cloud - cloud has better value
            } else if (cloudLevel.Value.remainingMoves > gameState.playedLevels [cloudLevel.Key].remainingMoves)
            {
                cloudHasBetter = true;
            }
        }
        // foreach local pair
        foreach (KeyValuePair <string, LevelState> localLevel in gameState.playedLevels)
        {
            // if cloud doesn't contain this key - local is better
            if (!cloudGameState.playedLevels.ContainsKey (localLevel.Key))
            {
                localHasBetter = true;
            // or else if value is higher in local - local has better value
            } else if (localLevel.Value.remainingMoves > cloudGameState.playedLevels [localLevel.Key].remainingMoves)
            {
                localHasBetter = true;
            }
        }

        // highestFreeMode comparison
        if (cloudGameState.highestFreeMode > gameState.highestFreeMode)
        {
            cloudHasBetter = true;
        } else if (gameState.highestFreeMode > cloudGameState.highestFreeMode)
        {
            localHasBetter = true;
        }

        // interpreting complex comparison result
        if (cloudHasBetter && localHasBetter)
        {
            // Each side is ahead somewhere, so the best of both is written over local state and
            // also returned for upload.
            resultData = EncryptCloudGameState (CgsToGameStateMerge (cloudGameState));
            return DataComparisonResult.ResultBetter;
        }
        if (!cloudHasBetter && localHasBetter)
        {
            resultData = EncryptCloudGameState (new CloudGameState (gameState));
            return DataComparisonResult.LocalBetter;
        }
        if (cloudHasBetter && !localHasBetter) // cloud > local [+]
        {
            // Cloud is ahead with no local gains, so local state is replaced and nothing is
            // uploaded.
            CgsToGameStateOverwrite (cloudGameState);
            return DataComparisonResult.CloudBetter;
        }
        {
            // Reached when neither side is ahead, including cases that differ only in realMoves or
            // in flags.
            return DataComparisonResult.Identical;
        }
    }

    /// <summary>
    /// Copies only progress and flags. Lives, paid status, lastPlayedLevel and tellFriendsUsedAt
    /// keep their local values. Then it tells the player cloud data was loaded.
    /// </summary>
    private void CgsToGameStateOverwrite (CloudGameState cgs)
    {
        gameState.highestFreeMode = cgs.highestFreeMode;
        gameState.playedLevels = cgs.playedLevels;
        gameState.tutorialShown_AllDisabled = cgs.tutorialShown_AllDisabled;
        gameState.tutorialShown_FreeMode = cgs.tutorialShown_FreeMode;
        gameState.alreadyRated = cgs.alreadyRated;

        ModalWindowController.Instance.ShowWindow (
            new ModalWindowAttributes
            (
                ModalWindowType.OneButton,
                LocalizationManager.Instance.GetString ("cloud_data_loaded"),
                true,
                new TextActionPair [] { new TextActionPair ("yes") }
            )
        );
    }
        
    /// <summary>
    /// Starts from the local state and takes each cloud level that is missing locally or has more
    /// remaining moves, plus the larger free-mode size. The local flags carried in merged are then
    /// written back by CgsToGameStateOverwrite.
    /// </summary>
    private CloudGameState CgsToGameStateMerge (CloudGameState cgs)
    {
        CloudGameState merged = new CloudGameState (gameState);

        foreach (KeyValuePair <string, LevelState> cloudLevel in cgs.playedLevels)
        {
            if (!merged.playedLevels.ContainsKey (cloudLevel.Key))
            {
                merged.playedLevels [cloudLevel.Key] = cloudLevel.Value;
            } else
            {
                if (cloudLevel.Value.remainingMoves > merged.playedLevels [cloudLevel.Key].remainingMoves)
                {
                    merged.playedLevels [cloudLevel.Key] = cloudLevel.Value;
                }
            }
        }
        if (cgs.highestFreeMode > merged.highestFreeMode)
        {
            merged.highestFreeMode = cgs.highestFreeMode;
        }

        CgsToGameStateOverwrite (merged);
        return merged;
    }

    #endregion PgsSync

    #region Debug

    /// <summary>
    /// Writes lastPlayedLevel and each level's stored moves to the Unity log.
    /// </summary>
    private void ConsoleOutput ()
    {
        Debug.Log ("---GAMESTATE---");
        Debug.Log ("lastPlayedLevel: " + gameState.lastPlayedLevel);
        foreach (KeyValuePair <string, LevelState> lvl in gameState.playedLevels)
        {
            Debug.LogFormat ("levelName: {0} remainingMoves: {1} realMoves: {2}", lvl.Key, lvl.Value.remainingMoves, lvl.Value.realMoves);
        }
    }

    #endregion Debug

    #region fileIO

    /// <summary>
    /// A null result from DecryptFromFile gives a fresh GameState, which means starting the game
    /// over.
    /// </summary>
    public void LoadGS ()
    {
        gameState = cryptor.DecryptFromFile<GameState> (Application.persistentDataPath + "/inv.lpt");

        if (gameState == null)
        {
            gameState = new GameState ();
        }
    }

    /// <summary>
    /// Writes the whole state each time; callers throttle by saving only on changes.
    /// </summary>
    public void SaveGS ()
    {
        cryptor.EncryptToFile (Application.persistentDataPath + "/inv.lpt", gameState);
    }

    /// <summary>
    /// Deletes only the state file, not the config, and quits the application.
    /// </summary>
    public void DeleteGSDebug ()
    {
        DeleteFile ();
    }

    public void LoadConfig ()
    {
        config = cryptor.DecryptFromFile<GameConfig> (Application.persistentDataPath + "/invcfg.lpt");

        if (config == null)
        {
            config = new GameConfig ();
        }
    }

    public void SaveConfig ()
    {
        cryptor.EncryptToFile (Application.persistentDataPath + "/invcfg.lpt", config);
    }

    /// <summary>
    /// Cloud blobs use the same cryptor as the local files.
    /// </summary>
    public byte [] EncryptCloudGameState (CloudGameState cgs)
    {
        return cryptor.EncryptToArray (cgs);
    }

    public CloudGameState DecryptCloudGameState (byte [] array)
    {
        return cryptor.DecryptFromArray<CloudGameState> (array);
    }

    private void DeleteFile ()
    {
        string path = Application.persistentDataPath + "/inv.lpt";
        if (File.Exists (path))
        {
            File.Delete (path);
        }
        Application.Quit ();
    }

    #endregion fileIO

    #region Configure_Enc

    /// <summary>
    /// Returns the n-th Fibonacci number, computed iteratively. For example, n = 10 gives 55. For
    /// large n the int sum wraps around, and the byte cast keeps only the low 8 bits.
    /// </summary>
    private byte C (byte n)
    {
        int f0 = 0;
        int f1 = 1;
        for (int i = 0; i < n; i++)
        {
            int f2 = f0;
            f0 = f1;
            f1 = f2 + f1;
        }

        return (byte)f0;
    }

    /// <summary>
    /// Replaces each element of both arrays with C of itself and then builds the cryptor from them.
    /// The flag guards against a second in-place transform.
    /// </summary>
    private void ConfigureEnc ()
    {
        if (encConfigured)
            return;

        for (int i = 0; i < encA.Length; i++)
        {
            encA [i] = C (encA [i]);
        }
        for (int i = 0; i < encB.Length; i++)
        {
            encB [i] = C (encB [i]);
        }

        cryptor = new Cryptor (encA, encB);
        encConfigured = true;
    }

    #endregion Configure_Enc
    #endregion Methods
}
