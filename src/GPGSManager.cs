/*
 * Wraps Google Play Games for sign-in, achievements, leaderboards and one cloud save slot, mostly
 * through Unity's Social API once the Play Games platform is activated. Start configures and
 * activates the platform, and signs in on its own only when the stored cloud-services flag is on.
 * The two Show…UI methods fall back to SignInProcess, passing the requested screen as its
 * continuation. Completed achievements are kept in achievementsCache, filled by LoadAchievements
 * and read by AlreadyAchieved. Saving runs OpenSavedGame, ResolveConflict when the slot has two
 * versions, OnSavedGameOpened, LoadGame, OnSavedGameDataRead and, when the comparison calls for
 * it, SaveGame.
 */
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;


public class GPGSManager : Singleton<GPGSManager> {

    /// <summary>
    /// Starts empty, so AlreadyAchieved returns false until LoadAchievements has filled it, and an
    /// unlock before that is reported again.
    /// </summary>
    IAchievement[] achievementsCache = new IAchievement[0];

    const string saveName = "Default";

    /// <summary>
    /// LoadGame sets this before reading, so OnSavedGameDataRead can commit back to the same open
    /// slot.
    /// </summary>
    ISavedGameMetadata cachedGame;

    public bool Working {
        get {
            return UnityEngine.Social.localUser.authenticated;
        }
    }

    void Start () {
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
            .EnableSavedGames()
            .Build();

        // InitializeInstance has to run before Activate so the activated platform uses this
        // configuration.
        PlayGamesPlatform.InitializeInstance(config);

        PlayGamesPlatform.Activate();

        // A failed sign-in turns the flag off, so the next launch does not try again.
        if (GameStateController.Instance.GetCloudServices()) {
            SignIn();
        }
    }

    public void SignIn() {
        SignInProcess();
    }

    void SignInProcess(System.Action afterSigningIn = null) {

        // Buttons stay locked while the authentication callback is pending.
        GPGSButtons.Instance.Lock(true);

        UnityEngine.Social.localUser.Authenticate((bool success) => {
            
            // The outcome doubles as the stored preference: success enables cloud services and
            // failure disables them.
            GameStateController.Instance.SetCloudServices(success);

            GPGSButtons.Instance.Lock(false);

            GPGSButtons.Instance.Set();

            if (success) {

                // Progress is synced first, then the optional continuation runs, such as opening
                // the achievements screen.
                GameStateController.Instance.SyncProgress();
                if (afterSigningIn != null) {
                    afterSigningIn();
                }
            }

            else {
                
            }
        });
    }

    public void SignOut() {

        PlayGamesPlatform.Instance.SignOut();

        // Clearing the flag keeps Start from signing in again on the next launch.
        GameStateController.Instance.SetCloudServices(false);
        GPGSButtons.Instance.Set();
    }

    public void UnlockAchievement(string id) {

        // Skipped when signed out or when the cache already marks it completed; a progress of 100
        // completes the achievement.
        if (Working && !AlreadyAchieved(id)) {
            UnityEngine.Social.ReportProgress (id, 100, (bool success) => {
		    });
        }
    }

    public void ShowAchievementsUI() {

        if (Working) {
            UnityEngine.Social.ShowAchievementsUI();
        }
        else {
            SignInProcess(UnityEngine.Social.ShowAchievementsUI);
        }
    }


    /// <summary>
    /// When signed out nothing is loaded and afterLoading never runs.
    /// </summary>
    public void LoadAchievements(Action afterLoading = null) {

        if (Working) {
            UnityEngine.Social.LoadAchievements (achievements => {

                // An empty result resets the cache, so older completions are not kept.
                if (achievements.Length > 0) {
                    achievementsCache = achievements;
                }
				else {
                    achievementsCache = new IAchievement[0];
                }

                if (afterLoading != null) {
                    afterLoading();
                }
            });
        }
    }



    public bool AlreadyAchieved(string id) {

        foreach (IAchievement achievement in achievementsCache) {
            if (achievement.id == id && achievement.completed) {
                return true;
            }
        }

        return false;
    }



    public void AddScoreToLeaderboard(string leaderboardId, long score) {

        if (Working) {
            UnityEngine.Social.ReportScore(score, leaderboardId, success => { });
        }
    }

    public void ShowLeaderboardsUI()
    {

        if (Working)
        {
            PlayGamesPlatform.Instance.ShowLeaderboardUI(GPGSIds.leaderboard_invertibles);
        }
        else
        {
            SignInProcess(UnityEngine.Social.ShowLeaderboardUI);
        }
    }

    public void ShowSelectUI(){
		// Lists at most five saves, without a create option but with deletion.
		uint maxNumToDisplay = 5;
		bool allowCreateNew = false;
		bool allowDelete = true;

		ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
		savedGameClient.ShowSelectSavedGameUI("Select saved game",
			maxNumToDisplay,
			allowCreateNew,
			allowDelete,
			OnSavedGameSelected);

    }

    public void OnSavedGameSelected (SelectUIStatus status, ISavedGameMetadata game) {
		if(status == SelectUIStatus.SavedGameSelected){
		}
    }
	
    public void OpenSavedGame() {
		ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
		// Opens the single "Default" slot; true hands both conflicting versions' bytes to
		// ResolveConflict, and ReadCacheOrNetwork allows a cached copy.
		savedGameClient.OpenWithManualConflictResolution(saveName, DataSource.ReadCacheOrNetwork,
			true, ResolveConflict, OnSavedGameOpened);
    }

	/// <summary>
	/// A side with no bytes or that fails to decrypt loses; then higher highestFreeMode wins, then
	/// more played levels, then more remainingMoves per level; a full tie keeps original.
	/// </summary>
	private void ResolveConflict(IConflictResolver resolver, ISavedGameMetadata original, byte[] originalData, ISavedGameMetadata unmerged, byte[] unmergedData) {
       
		if (originalData == null) {
			resolver.ChooseMetadata(unmerged);
		}
		else if (unmergedData == null) {
			resolver.ChooseMetadata(original);
		}
		else {
		
			CloudGameState originalState = GameStateController.Instance.DecryptCloudGameState(originalData);
			CloudGameState unmergedState = GameStateController.Instance.DecryptCloudGameState(unmergedData);

			if(originalState == null){
				resolver.ChooseMetadata(unmerged);
				return;
			}
			else if(unmergedState == null){
				resolver.ChooseMetadata(original);
				return;
			}

			//our game code decides which version of the game data is the best

			if (originalState.highestFreeMode > unmergedState.highestFreeMode ) {
				resolver.ChooseMetadata(original);
				return;
			}

			if (unmergedState.highestFreeMode > originalState.highestFreeMode) {
				resolver.ChooseMetadata(unmerged);
				return;
			}
			
			// Example: both at highestFreeMode 3, original with 12 played levels and unmerged with
			// 10, so original is chosen.
			if (originalState.playedLevels.Count > unmergedState.playedLevels.Count) {
				resolver.ChooseMetadata(original);
				return;
			}

			if (unmergedState.playedLevels.Count > originalState.playedLevels.Count) {
				resolver.ChooseMetadata(unmerged);
				return;
			}
			
			// With equal counts, the first level in original's key order that is missing from
			// unmerged or has different remainingMoves decides; 4 moves left against 2 picks
			// original.
			foreach(string key in originalState.playedLevels.Keys){
				if(!unmergedState.playedLevels.ContainsKey(key)){
					resolver.ChooseMetadata(original);
					return;
				}
			
				if (originalState.playedLevels[key].remainingMoves > unmergedState.playedLevels[key].remainingMoves) {
					resolver.ChooseMetadata(original);
					return;
				}

				if (unmergedState.playedLevels[key].remainingMoves > originalState.playedLevels[key].remainingMoves) {
					resolver.ChooseMetadata(unmerged);
					return;
				}
			}
		
			resolver.ChooseMetadata(original);
		}
    }

    public void OnSavedGameOpened(SavedGameRequestStatus status, ISavedGameMetadata game) {

		if (status == SavedGameRequestStatus.Success) {
			LoadGame (game);
		}
		else {

		}
    }

	private void LoadGame(ISavedGameMetadata game) {
		ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
		cachedGame = game;
		savedGameClient.ReadBinaryData(game, OnSavedGameDataRead);
	}

	public void OnSavedGameDataRead(SavedGameRequestStatus status, byte[] data) {
        
		if (status == SavedGameRequestStatus.Success ) {
		    byte[] whichToSave;
		    // CgsComparer compares the cloud bytes with local state and returns, through
		    // whichToSave, the bytes to write back.
		    var compResult = GameStateController.Instance.CgsComparer(data, out whichToSave);

		    GC.Collect();

		    // Written back only when local or merged data beats the cloud copy and the slot is
		    // still open; otherwise the cloud data stands.
		    if (compResult == DataComparisonResult.LocalBetter || compResult == DataComparisonResult.ResultBetter) {
                if (cachedGame.IsOpen) {
                    SaveGame (cachedGame,whichToSave);
                }
            }
        }
        
	}

	private void SaveGame(ISavedGameMetadata game, byte[] dataToSave){
		ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
		// An empty metadata update leaves the save's description and play time alone and commits
		// only the bytes.
		SavedGameMetadataUpdate updatedMetadata = new SavedGameMetadataUpdate.Builder().Build();
		savedGameClient.CommitUpdate(game, updatedMetadata, dataToSave, OnSavedGameDataWritten);
	}

	public void OnSavedGameDataWritten(SavedGameRequestStatus status, ISavedGameMetadata game) {
		if (status == SavedGameRequestStatus.Success) {
		}
	}
}
