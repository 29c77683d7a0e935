using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>
/// One test for each feature the game offers, played through the start's scene as a player would.
/// </summary>
public class FeatureTests
{
    /// <summary>
    /// Regex.Escape keeps the brackets in parts such as "[ad]" from being read as a character
    /// class, so whole tags are counted rather than single letters.
    /// </summary>
    static int Count(string text, string part)
    {
        return Regex.Matches(text, Regex.Escape(part)).Count;
    }

    [Fact]
    public void StartPicksTheLastPlayedLevelAndScramblesIt()
    {
        using var game = new TestGame();
        // The grid prints row 1 above row 0; O is a lit cell and . an unlit one, as the one-tap
        // win below shows.
        string screen = game.Show();
        Assert.StartsWith("A1 | moves 9 | lives 5", screen);
        Assert.Contains("1 .O\n0 ..", screen.Replace("\r", ""));
        Assert.Contains("window: Tap a cell: it inverts itself", screen);

        // StartAt records B2 as last played and starts again, so B2 opens, here with one life
        // fewer than the first start.
        game.StartAt("B2");
        Assert.StartsWith("B2 | moves 9 | lives 4", game.Show());
        Assert.Contains("1 OxO", game.Show());
    }

    [Fact]
    public void TapInvertsTheCellItsRowAndColumnAndCostsAMove()
    {
        using var game = new TestGame();
        // ok answers the opening hint window before the first tap.
        game.Press("ok");
        // From .O over .., tapping (1, 0) inverts (1, 0), its row partner (0, 0) and its column
        // partner (1, 1), giving .. over OO, and moves drop from 9 to 8.
        game.Tap(1, 0);
        string screen = game.Show().Replace("\r", "");
        Assert.StartsWith("A1 | moves 8", screen);
        Assert.Contains("1 ..\n0 OO", screen);
    }

    [Fact]
    public void WinShowsStarsSavesTheResultAndUnlocksTheNextLevel()
    {
        using var game = new TestGame();
        // The test signs in first because it expects a [gpgs] score line after the win.
        game.Press("signIn");
        game.Press("ok");
        // Tapping (0, 0) inverts (0, 0), (1, 0) and (0, 1), which together with the already lit
        // (1, 1) lights all four cells, leaving 8 moves, the number the analytics and score lines
        // carry.
        game.Tap(0, 0);
        // Three seconds let the win transition reach the results screen.
        game.Wait(3f);

        Assert.Contains("results: win, Level A1, stars 3, perfect", game.Show());
        Assert.Equal(Stars.Three, GameStateController.Instance.GetStars("A1"));
        Assert.Contains("A2", LevelManager.Instance.GetAllowedLevels());
        // The win raises lives from 5 to 6.
        Assert.Equal(6, GameStateController.Instance.GetLives());
        Assert.Contains("[analytics] level_passed level=A1 moves=8", game.Output);
        Assert.Contains("[gpgs] score 8 posted to " + GPGSIds.leaderboard_invertibles, game.Output);
    }

    [Fact]
    public void RunningOutOfMovesShowsTheLoseScreen()
    {
        using var game = new TestGame();
        game.Press("signIn");
        game.Press("ok");
        // Each tap on (1, 1) switches between .O over .. and O. over .O, so nine taps use all 9
        // moves and no step lights every cell.
        for (int i = 0; i < 9; i++)
        {
            game.Tap(1, 1);
        }
        game.Wait(2f);

        Assert.Contains("results: lose, Level A1", game.Show());
        // loseStreak counts this single loss.
        Assert.Equal(1, GameStateController.Instance.loseStreak);
        Assert.Contains("[analytics] level_failed level=A1 moves=0", game.Output);
        Assert.Contains("[gpgs] achievement " + GPGSIds.achievement_try_again, game.Output);
    }

    [Fact]
    public void NextLevelComesAfterAnAdButAForcedRestartSkipsIt()
    {
        using var game = new TestGame();
        game.Press("ok");
        game.Tap(0, 0);
        game.Wait(3f);
        // next shows a video ad before A2 opens.
        game.Press("next");
        game.Wait(2f);
        Assert.Contains("[ad] video shown", game.Output);
        Assert.StartsWith("A2 | moves 9 | lives 5", game.Show());

        // A restart confirmed with yes costs a life (5 to 4) and, unlike next, shows no ad, so the
        // ad count stays at one.
        game.Press("restart");
        game.Press("yes");
        game.Wait(2f);
        Assert.Equal(1, Count(game.Output, "[ad]"));
        Assert.StartsWith("A2 | moves 9 | lives 4", game.Show());
    }

    [Fact]
    public void TwoLossesBringTheHintThatReplaysTheOpeningSlowly()
    {
        using var game = new TestGame();
        // Each round spends A1's 9 moves on (1, 1), retries and waits; the hint window appears
        // only after the second loss.
        for (int round = 0; round < 2; round++)
        {
            game.Press("ok");
            for (int i = 0; i < 9; i++)
            {
                game.Tap(1, 1);
            }
            game.Wait(2f);
            game.Press("retry");
            game.Wait(2f);
        }
        Assert.Contains("window: Stuck? Watch how this level was scrambled. [option1: Watch an ad] [option2: No, thanks]", game.Show());

        // After the rewarded ad the hint replays the scramble: one second later the grid is fully
        // lit, and 0.6 seconds after that it is back to .O over .. with no window left.
        game.Press("option1");
        Assert.Contains("[ad] rewardedVideo shown", game.Output);
        game.Wait(1f);
        Assert.Contains("1 OO\n0 OO", game.Show().Replace("\r", ""));
        game.Wait(0.6f);
        string screen = game.Show().Replace("\r", "");
        Assert.Contains("1 .O\n0 ..", screen);
        Assert.DoesNotContain("window:", screen);
    }

    [Fact]
    public void IdleTimeBringsAPromptOnTheCellToTap()
    {
        using var game = new TestGame();
        game.Press("ok");
        // Eight idle seconds bring no prompt; by 10.5 seconds it points at (0, 0), the cell that
        // solves A1 in one tap.
        game.Wait(8f);
        Assert.DoesNotContain("prompt:", game.Show());

        game.Wait(2.5f);
        Assert.Contains("prompt: tap (0, 0)", game.Show());
        // The prompt's activated look matches the cell's current state.
        Assert.Equal(GameManager.Instance.GetCellState(0, 0), TutorialManager.Instance.prompt.activated.activeSelf);
        game.Wait(1.5f);
        // promptSmooth sits below 1 while the prompt shows and is back to exactly 1 once any cell
        // is tapped, which also hides the prompt.
        Assert.True(GameManager.Instance.promptSmooth < 1f);

        game.Tap(1, 1);
        Assert.DoesNotContain("prompt:", game.Show());
        Assert.Equal(1f, GameManager.Instance.promptSmooth);
    }

    [Fact]
    public void RestartAsksFirstAndTwoInARowUnlockRageRestart()
    {
        using var game = new TestGame();
        game.Press("signIn");
        game.Press("ok");
        // restart always asks first; yes costs a life, 5 to 4.
        game.Press("restart");
        Assert.Contains("window: Restart the level? It costs a life. [yes] [no]", game.Show());
        game.Press("yes");
        game.Wait(2f);
        Assert.StartsWith("A1 | moves 9 | lives 4", game.Show());
        // One restart does not grant rage restart; a second restart in a row does.
        Assert.DoesNotContain(GPGSIds.achievement_rage_restart, game.Output);

        game.Press("ok");
        game.Press("restart");
        game.Press("yes");
        game.Wait(2f);
        Assert.Contains("[gpgs] achievement " + GPGSIds.achievement_rage_restart, game.Output);

        // Windows left open are answered before lives are forced to 0, after which restart only
        // shows a refusal.
        game.CloseWindows();
        TestGame.State.lives = 0;
        game.Press("restart");
        Assert.Contains("window: No lives left to restart. [ok]", game.Show());
    }

    [Fact]
    public void LevelsMenuShowsUnlockedLevelsAndStartsThePickedOne()
    {
        using var game = new TestGame();
        game.Press("ok");
        game.Tap(0, 0);
        // The three-star A1 win unlocks A2 and nothing further.
        game.Wait(3f);
        game.Press("levels");
        string menu = game.Show();
        // A1 shows *** for three stars, A2 is unlocked but unplayed, and the rest read locked.
        Assert.Contains(": A1 *** A2 ... A3 locked", menu);
        Assert.Contains(": B1 locked B2 locked B3 locked", menu);
        Assert.Contains("FREE locked", menu);
        // The menu prints seven distinct #rrggbb colour tags, each followed by a colon.
        Assert.Equal(7, Regex.Matches(menu, "#[0-9a-f]{6}:").Select(m => m.Value).Distinct().Count());

        game.Press("A2");
        // Picking an unlocked level asks first, as it costs a life.
        Assert.Contains("window: Go to level A2? It costs a life. [yes] [no]", game.Show());
        game.Press("yes");
        game.Wait(2f);
        Assert.StartsWith("A2 | moves 9", game.Show());
        // The levels menu reports no open window once the picked level has started.
        Assert.False(LevelsMenuDrawer.Instance.showingWindow);

        // With no lives, picking a level gets the same refusal as restart.
        TestGame.State.lives = 0;
        game.Press("levels");
        game.Press("A1");
        Assert.Contains("window: No lives left to restart. [ok]", game.Show());
    }

    [Fact]
    public void FreeModeGrowsItsGeneratedGridWithEachWin()
    {
        using var game = new TestGame();
        game.Press("signIn");
        // A free mode record of 5 set before starting FREE makes the generated grid 5 by 5.
        TestGame.State.highestFreeMode = 5;
        game.StartAt("FREE");
        Assert.Contains("window: You have passed every level! [ok]", game.Show());
        game.Press("ok");
        game.Wait(0.1f);
        Assert.Contains("window: Free mode:", game.Show());
        game.Press("ok");
        Assert.Equal(5, GameManager.Instance.sizeX);

        // Ten taps on one cell cancel in pairs, leaving the grid as it was and the game still on.
        Vector2Int first = GameManager.Instance.currentLevel.moves[0];
        for (int i = 0; i < 10; i++)
        {
            game.Tap(first.x, first.y);
        }
        Assert.Equal(GameStatus.On, GameManager.Instance.gameStatus);

        // Solving raises the free mode record from 5 to 6, grants the 5x5 achievement and makes
        // the next grid 6 wide.
        game.Solve();
        Assert.Equal(6, GameStateController.Instance.GetHFM());
        Assert.Contains("[gpgs] achievement " + GPGSIds.achievement_free_mode_5x5_passed, game.Output);
        game.Press("next");
        game.Wait(2f);
        Assert.Equal(6, GameManager.Instance.sizeX);
    }

    [Fact]
    public void AllCellsOffBringsDarkModeUntilARetry()
    {
        using var game = new TestGame();
        game.StartAt("B1");
        Color lit = GameManager.Instance.colorActivated;
        // On B1 these three taps turn every cell off, which opens the dark mode window, plays its
        // sound and changes the lit colour.
        game.Tap(0, 0);
        game.Tap(1, 0);
        game.Tap(0, 1);

        string screen = game.Show();
        Assert.StartsWith("B1 | moves 9", screen);
        Assert.Contains("window: Dark mode!", screen);
        Assert.Contains("[sound] darkMode", game.Output);
        Assert.True(LevelManager.Instance.darkModeReached);
        Assert.NotEqual(lit, GameManager.Instance.colorActivated);

        game.Press("ok");
        // A confirmed restart clears dark mode and restores the lit colour.
        game.Press("restart");
        game.Press("yes");
        game.Wait(2f);
        Assert.Equal(lit, GameManager.Instance.colorActivated);
        Assert.False(LevelManager.Instance.darkModeReached);
    }

    [Fact]
    public void WithNoLivesTheWindowCountsDownAndAnAdOrTellingFriendsGivesALife()
    {
        using var game = new TestGame();
        // Five confirmed restarts spend all 5 lives; any window left from the round before is
        // answered first.
        for (int i = 0; i < 5; i++)
        {
            game.CloseWindows();
            game.Press("restart");
            game.Press("yes");
            game.Wait(2f);
        }
        Assert.Equal(0, GameStateController.Instance.GetLives());
        game.CloseWindows();
        for (int i = 0; i < 9; i++)
        {
            game.Tap(1, 1);
        }
        game.Wait(2f);
        game.Press("retry");
        // The countdown starts near 15 minutes, so the pattern takes 14 or 15 minutes and any
        // seconds.
        Assert.Matches(@"window: No more lives\. .* \[option1: Wait 1[45]:\d\d, off\] \[option2: Tell friends\] \[option3: Watch an ad\]", game.Show());

        // Telling friends gives one life and works only once, so option2 is missing from the next
        // no-lives window.
        game.Press("option2");
        Assert.Contains("[share]", game.Output);
        Assert.Equal(1, GameStateController.Instance.GetLives());
        Assert.False(GameStateController.Instance.CanTellFriends);

        TestGame.State.lives = 0;
        game.Press("retry");
        Assert.DoesNotContain("option2", game.Show());
        // The rewarded ad restarts A1 without storing a life, so lives still read 0.
        game.Press("option3");
        game.Wait(2f);
        Assert.Contains("[ad] rewardedVideo shown", game.Output);
        Assert.StartsWith("A1 | moves 9 | lives 0", game.Show());
        Assert.False(ModalWindowController.Instance.showingWindow && game.Show().Contains("No more lives"));
    }

    [Fact]
    public void EverySixthRoundInARowAsksForARating()
    {
        using var game = new TestGame();
        // Five wins in a row take the player from A1 through B2 to B3, and reaching B3 brings the
        // rating request.
        for (int round = 0; round < 5; round++)
        {
            game.CloseWindows();
            game.Solve();
            game.Press("next");
            game.Wait(2f);
        }
        Assert.StartsWith("B3", game.Show());
        Assert.Contains("window: Enjoying the game? Please rate it. [option1: Rate] [option2: Later] [option3: Never]", game.Show());

        // Rate opens the app link and records that the player rated.
        game.Press("option1");
        Assert.Contains("[open] " + SharingManager.Instance.appLink, game.Output);
        Assert.True(GameStateController.Instance.GetAlreadyRated());
    }

    [Fact]
    public void ThemeButtonsSwapTheColoursAndFadeTheInterface()
    {
        using var game = new TestGame();
        Color background = GameManager.Instance.colorBackground;
        Color lit = GameManager.Instance.colorActivated;
        ColorController colors = ColorController.Instance;

        // light swaps the background and lit colours; after a second the fade is done, the first
        // image's green and blue match the old background, darkCG shows and lightCG is hidden.
        game.Press("light");
        game.Wait(1f);
        Assert.Equal(lit, GameManager.Instance.colorBackground);
        Assert.Equal(background, GameManager.Instance.colorActivated);
        Assert.True(Math.Abs(background.g - colors.images[0].color.g) < 1e-4f && Math.Abs(background.b - colors.images[0].color.b) < 1e-4f);
        Assert.True(colors.darkCG.alpha > 0.99f && colors.lightCG.alpha < 0.01f);
        Assert.Contains("theme light", game.Show());
        // Press returning false means light is no longer offered while the light theme is on.
        Assert.False(game.player.Press("light"));

        game.Press("dark");
        game.Wait(1f);
        Assert.Equal(background, GameManager.Instance.colorBackground);
    }

    [Fact]
    public void ShareSendsAScreenshotOrAText()
    {
        using var game = new TestGame();
        // The screenshot share prints a title, a text with a link, and a .png path.
        game.Press("shareScreenshot");
        Assert.Matches(@"\[share\] \w+ \| Share a screenshot \| Look at my game in \w+: \S+ \| \S+\.png", game.Output);

        game.Press("shareText");
        Assert.Contains("| Tell friends | Light every cell in", game.Output);
    }

    [Fact]
    public void TwitterOpensTheAppAddressThenThePage()
    {
        using var game = new TestGame();
        // The app address opens first, then the web page.
        game.Press("twitter");
        Assert.Matches(@"\[open\] twitter://user\?user_id=\d+\s+\[open\] https://", game.Output);
    }

    [Fact]
    public void TheStoreDeclinesAPurchaseUntilATestApprovesIt()
    {
        using var game = new TestGame();
        game.Press("buy");
        Assert.Contains("[store] purchase of premium declined", game.Output);
        Assert.False(GameStateController.Instance.GetPaid());

        StandInStore.Approve("premium");
        Assert.True(GameStateController.Instance.GetPaid());
        Assert.False(game.player.Press("buy"));
        game.Press("ok");
        game.Wait(0.1f);
        Assert.Contains("window: Thank you!", game.Show());
        game.Press("ok");

        // A paid player gets no ad between levels and endless lives.
        game.Solve();
        game.Press("next");
        game.Wait(2f);
        Assert.DoesNotContain("[ad]", game.Output);
        Assert.StartsWith("A2 | moves 9 | lives endless", game.Show());
    }

    [Fact]
    public void SignInAndOutSwapTheButtonsAndOpenTheScreens()
    {
        using var game = new TestGame();
        game.Press("signIn");
        // While signed in, signIn is gone and cloud services are on; signOut reverses both.
        Assert.False(game.player.Press("signIn"));
        Assert.True(GameStateController.Instance.GetCloudServices());
        game.Press("achievements");
        Assert.Contains("[gpgs] achievements: ", game.Output);
        game.Press("leaderboards");
        Assert.Contains("[gpgs] leaderboard " + GPGSIds.leaderboard_invertibles, game.Output);
        game.Press("savedGames");
        Assert.Contains("[gpgs] Select saved game: Default", game.Output);

        game.Press("signOut");
        Assert.False(game.player.Press("signOut"));
        Assert.False(GameStateController.Instance.GetCloudServices());
    }

    [Fact]
    public void CloudSaveKeepsProgressForANewPhone()
    {
        using var game = new TestGame();
        game.Press("signIn");
        game.Press("ok");
        game.Tap(0, 0);
        game.Wait(3f);
        Assert.Contains("[gpgs] saved game Default written", game.Output);

        // With the local save deleted, the next start restores A1's stars from the cloud save and
        // a window says so.
        File.Delete(Path.Combine(game.saves, "inv.lpt"));
        game.Start();
        Assert.Equal(Stars.Three, GameStateController.Instance.GetStars("A1"));
        game.Press("ok");
        game.Wait(0.1f);
        Assert.Contains("window: Your progress was loaded from the cloud. [ok]", game.Show());
    }

    [Fact]
    public void MutedSoundStaysMutedAcrossStarts()
    {
        using var game = new TestGame();
        game.Press("soundOff");
        // The mute survives Start, so a whole win prints no sound line; soundOn brings sounds
        // back, the restart window playing windowFast.
        game.Start();
        game.Press("ok");
        game.Tap(0, 0);
        game.Wait(3f);
        Assert.DoesNotContain("[sound]", game.Output);

        game.Press("soundOn");
        game.Press("restart");
        Assert.Contains("[sound] windowFast", game.Output);
    }

    [Fact]
    public void ProgressIsSavedEncryptedAndADamagedSaveIsSetAside()
    {
        using var game = new TestGame();
        game.Press("ok");
        game.Tap(0, 0);
        game.Wait(3f);
        string save = Path.Combine(game.saves, "inv.lpt");
        // The key name lastPlayedLevel never appears as text in the save file, yet a new start
        // still reads A1's three stars back.
        Assert.DoesNotContain("lastPlayedLevel", File.ReadAllText(save));
        game.Start();
        Assert.Equal(Stars.Three, GameStateController.Instance.GetStars("A1"));

        // A damaged save is set aside as exactly one inv.lpt.bak.* file, and the game starts fresh
        // on A1 with 5 lives and writes a new save.
        File.WriteAllText(save, "damaged");
        game.Start();
        Assert.Single(Directory.GetFiles(game.saves, "inv.lpt.bak.*"));
        Assert.Equal(Stars.NotPassed, GameStateController.Instance.GetStars("A1"));
        Assert.StartsWith("A1 | moves 9 | lives 5", game.Show());
        Assert.True(File.Exists(save));
    }

    [Fact]
    public void WindowsQueueOneBehindAnother()
    {
        using var game = new TestGame();
        game.Press("ok");
        // demo1 queues two windows; the second appears only after the first is answered and 0.1
        // seconds pass.
        game.Press("demo1");
        Assert.Contains("window: First window. [ok]", game.Show());
        game.Press("ok");
        game.Wait(0.1f);
        Assert.Contains("window: Second window. [ok]", game.Show());
        game.Press("ok");

        game.Press("demo2");
        Assert.Contains("[yes] [no]", game.Show());
        game.Press("yes");
        game.Press("demo3");
        Assert.Contains("[option1: А меня Петя] [option2: Очень приятно :)]", game.Show());
        game.Press("option2");
        game.Press("demo4");
        Assert.Contains("[option1: Facebook] [option2: Twitter] [option3: Non]", game.Show());
        game.Press("option3");
        // Over the four demos the chosen answers open two addresses in all, and no window stays
        // showing.
        Assert.Equal(2, Count(game.Output, "[open]"));
        Assert.False(ModalWindowController.Instance.showingWindow);
    }
}
