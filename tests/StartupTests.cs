/*
 * Sets up clean starts and runs start-up scenarios. Profile resets static state in this process by
 * reflection, points saves at a new temp file and the web host at an unreachable address, or runs
 * the runner as a separate process fed stdin command lines. Start serves a test Data folder
 * through SheetServer while the start scene loads its three tables, and Capture collects what that
 * prints. StartupTests covers the sheet values, the offline and broken-table fallbacks, keeping
 * progress across processes and the loading screen.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Data;
using Dordevel;
using PlayerInfo;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Start-up helpers: a fresh profile in this process, the runner as a new process, the sheet folders.</summary>
static class Profile
{
    /// <summary>Forgets the loaded saves, player data and tables, as a new process would, and points saves at a new file.</summary>
    public static string Fresh()
    {
        // Fields are reset by name. "initialized", "level" and "lastLevel" become a zero of their
        // own type, so a bool becomes false. "instance" and "data" become null. Other lists that
        // aren't arrays, and dictionaries, are emptied, and anything else keeps its value.
        foreach (var t in new[] { typeof(SavePrefs), typeof(PlayerInfoInitializer), typeof(PlayerCards), typeof(PlayerCases),
            typeof(PlayerStatistics), typeof(PlayerLevel), typeof(Money), typeof(Hangar.LevelUp), typeof(WeaponList), typeof(CardList), typeof(CaseList) })
            foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                // Constants are read as null, so the list and dictionary branches pass over them.
                object v = f.IsLiteral ? null : f.GetValue(null);
                if (f.Name == "initialized" || f.Name == "level" || f.Name == "lastLevel") f.SetValue(null, Convert.ChangeType(0, f.FieldType));
                else if (f.Name == "instance" || f.Name == "data") f.SetValue(null, null);
                else if (v is IList l && !(v is Array)) l.Clear();
                else if (v is IDictionary d) d.Clear();
            }
        // Each call gets a new uniquely named json file in the temp folder, so no test reads
        // another's saves.
        string prefs = Path.Combine(Path.GetTempPath(), "data-" + Guid.NewGuid().ToString("N") + ".json");
        Environment.SetEnvironmentVariable("UNITY_PREFS", prefs);
        // With the web host unreachable, table downloads fail the way they would offline.
        Environment.SetEnvironmentVariable("UNITY_WWW_HOST", "http://127.0.0.1:1");
        return prefs;
    }

    /// <summary>Fresh profile, opened in the hangar (which initialises saves and player data).</summary>
    public static void Init()
    {
        Fresh();
        Host.Start("Hangar");
    }

    /// <summary>Saves to the prefs file, then forgets everything and reads saves and player data back from the file.</summary>
    public static void Restart()
    {
        // Starting the hangar again writes the current saves. The prefs path is kept across Fresh,
        // because Fresh picks a new file.
        Host.Start("Hangar");
        string prefs = Environment.GetEnvironmentVariable("UNITY_PREFS");
        Fresh();
        Environment.SetEnvironmentVariable("UNITY_PREFS", prefs);
        // Saves are read back first, then player data is built.
        SavePrefs.Init();
        PlayerInfoInitializer.Init();
    }

    /// <summary>
    /// CallerFilePath is filled in at compile time, so folders resolve to the Data folder beside
    /// the tests' source file, not the build output.
    /// </summary>
    public static string Sheet(string name, [CallerFilePath] string file = "") => Path.Combine(Path.GetDirectoryName(file), "Data", name);

    /// <summary>Runs the runner as its own process on the start scene with these stdin lines.</summary>
    public static string Process(string prefs, params string[] lines)
    {
        // Starts Runner.dll from the test output folder under dotnet, with a temp working
        // directory.
        var info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Runner.dll") + "\"")
        { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false, WorkingDirectory = Path.GetTempPath() };
        // These variables apply to the child process only.
        info.Environment["UNITY_PREFS"] = prefs;
        info.Environment["UNITY_WWW_HOST"] = "http://127.0.0.1:1";
        using var p = System.Diagnostics.Process.Start(info);
        // All lines are written and stdin is closed, so the runner reaches end of input. Stdout is
        // read to the end before waiting, and the wait is capped at 120000 ms.
        p.StandardInput.Write(string.Join("\n", lines) + "\n");
        p.StandardInput.Close();
        string output = p.StandardOutput.ReadToEnd();
        p.WaitForExit(120000);
        return output;
    }

    /// <summary>Opens the start scene with the sheet server on folder (null: unreachable) and lets 10 s pass; returns all output.</summary>
    public static string Start(string folder)
    {
        // With no folder there is no server, and UNITY_WWW_HOST keeps the unreachable value from
        // Fresh. The server is disposed when the method returns, after the 10 s wait.
        using var server = folder == null ? null : SheetServer.Server.Start(Sheet(folder));
        if (server != null) Environment.SetEnvironmentVariable("UNITY_WWW_HOST", server.Url);
        // The start scene's printed output is captured, and Run returns the output of the wait, so
        // the two are joined.
        return Capture(() => Host.Start("Start")) + Host.Run("wait 10");
    }

    /// <summary>What the action prints to stdout (not echoed).</summary>
    public static string Capture(Action a)
    {
        var old = Console.Out;
        var w = new StringWriter();
        Console.SetOut(w);
        // The old writer is put back even if the action throws.
        try { a(); } finally { Console.SetOut(old); }
        return w.ToString();
    }
}

public class StartupTests
{
    /// <summary>
    /// Counts literal, non-overlapping occurrences of part; Regex.Escape keeps its characters
    /// literal.
    /// </summary>
    static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;

    [Fact]
    public void J1_J3_OfflineStartKeepsLocalTablesAndOpensHangarWithDefaultTankAndProfile()
    {
        // A separate process with a fresh save file runs offline. Each of the three tables reports
        // one request error and one end of loading. The default tank opens with 250 money, 10
        // premium, level 1 and a name.
        string output = Profile.Process(Profile.Fresh(), "wait 10", "world", "screen");

        Assert.Equal(3, Count(output, "LoadFromGD request error"));
        Assert.Equal(3, Count(output, "Load from GD ended"));
        Assert.Matches(@"Tank/Chassis1/TowerPlace/Tower1/WeaponPlace/Weapon1/", output);
        Assert.Contains("Money/Count: 250", output);
        Assert.Contains("Premium/Count: 10", output);
        Assert.Contains("Level: 1", output);
        Assert.Matches(@"PlayerBar/Name: \w+", output);
    }

    [Fact]
    public void J1_SheetValuesReplaceLocalOnes()
    {
        Profile.Fresh();
        // A device whose culture writes decimals with a comma reads the sheet's dots alike.
        var culture = CultureInfo.CurrentCulture;
        // The culture is swapped only around Start and restored in finally, so later tests run
        // under the old one.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        string output;
        try { output = Profile.Start("Sheet"); }
        finally { CultureInfo.CurrentCulture = culture; }

        // With the sheet server up there are no request errors. Values from the sheet replace the
        // local ones: base damage 150 instead of 100, card names, and a health step from 650 to
        // 700.5.
        Assert.Equal(0, Count(output, "request error"));
        Assert.Equal("Hangar", SceneManager.GetActiveScene().name);
        Assert.Equal(150, WeaponList.GetWeapon(0).BaseDamage);
        Assert.Equal(1.25f, WeaponList.GetWeapon(0).AimDelay);
        Assert.Equal(450, ((Weapons.Mine)WeaponList.GetActionWeapon(1)).Damage);
        Assert.Equal("chassis_scout", CardList.GetCard(0).Name);
        // Lookup by name returns the same object as lookup by ID.
        Assert.Same(CardList.GetCard(0), CardList.GetCard("chassis_scout"));
        var health = new Card { ID = 0 }.ValuesInfo[0];
        Assert.Equal(("650", "700.5"), (health.Value, health.NextLevelValue));
        Assert.Equal(120, new Card { ID = 1 }.Power);
        Assert.Equal(120, CardList.GetUpgradePrice(1));
        // Rows after an empty row belong to no card.
        Assert.Equal("tower_light", CardList.GetCard(1).Name);
        Assert.Equal(3600, CaseList.GetCase(0).TimeToOpen);
        // A new row opens TimeToOpen seconds from now. The range allows one second to pass.
        var row = new PlayerCases.CaseRow(CaseList.GetCase(0));
        Assert.InRange((row.OpenAt - Default.Utils.SynchronizedTime.Time).TotalSeconds, 3599, 3600);
        Assert.Equal(70, CaseList.GetCase(0).Resourses[0].MinCount);
        // The profile is reset again so later tests don't see the sheet values.
        Profile.Fresh();
    }

    [Theory]
    [InlineData("OldSheet")]
    [InlineData("Broken")]
    [InlineData(null)]
    public void J1_OlderBrokenOrMissingTablesKeepLocalValuesAndCallBackOnce(string folder)
    {
        Profile.Fresh();
        // An older sheet, a broken one and no server all end with each table's end-of-loading line
        // printed once, the hangar open and the local values: damage 100, "chassis_light", 10800
        // s.
        string output = Profile.Start(folder);

        Assert.Equal(3, Count(output, "Load from GD ended"));
        Assert.Equal("Hangar", SceneManager.GetActiveScene().name);
        Assert.Equal(100, WeaponList.GetWeapon(0).BaseDamage);
        Assert.Equal("chassis_light", CardList.GetCard(0).Name);
        Assert.Equal(10800, CaseList.GetCase(0).TimeToOpen);
        Profile.Fresh();
    }

    [Fact]
    public void J1_WeaponLookupsWorkWhileTheirTableWaitsInTheQueue()
    {
        Profile.Init();
        // Fresh clears the tables that Init loaded. Inside the case table's callback, the weapon
        // load is only started, and the lookup right after it must still find the local weapon.
        Profile.Fresh();
        Weapon weapon = null;
        CaseList.LoadFromGD(() =>
        {
            WeaponList.LoadFromGD(null);
            weapon = WeaponList.GetWeapon(0);
        });
        // weapon is non-null here only if the callback has already run by the time LoadFromGD
        // returns.
        Assert.Equal(100, weapon.BaseDamage);
        Profile.Fresh();
    }

    [Fact]
    public void J2_SecondStartKeepsMoneyCardsCasesAndName()
    {
        string prefs = Profile.Fresh();
        // Progress made in this process goes to the prefs file. The second process reads that
        // file: money is 250 + 500 = 750, the name is the same and the case fills slot 0 but not
        // slot 1.
        Profile.Start(null);
        Money.Add(Money.Param.Money, 500);
        PlayerCards.AddCard(7, CardBase.CardRare.Epic);
        Assert.True(PlayerCases.AddCase(0));
        string name = PlayerStatistics.Name;

        string output = Profile.Process(prefs, "wait 10", "screen", "tap HangarUI/MainScreen/EquipmentButton", "tap EquipmentWindow/Tabs/Weapon", "wait 1", "screen");

        Assert.Contains("Money/Count: 750", output);
        Assert.Contains("PlayerBar/Name: " + name, output);
        Assert.DoesNotContain("Slot0/Empty", output);
        Assert.Contains("Slot1/Empty", output);
        // Output after the last "> screen" echo is the weapon tab dump. It holds two cards: the
        // default weapon and the Epic card 7.
        string weaponTab = output.Substring(output.LastIndexOf("> screen"));
        Assert.Equal(2, Regex.Matches(weaponTab, @"Card\d+/Power").Count);
        Profile.Fresh();
    }

    [Fact]
    public void J4_LoadingScreenShowsWhileBattleLoadsAndHidesWithLoadTime()
    {
        Profile.Fresh();
        Profile.Start(null);

        // 0.1 s after the call the loading screen is up. After 3 s the battle scene is active, the
        // battle_started event carries a load_time, and no loading-screen line follows it.
        Default.LoadLevel.Show("FirstLevel");
        string loading = Host.Run("wait 0.1", "screen");
        string loaded = Host.Run("wait 3", "screen");

        Assert.Contains("LoadLevel/", loading);
        Assert.Matches(@"logEvent battle_started \{load_time=[\d.]+\}", loaded);
        Assert.DoesNotContain("LoadLevel/", loaded.Substring(loaded.IndexOf("battle_started")));
        Assert.Equal("FirstLevel", SceneManager.GetActiveScene().name);
        Profile.Fresh();
    }
}
