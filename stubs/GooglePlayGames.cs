// Stand-in for the Google Play Games plugin (a sign-in service and a game server): signing in
// always succeeds; achievements and scores it is told are kept for the session and printed by the
// achievements and leaderboard screens; saved games are files in a folder under the persistent
// data path. A file "NAME.unmerged" beside "NAME.sav" is a version another device wrote: opening
// the saved game then hands both to the conflict callback, and the chosen one stays.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        static PlayGamesPlatform instance;
        readonly Dictionary<string, double> achievements = new Dictionary<string, double>();
        readonly Dictionary<string, long> scores = new Dictionary<string, long>();
        readonly SavedGameClient savedGames = new SavedGameClient();
        bool signedIn;

        /// <summary>
        /// Null until InitializeInstance runs, unlike the plugin, which makes a default instance
        /// when it is first asked for one.
        /// </summary>
        public static PlayGamesPlatform Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The configuration is ignored here, unlike the plugin, which builds its client from it.
        /// </summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            instance = new PlayGamesPlatform();
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = instance;
            return instance;
        }

        public ILocalUser localUser
        {
            get { return this; }
        }

        public bool authenticated
        {
            get { return signedIn; }
        }

        public ISavedGameClient SavedGame
        {
            get { return savedGames; }
        }

        public void Authenticate(Action<bool> callback)
        {
            signedIn = true;
            Console.WriteLine("[gpgs] signed in");
            callback(true);
        }

        public void SignOut()
        {
            signedIn = false;
            Console.WriteLine("[gpgs] signed out");
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            achievements[achievementID] = progress;
            Console.WriteLine($"[gpgs] achievement {achievementID}: {progress}%");
            callback(true);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!scores.TryGetValue(board, out long best) || score > best)
            {
                scores[board] = score;
            }
            Console.WriteLine($"[gpgs] score {score} posted to {board}");
            callback(true);
        }

        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            callback(achievements.Select(a => (IAchievement)new Achievement(a.Key, a.Value >= 100)).ToArray());
        }

        public void ShowAchievementsUI()
        {
            Console.WriteLine("[gpgs] achievements: " + (achievements.Count == 0 ? "none" : string.Join(", ", achievements.Keys)));
        }

        public void ShowLeaderboardUI()
        {
            foreach (string board in scores.Keys.DefaultIfEmpty(null))
            {
                ShowLeaderboardUI(board);
            }
        }

        public void ShowLeaderboardUI(string leaderboardId)
        {
            Console.WriteLine(leaderboardId != null && scores.TryGetValue(leaderboardId, out long best)
                ? $"[gpgs] leaderboard {leaderboardId}: best score {best}"
                : $"[gpgs] leaderboard {leaderboardId}: no score");
        }

        class Achievement : IAchievement
        {
            public Achievement(string id, bool completed)
            {
                this.id = id;
                this.completed = completed;
            }

            public string id { get; }

            public bool completed { get; }
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            public Builder EnableSavedGames()
            {
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }

    // Declarations only, for the plugin fragments in src/ that nothing calls.
    public enum CommonStatusCodes
    {
    }

    public class PlayerStats
    {
    }
}

namespace GooglePlayGames.Native.PInvoke
{
    public class PlatformConfiguration
    {
    }
}

namespace Com.Google.Android.Gms.Common.Api
{
    public class Status
    {
    }

    public class PendingResult<R>
    {
    }

    public class GoogleApiClient
    {
    }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    public class Stats_LoadPlayerStatsResultObject
    {
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus
    {
        Success = 1,
        BadInputError = -4
    }

    public enum SelectUIStatus
    {
        SavedGameSelected = 1,
        UserClosedUI = 2
    }

    public interface ISavedGameMetadata
    {
        bool IsOpen { get; }

        string Filename { get; }
    }

    public interface IConflictResolver
    {
        void ChooseMetadata(ISavedGameMetadata chosenMetadata);
    }

    public delegate void ConflictCallback(IConflictResolver resolver, ISavedGameMetadata original, byte[] originalData, ISavedGameMetadata unmerged, byte[] unmergedData);

    public struct SavedGameMetadataUpdate
    {
        public class Builder
        {
            public SavedGameMetadataUpdate Build()
            {
                return new SavedGameMetadataUpdate();
            }
        }
    }

    public interface ISavedGameClient
    {
        // The plugin's DataSource enum stands in src/ with its other fragments, so it comes in as
        // an Enum here.
        void OpenWithManualConflictResolution(string filename, Enum source, bool prefetchDataOnConflict, ConflictCallback conflictCallback, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback);

        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);

        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);

        void ShowSelectSavedGameUI(string uiTitle, uint maxDisplayedSavedGames, bool showCreateSaveUI, bool showDeleteSaveUI, Action<SelectUIStatus, ISavedGameMetadata> callback);
    }

    class SavedGameClient : ISavedGameClient
    {
        class Metadata : ISavedGameMetadata
        {
            public string path;

            public bool IsOpen { get; set; }

            public string Filename { get; set; }
        }

        class Resolver : IConflictResolver
        {
            public ISavedGameMetadata chosen;

            public void ChooseMetadata(ISavedGameMetadata chosenMetadata)
            {
                chosen = chosenMetadata;
            }
        }

        static string Folder
        {
            get { return Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "cloud")).FullName; }
        }

        static byte[] Read(string path)
        {
            return File.Exists(path) ? File.ReadAllBytes(path) : null;
        }

        /// <summary>
        /// The source is ignored, and both versions' data are passed even when
        /// prefetchDataOnConflict is false, whereas the plugin then passes null data. If the
        /// callback chooses neither version, the original stays and opening goes on at once, where
        /// the plugin waits for a choice.
        /// </summary>
        public void OpenWithManualConflictResolution(string filename, Enum source, bool prefetchDataOnConflict, ConflictCallback conflictCallback, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback)
        {
            var original = new Metadata { Filename = filename, path = Path.Combine(Folder, filename + ".sav"), IsOpen = true };
            var unmerged = new Metadata { Filename = filename, path = Path.Combine(Folder, filename + ".unmerged") };
            if (File.Exists(unmerged.path))
            {
                var resolver = new Resolver();
                conflictCallback(resolver, original, Read(original.path), unmerged, Read(unmerged.path));
                if (resolver.chosen == unmerged)
                {
                    File.Copy(unmerged.path, original.path, true);
                }
                File.Delete(unmerged.path);
                Console.WriteLine("[gpgs] saved game conflict resolved: kept the " + (resolver.chosen == unmerged ? "unmerged" : "original") + " version");
            }
            completedCallback(SavedGameRequestStatus.Success, original);
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            if (!metadata.IsOpen)
            {
                completedCallback(SavedGameRequestStatus.BadInputError, null);
                return;
            }
            completedCallback(SavedGameRequestStatus.Success, Read(((Metadata)metadata).path) ?? new byte[0]);
        }

        /// <summary>
        /// Here the open state is not checked and the metadata update is not applied, whereas the
        /// plugin refuses metadata that is not open and stores the description and play time the
        /// update gives.
        /// </summary>
        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            var open = (Metadata)metadata;
            File.WriteAllBytes(open.path, updatedBinaryData);
            open.IsOpen = false;
            Console.WriteLine($"[gpgs] saved game {open.Filename} written ({updatedBinaryData.Length} bytes)");
            callback(SavedGameRequestStatus.Success, open);
        }

        /// <summary>
        /// No UI appears and no game can be picked: the callback always gets UserClosedUI with null
        /// and the create and delete flags are ignored, whereas the plugin lets the player choose a
        /// saved game.
        /// </summary>
        public void ShowSelectSavedGameUI(string uiTitle, uint maxDisplayedSavedGames, bool showCreateSaveUI, bool showDeleteSaveUI, Action<SelectUIStatus, ISavedGameMetadata> callback)
        {
            var games = Directory.GetFiles(Folder, "*.sav").Take((int)maxDisplayedSavedGames)
                .Select(p => $"{Path.GetFileNameWithoutExtension(p)} ({File.GetLastWriteTime(p):yyyy-MM-dd HH:mm})");
            Console.WriteLine($"[gpgs] {uiTitle}: " + string.Join(", ", games.DefaultIfEmpty("no saved games")));
            callback(SelectUIStatus.UserClosedUI, null);
        }
    }
}
