/*
 * Tests that run the built example as a child process through `dotnet` and check the text it
 * prints. `Prefs` writes a temporary PlayerPrefs file in the example's `key value` line format.
 * `Play` passes that file's path to the example, sends the commands on standard input, and cuts
 * standard output into one chunk per command. Each test then checks those chunks with substring
 * and regex asserts, using `Number` and `ShownCoins` to read values out of a status line. Tests
 * that pass the same prefs path to several `Play` calls see what earlier runs saved.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// Each case starts the example with a PlayerPrefs file of its own; run[i] is what command i printed.
public class GameTests
{
    static string Prefs(string content = "")
    {
        // `GetTempFileName` creates a new empty file with a unique name, so no two cases share
        // saved state unless one path is passed to more than one `Play` call.
        string file = Path.GetTempFileName();
        File.WriteAllText(file, content);
        return file;
    }

    static List<string> Play(string prefs, params string[] commands)
    {
        var start = new ProcessStartInfo("dotnet", new[] { Path.Combine(AppContext.BaseDirectory, "example.dll"), prefs, "1" })
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true
        };
        using Process host = Process.Start(start);
        // All commands are joined with newlines and sent before any output is read, so every case
        // is scripted up front and cannot react to the game's output.
        host.StandardInput.Write(string.Join("\n", commands) + "\n");
        // Closing standard input marks the end of the script, so a child that reads until end of
        // input can finish and `ReadToEnd` below can return.
        host.StandardInput.Close();
        // The list starts with one empty chunk, so output printed before the first boundary line
        // still goes into `run[0]`.
        var run = new List<string> { "" };
        // Empty entries are dropped, so blank lines in the output never reach a chunk.
        foreach (string line in host.StandardOutput.ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries))
        {
            run[^1] += line + "\n";
            // A chunk ends after its status line, which begins with `bg `, or after an `Unknown`
            // reply. The line is appended first, so it belongs to the chunk it closes. After the
            // last boundary the list ends with one empty chunk.
            if (line.StartsWith("bg ") || line.StartsWith("Unknown"))
            {
                run.Add("");
            }
        }
        return run;
    }

    /// <summary>
    /// Parses capture group 1 of the first match as a float. With no match, the group value is
    /// empty and `float.Parse` throws, which fails the test.
    /// </summary>
    static float Number(string pattern, string status) => float.Parse(Regex.Match(status, pattern).Groups[1].Value);

    /// <summary>
    /// Adds the number after each `MastN:` label. For example, `Mast1:0 Mast2:3` gives 3.
    /// </summary>
    static int ShownCoins(string status) => Regex.Matches(status, @"Mast\d:(\d+)").Sum(match => int.Parse(match.Groups[1].Value));

    [Fact]
    public void StartShowsStoredStateAndKeepsOneAdsAndMusic()
    {
        List<string> run = Play(Prefs("coin 120\ncurrentPirate 1\npirate1 1"), "wait 0.02", "wait 2", "click PiratesBtn", "click HomeBtn", "click HomeBtn", "wait 0.1", "click EarnMoney", "click PlayBtn");
        // `run[1]` is the status after `wait 2` and shows the 120 coins loaded from the prefs
        // file.
        Assert.Matches(@"bg Background\d \| Menu: 120 Play Pirates Leaderboard Rate MusicOn EarnMoney \| pirate 1.5,-3 faces right Pirate2 box 0.2", run[1]);
        Assert.Contains("Shop: PIRATES 120 Back Coin Pirate1 Select Pirate2 Select Pirate3(black) Buy 100", run[2]);
        Assert.EndsWith("| music 1\n", run[5]);
        // 120 stored coins plus the 50 from one `EarnMoney` click gives 170.
        Assert.Contains("Menu: 170", run[6]);
        Assert.Contains("Game: 170 0m", run[7]);
    }

    [Fact]
    public void PlayClimbsBeforeTapsAndScoring()
    {
        List<string> run = Play(Prefs("currentPirate 2\npirate2 1"), "wait 0.1", "click PlayBtn", "wait 0.48", "tap", "wait 0.6", "tap");
        Assert.Contains("Game: 0 0m | pirate 1.5,-3 faces right Pirate3 Pirate3Climb", run[1]);
        Assert.DoesNotContain("Menu", run[1]);
        Assert.Contains("0m | pirate 1.5,-1.5", run[3]);
        // The ship value must be -5.75 to two decimal places.
        Assert.Equal(-5.75f, Number(@"ship (\S+)", run[3]), 2);
        Assert.DoesNotContain("Sound", run[3]);
        Assert.Contains("pirate 1.5,0", run[4]);
        Assert.Contains("Sound: side", run[5]);
    }

    [Fact]
    public void RunScoresAndSpawnsMastsWithCoinsAndTheShipSpeedsUp()
    {
        List<string> run = Play(Prefs(), "wait 0.1", "click PlayBtn", "wait 1", "wait 10.3", "wait 15", "wait 1");
        Assert.Contains("Game: 0 30m", run[3]);
        Assert.True(Number(@"masts (\d+)", run[3]) > Number(@"masts (\d+)", run[2]));
        Assert.Contains("Mast1:0 ", run[3]);
        Assert.True(ShownCoins(run[3]) > 0);
        // Over the last one-second wait, the ship value must drop by 6, checked to one decimal
        // place.
        Assert.Equal(6, Number(@"ship (\S+)", run[4]) - Number(@"ship (\S+)", run[5]), 1);
    }

    [Fact]
    public void TapSwitchesSidesButNotOnAButton()
    {
        List<string> run = Play(Prefs(), "click PlayBtn", "wait 1.1", "tap", "tap", "click ShowLeaderboard");
        Assert.Contains("Sound: side", run[2]);
        Assert.Contains("pirate -1.5,0 faces right Pirate1 Pirate1Climb box -0.2", run[2]);
        Assert.Contains("pirate 1.5,0 faces left Pirate1 Pirate1Climb box 0.2", run[3]);
        Assert.Contains("pirate 1.5,0 faces left", run[4]);
    }

    [Fact]
    public void CoinIsTakenAndCounted()
    {
        List<string> run = Play(Prefs(), "click PlayBtn", "wait 1.1", "coin");
        Assert.Contains("Sound: coin", run[2]);
        Assert.Contains("Game: 1 ", run[2]);
        // Taking one coin lowers the total shown on the masts by exactly one.
        Assert.Equal(ShownCoins(run[1]) - 1, ShownCoins(run[2]));
    }

    [Fact]
    public void DieDropsThePirateSavesAndShowsTheDeadPanel()
    {
        List<string> run = Play(Prefs(), "click PlayBtn", "wait 1.1", "coin", "wait 2", "hit", "tap", "wait 0.5", "wait 0.6");
        Assert.Contains("Sound: die", run[4]);
        Assert.DoesNotContain("box", run[4]);
        Assert.DoesNotContain("Sound", run[5]);
        Assert.DoesNotContain("Dead", run[6]);
        Assert.Contains("Dead: GAME OVER Home Leaderboard 6m BEST DISTANCE: 6m", run[7]);
        // After death, the pirate's second coordinate must fall below -1.
        Assert.True(Number(@"pirate \S+,(\S+)", run[7]) < -1);
    }

    [Fact]
    public void HomeReloadsTheMenuWithTotalsKept()
    {
        List<string> run = Play(Prefs(), "click PlayBtn", "wait 1.1", "coin", "hit", "click HomeBtn", "wait 2");
        // After `hit` and `HomeBtn`, the one coin taken in the run is kept in the menu total.
        Assert.Contains("Menu: 1 Play Pirates Leaderboard Rate MusicOn EarnMoney | pirate 1.5,-3 faces right Pirate1 box 0.2 | ship -4 ", run[5]);
    }

    [Fact]
    public void RateOpensTheStorePage()
    {
        List<string> run = Play(Prefs(), "click RateBtn");
        Assert.Contains("Open URL: https://play.google.com/store/apps/details?id=APP_IDENTIFIER_PLACEHOLDER", run[0]);
    }

    [Fact]
    public void MusicTogglesAllSound()
    {
        List<string> run = Play(Prefs(), "wait 2", "click MusicBtn", "click PlayBtn", "wait 1.1", "tap", "coin", "click MusicBtn", "tap", "coin");
        Assert.Contains("MusicOff", run[1]);
        Assert.EndsWith("music 0\n", run[1]);
        Assert.DoesNotContain("Sound", run[4] + run[5]);
        Assert.EndsWith("music 1\n", run[6]);
        Assert.Contains("Sound: side", run[7]);
        Assert.Contains("Sound: coin", run[8]);
    }

    [Fact]
    public void ShopShowsOwnedAndPricedPirates()
    {
        List<string> run = Play(Prefs("pirate2 1"), "click PiratesBtn");
        Assert.Contains("Pirate1 Select Pirate2(black) Buy 100 Pirate3 Select |", run[0]);
    }

    [Fact]
    public void SelectAndBuyPirates()
    {
        string prefs = Prefs("coin 150");
        List<string> run = Play(prefs, "click PiratesBtn", "click SelectPirateBtn 1", "click SelectPirateBtn 2", "click SelectPirateBtn 1");
        // With 150 coins, `SelectPirateBtn 1` buys Pirate2 for 100, which leaves 50.
        Assert.Contains("Menu: 50 ", run[1]);
        Assert.Contains("Shop: PIRATES 50 Back Coin Pirate1 Select Pirate2 Select Pirate3(black) Buy 100 | pirate 1.5,-3 faces right Pirate2", run[1]);
        Assert.Contains("Menu: 50 ", run[2]);
        // Clicking `SelectPirateBtn 2` with only 50 coins leaves Pirate3 unbought.
        Assert.Contains("Pirate3(black) Buy 100", run[2]);
        Assert.DoesNotContain("Shop", run[3]);
        Assert.Contains("Pirate2 box", run[3]);
        // The prefs file is read back after the run, so the selection must have been written to
        // disk.
        Assert.Contains("currentPirate 1", File.ReadAllText(prefs));
    }

    [Fact]
    public void BackRestoresTheSavedChoice()
    {
        List<string> run = Play(Prefs("coin 100"), "click PiratesBtn", "click SelectPirateBtn 1", "click PirateBackBtn", "click PlayBtn");
        Assert.DoesNotContain("Shop", run[2]);
        Assert.Contains("Pirate1 Pirate1Climb", run[3]);
    }

    [Fact]
    public void RestartKeepsEverythingSaved()
    {
        string prefs = Prefs("coin 100");
        Play(prefs, "click PiratesBtn", "click SelectPirateBtn 1", "click SelectPirateBtn 1", "click MusicBtn", "click PlayBtn", "wait 1.1", "coin", "wait 2", "hit");
        // The second run uses the same prefs file, so coins, music, the chosen pirate and the best
        // distance must all come from the first run.
        List<string> run = Play(prefs, "wait 2", "click PiratesBtn", "click PlayBtn", "wait 1.1", "hit", "wait 1.1");
        Assert.Contains("Menu: 1 Play Pirates Leaderboard Rate MusicOff EarnMoney | pirate 1.5,-3 faces right Pirate2 box 0.2", run[0]);
        Assert.EndsWith("music 0\n", run[0]);
        Assert.Contains("Pirate2 Select", run[1]);
        // A run of 0m must not replace the 6m best distance saved earlier.
        Assert.Contains("0m BEST DISTANCE: 6m", run[5]);
    }

    [Fact]
    public void PlayServicesSignsIn()
    {
        List<string> run = Play(Prefs(), "wait 0.02");
        // The expected text includes the current OS user name from `Environment.UserName`.
        Assert.Contains("Login Success\nUSERSSSSS " + Environment.UserName + "\n", run[0]);
    }

    [Fact]
    public void InterstitialShowsEverySecondDeath()
    {
        string[] death = { "click PlayBtn", "wait 1.1", "hit", "click HomeBtn" };
        // The four-command death script is repeated four times, giving 16 chunks.
        List<string> run = Play(Prefs(), death.Concat(death).Concat(death).Concat(death).ToArray());
        // Chunks 2, 6, 10 and 14 belong to the `hit` of each repetition. The ad must show only on
        // the second and fourth deaths.
        Assert.Equal(new[] { false, true, false, true }, new[] { 2, 6, 10, 14 }.Select(i => run[i].Contains("Interstitial ad shown: ADMOB_INTERSTITIAL_ID_PLACEHOLDER")));
    }

    [Fact]
    public void RewardedVideoAddsFiftyEachTime()
    {
        List<string> run = Play(Prefs(), "wait 0.1", "click EarnMoney", "click EarnMoney", "click PiratesBtn", "click ShowLeaderboard");
        Assert.Contains("Rewarded video shown: ADMOB_REWARDED_VIDEO_ID_PLACEHOLDER", run[1]);
        // Each rewarded video adds 50, so two clicks make 100. The shop and the leaderboard both
        // show that total.
        Assert.Contains("Menu: 50 ", run[1]);
        Assert.Contains("Menu: 100 ", run[2]);
        Assert.Contains("Shop: PIRATES 100 ", run[3]);
        Assert.Contains("Leaderboard: LEADERBOARD_ID_PLACEHOLDER 100", run[4]);
    }

    [Fact]
    public void LeaderboardGetsPurchaseAndRewardTotals()
    {
        List<string> run = Play(Prefs("coin 150"), "click PiratesBtn", "click SelectPirateBtn 1", "click ShowLeaderboard", "click EarnMoney", "click ShowLeaderboard");
        // 150 coins minus the 100 paid for Pirate2 leaves 50. One rewarded video then raises the
        // total to 100.
        Assert.Contains("Leaderboard: LEADERBOARD_ID_PLACEHOLDER 50", run[2]);
        Assert.Contains("Leaderboard: LEADERBOARD_ID_PLACEHOLDER 100", run[4]);
    }
}
