/*
 * Checks the rules beneath the features straight on the singletons rather than through button
 * presses. Most tests set up state by writing into TestGame.State or by encrypting a built
 * GameState with the controller, then call a single method and read its answer or the state it
 * left. Cells are compared as integer coordinates taken from their transforms, and the cloud tests
 * build saves from (level, remaining moves) pairs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules and branches the features rest on, related cases grouped.
/// </summary>
public class RuleTests
{
    /// <summary>
    /// The pairs are sorted, so the comparisons do not depend on the order in which the game keeps
    /// connected cells.
    /// </summary>
    static (int, int)[] Connections(int x, int y)
    {
        return TestGame.CellAt(x, y).connectedCells.Select(c => ((int)c.transform.position.x, (int)c.transform.position.y)).OrderBy(p => p).ToArray();
    }

    [Fact]
    public void ConnectionsFollowEachCellsType()
    {
        using var game = new TestGame();
        game.StartAt("B2");
        // On B2, (0, 0) connects along its row and column, while (1, 1) connects to the four
        // corners.
        Assert.Equal(new[] { (0, 1), (0, 2), (1, 0), (2, 0) }, Connections(0, 0));
        Assert.Equal(new[] { (0, 0), (0, 2), (2, 0), (2, 2) }, Connections(1, 1));

        game.StartAt("D1");
        game.Press("ok");
        // On D1 the middle cell has no connections and tapping it changes nothing, yet a tap on a
        // neighbour still inverts it.
        Assert.Empty(Connections(1, 1));
        string before = game.Show();
        game.Tap(1, 1);
        Assert.Equal(before, game.Show());
        bool disabledLit = TestGame.CellAt(1, 1).active;
        game.Tap(1, 0);
        Assert.NotEqual(disabledLit, TestGame.CellAt(1, 1).active);
    }

    [Fact]
    public void StarsFollowTheMovesUsedAndOnlyABetterResultIsKept()
    {
        using var game = new TestGame();
        GameStateController state = GameStateController.Instance;
        LevelManager levels = LevelManager.Instance;
        // A1 to B1 allow 9 or 10 moves: gold, silver and bronze end at 3, 5, 7 moves used (4, 6, 8
        // for A3 with its two scripted moves).
        state.TryToSetLevelState(levels.GetLevelByName("A1"), 6, 3);
        // With 9 moves, A2 keeping 4 means 5 used, the silver limit, so two stars; A3 keeping 2
        // means 7 used, within its bronze limit of 8; B1 keeping 1 is past bronze, so zero stars
        // but passed.
        state.TryToSetLevelState(levels.GetLevelByName("A2"), 4, 5);
        state.TryToSetLevelState(levels.GetLevelByName("A3"), 2, 8);
        state.TryToSetLevelState(levels.GetLevelByName("B1"), 1, 8);
        Assert.Equal(Stars.Three, state.GetStars("A1"));
        Assert.Equal(Stars.Two, state.GetStars("A2"));
        Assert.Equal(Stars.One, state.GetStars("A3"));
        Assert.Equal(Stars.Zero, state.GetStars("B1"));
        Assert.Equal(Stars.NotPassed, state.GetStars("B2"));

        // A worse result leaves A1's three stars, while an equal remaining count still overwrites
        // realMoves, from 5 to 2.
        state.TryToSetLevelState(levels.GetLevelByName("A1"), 2, 7);
        Assert.Equal(Stars.Three, state.GetStars("A1"));
        state.TryToSetLevelState(levels.GetLevelByName("A2"), 4, 2);
        Assert.Equal(2, TestGame.State.playedLevels["A2"].realMoves);
    }

    [Fact]
    public void LevelOrderCrossesCategoryEndsAndUnlocksUpToTheNextLevel()
    {
        using var game = new TestGame();
        LevelManager levels = LevelManager.Instance;
        // Level numbers are (category, index): the end of a category leads to the next category's
        // first level, and (6, 1), the last level, gives (-1, -1).
        Assert.Equal(new Vector2Int(0, 1), levels.GetNextLevelNumber(new Vector2Int(0, 0)));
        Assert.Equal(new Vector2Int(1, 0), levels.GetNextLevelNumber(new Vector2Int(0, 2)));
        Assert.Equal(new Vector2Int(-1, -1), levels.GetNextLevelNumber(new Vector2Int(6, 1)));

        // Allowed levels run up to the one after the furthest played, so playing A3 unlocks A1
        // through B1.
        Assert.Equal(new[] { "A1" }, levels.GetAllowedLevels());
        TestGame.State.playedLevels["A3"] = new LevelState(1, 1);
        Assert.Equal(new[] { "A1", "A2", "A3", "B1" }, levels.GetAllowedLevels());
        // Playing G2, the last level, unlocks all 17 levels with FREE at the end.
        TestGame.State.playedLevels["G2"] = new LevelState(1, 1);
        List<string> all = levels.GetAllowedLevels();
        Assert.Equal(18, all.Count);
        Assert.Equal("FREE", all.Last());
    }

    [Fact]
    public void CloudComparisonKeepsTheBetterSaveOrMergesBoth()
    {
        using var game = new TestGame();
        GameStateController controller = GameStateController.Instance;
        TestGame.State.playedLevels["A1"] = new LevelState(6, 3);
        // Builds an encrypted cloud save the way the cloud would send it.
        byte[] Cloud(params (string level, int remaining)[] levels)
        {
            var state = new GameState();
            foreach (var (level, remaining) in levels)
            {
                state.playedLevels[level] = new LevelState(remaining, 1);
            }
            return controller.EncryptCloudGameState(new CloudGameState(state));
        }
        byte[] result;

        // A missing cloud save counts as LocalBetter, and the result carries the local state.
        Assert.Equal(DataComparisonResult.LocalBetter, controller.CgsComparer(null, out result));
        Assert.Equal(6, controller.DecryptCloudGameState(result).playedLevels["A1"].remainingMoves);
        // The same A1 result is Identical; a worse cloud A1 is LocalBetter.
        Assert.Equal(DataComparisonResult.Identical, controller.CgsComparer(Cloud(("A1", 6)), out result));
        Assert.Equal(DataComparisonResult.LocalBetter, controller.CgsComparer(Cloud(("A1", 2)), out result));

        // When each side is better somewhere, the result merges local A1 with cloud A2, and the
        // merge is written into the local state too.
        Assert.Equal(DataComparisonResult.ResultBetter, controller.CgsComparer(Cloud(("A1", 2), ("A2", 5)), out result));
        CloudGameState merged = controller.DecryptCloudGameState(result);
        Assert.Equal(6, merged.playedLevels["A1"].remainingMoves);
        Assert.Equal(5, merged.playedLevels["A2"].remainingMoves);
        Assert.Equal(5, TestGame.State.playedLevels["A2"].remainingMoves);

        // A cloud save at least as good in every level is CloudBetter and replaces local A1 with
        // 8.
        Assert.Equal(DataComparisonResult.CloudBetter, controller.CgsComparer(Cloud(("A1", 8), ("A2", 5)), out result));
        Assert.Equal(8, TestGame.State.playedLevels["A1"].remainingMoves);
    }

    [Fact]
    public void SavedGameConflictPrefersFreeModeThenMoreLevelsThenMoreMoves()
    {
        using var game = new TestGame();
        string folder = Path.Combine(game.saves, "cloud");
        Directory.CreateDirectory(folder);
        byte[] Save(int freeMode, params (string level, int remaining)[] levels)
        {
            var state = new GameState { highestFreeMode = freeMode };
            foreach (var (level, remaining) in levels)
            {
                state.playedLevels[level] = new LevelState(remaining, 1);
            }
            return GameStateController.Instance.EncryptCloudGameState(new CloudGameState(state));
        }
        // Writes both versions as the Default files, opens the saved game, and reads only the new
        // output to see which version the conflict kept.
        string Kept(byte[] original, byte[] unmerged)
        {
            string path = Path.Combine(folder, "Default.sav");
            File.Delete(path);
            if (original != null)
            {
                File.WriteAllBytes(path, original);
            }
            File.WriteAllBytes(Path.Combine(folder, "Default.unmerged"), unmerged);
            int start = game.Output.Length;
            GPGSManager.Instance.OpenSavedGame();
            return game.Output.Substring(start).Contains("kept the unmerged version") ? "unmerged" : "original";
        }

        // With no original the unmerged one is kept; an unreadable unmerged one loses; a higher
        // free mode record beats more levels; at equal records more levels win, then more
        // remaining moves; different levels of equal count, or identical saves, keep the original.
        Assert.Equal("unmerged", Kept(null, Save(2)));
        Assert.Equal("original", Kept(Save(2), new byte[] { 1, 2, 3 }));
        Assert.Equal("original", Kept(Save(4), Save(3, ("A1", 5), ("A2", 5))));
        Assert.Equal("unmerged", Kept(Save(3, ("A1", 5), ("A2", 5)), Save(4)));
        Assert.Equal("unmerged", Kept(Save(2, ("A1", 5)), Save(2, ("A1", 5), ("A2", 5))));
        Assert.Equal("unmerged", Kept(Save(2, ("A1", 5)), Save(2, ("A1", 7))));
        Assert.Equal("original", Kept(Save(2, ("A1", 5)), Save(2, ("B1", 5))));
        Assert.Equal("original", Kept(Save(2, ("A1", 5)), Save(2, ("A1", 5))));
    }

    [Fact]
    public void PaidPlayersGetTheHintWithoutAnAd()
    {
        using var game = new TestGame();
        UnityEngine.Purchasing.StandInStore.Approve("premium");
        game.CloseWindows();
        Assert.False(LevelManager.Instance.AlreadyHintedLevel());
        // A paid player's hint request marks the level hinted without any ad.
        AdsManager.Instance.ShowAdForAHint();
        game.Wait(2f);
        Assert.True(LevelManager.Instance.AlreadyHintedLevel());
        Assert.DoesNotContain("[ad]", game.Output);
    }

    [Fact]
    public void GeneratedFreeLevelsKeepTheirCountsAndNeverMoveOnADisabledCell()
    {
        using var game = new TestGame();
        // A 5 by 5 level gets 6 distinct diagonal cells, 5 disabled cells apart from them and 3
        // distinct moves, none on a disabled cell and all inside the grid.
        Level level = FreeModeManager.Instance.GenerateLevel(5);
        Assert.Equal(6, level.diagonal.Distinct().Count());
        Assert.Equal(5, level.disabled.Distinct().Count());
        Assert.Equal(3, level.moves.Distinct().Count());
        Assert.Empty(level.disabled.Intersect(level.diagonal));
        Assert.Empty(level.moves.Intersect(level.disabled));
        Assert.All(level.moves.Concat(level.diagonal).Concat(level.disabled), p => Assert.True(p.x >= 0 && p.x < 5 && p.y >= 0 && p.y < 5));
    }

    [Fact]
    public void LivesComeBackAfterFifteenMinutesAndTheRecordMatchesTheLives()
    {
        using var game = new TestGame();
        GameState state = TestGame.State;
        Assert.Equal(5, state.lives);
        // A life taken 16 minutes ago is past the 15 minute wait, so it returns within 4.5
        // seconds: lives go from 5 to 6 and the record empties.
        state.lifesWereTakenAt[0] = DateTime.Now.AddMinutes(-16);
        game.Wait(4.5f);
        Assert.Equal(6, state.lives);
        Assert.Empty(state.lifesWereTakenAt);

        // At 3 lives the record grows to 3 entries, one for each life below 6; at 9 lives the
        // count is cut back to 6 and the record empties.
        state.lives = 3;
        game.Wait(5f);
        Assert.Equal(3, state.lifesWereTakenAt.Count);
        state.lives = 9;
        game.Wait(5f);
        Assert.Equal(6, state.lives);
        Assert.Empty(state.lifesWereTakenAt);
    }

    [Fact]
    public void TimeSpanFormatsEachPartWithItsWidth()
    {
        // Each letter group sets its width: mm pads minutes to two digits, D prints days unpadded,
        // and FF gives hundredths, so 560 ms shows as 56.
        Assert.Equal("14:05", TimeSpanExtension.ToString(new TimeSpan(0, 14, 5), "mm:ss"));
        Assert.Equal("1 02:03:04.56", TimeSpanExtension.ToString(new TimeSpan(1, 2, 3, 4, 560), "D HH:MM:SS.FF"));
    }
}
