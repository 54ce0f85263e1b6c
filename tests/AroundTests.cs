/*
 * Exercises sound pooling and saved volumes, analytics start-up, and small UI and scene helpers,
 * each test starting a fresh scene through Host. Start points the prefs file at a new temp path
 * (or the previous one when keepPrefs) and fixes the random seed through environment variables
 * before Host.Start, so saved volumes carry over only between starts that ask to keep them. Sound
 * tests reach the pool through the SoundManager found in the scene and move time on with
 * Battle.Wait or Host wait commands.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Data;
using Default.Utils;
using Dordevel;
using Game.AI;
using Hangar.Equipment;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J20 sound, J22 analytics set-up and J23 UI helpers.</summary>
public class AroundTests
{
    /// <summary>
    /// Static, so it is shared by every test in this class; keepPrefs reuses whatever path the last
    /// Start made, in any test.
    /// </summary>
    static string prefs;

    /// <summary>Starts a quiet scene; a new prefs file unless keepPrefs.</summary>
    static void Start(string scene = "DordevelAdsTestScene", bool keepPrefs = false)
    {
        // With no earlier path, a new file is made even when keepPrefs is asked.
        if (!keepPrefs || prefs == null)
            prefs = Path.Combine(Path.GetTempPath(), "around-" + Guid.NewGuid().ToString("N") + ".json");
        // Both variables are set before Host.Start, which starts the scene they are meant for.
        Environment.SetEnvironmentVariable("UNITY_PREFS", prefs);
        Environment.SetEnvironmentVariable("UNITY_SEED", "5");
        Host.Start(scene);
    }

    /// <summary>
    /// Throws NullReferenceException when the scene has no SoundManager, since FindObjectOfType
    /// then gives null.
    /// </summary>
    static List<AudioSource> Pool => UnityEngine.Object.FindObjectOfType<SoundManager>().Sources.list;

    [Fact]
    public void J20_PoolGrowsWhenBusyAndFreesAfterTheClip()
    {
        Start();
        var played = new List<AudioSource>();
        string log = Profile.Capture(() =>
        {
            // Twelve plays in a row while the earlier ones still run need twelve distinct sources.
            for (int i = 0; i < 12; i++) played.Add(SoundManager.Play("ButtonClick", new Vector3(i, 0, 0)));
        });
        Assert.DoesNotContain("doesn't exist", log);
        AudioClip clip = played[0].clip;
        // Twelve more through the clip object itself; with all 24 still busy the pool has grown to
        // 24, so no source was reused.
        for (int i = 0; i < 12; i++) played.Add(SoundManager.Play(clip, new Vector3(0, 0, i)));
        Assert.Equal(24, played.Distinct().Count());
        Assert.Equal(24, Pool.Count);
        // A spatialBlend of 1 shows that every play given a position is fully 3D.
        Assert.All(played, s => Assert.True(s.isPlaying && s.spatialBlend == 1f && s.clip == clip && s.clip.name == "ButtonClick"));
        Assert.Equal(new Vector3(0, 0, 11), played[23].transform.position);

        // The extra 0.2 s lets the clip end before the check that every source was switched off.
        Battle.Wait(clip.length + 0.2f);
        Assert.All(played, s => Assert.False(s.gameObject.activeSelf));
        // Free sources are reused: the pool does not grow again.
        for (int i = 0; i < 24; i++) SoundManager.Play(clip);
        Assert.Equal(24, Pool.Count);
        // An unknown name logs a message and gives null instead of a source.
        Assert.Contains("Sound Missing doesn't exist", Profile.Capture(() => Assert.Null(SoundManager.Play("Missing"))));
    }

    [Fact]
    public void J20_PoolTakesAFreeSourceWhenTheNextInTurnIsBusy()
    {
        Start();
        // The stub's isPlaying ignores elapsed time when loop is set, so this source stays busy
        // for the whole test.
        AudioSource loop = SoundManager.Play("ButtonClick", true);
        AudioClip clip = loop.clip;
        // Nineteen more give a pool of 20 sources, all but the loop free once the wait below ends.
        for (int i = 0; i < 19; i++) SoundManager.Play(clip);
        Battle.Wait(clip.length + 0.2f);
        // The looping source is next in turn; a freed one is taken instead of a new one.
        Assert.NotSame(loop, SoundManager.Play(clip));
        // Still 20: the play took a freed source and added none.
        Assert.Equal(20, Pool.Count);
    }

    [Fact]
    public void J20_VolumesAreKeptInPrefsAndMusicLoops()
    {
        Start();
        SoundManager.Play("ButtonClick");
        // Levels are set after a play, so the source already in the pool must be updated too.
        SoundManager.SetSoundLevel(0.3f);
        SoundManager.SetMusicLevel(0.6f);
        Assert.All(Pool, s => Assert.Equal(0.3f, s.volume));

        // A restart with the same prefs file begins a new scene, so the levels read back must come
        // from the saved prefs.
        Start(keepPrefs: true);
        Assert.Equal(0.3f, PlayerPrefs.GetFloat("soundLevel"));
        AudioSource source = SoundManager.Play("ButtonClick");
        SoundManager.PlayMusic("ButtonClick");
        var manager = UnityEngine.Object.FindObjectOfType<SoundManager>();
        Assert.Equal(0.3f, SoundManager.GetSoundLevel());
        Assert.Equal(0.6f, SoundManager.GetMusicLevel());
        Assert.Equal(0.3f, source.volume);
        Assert.All(Pool, s => Assert.Equal(0.3f, s.volume));
        // Music plays at a third of the music level: 0.6 * 0.33 = 0.198, compared to 4 decimal
        // places.
        Assert.Equal(0.6f * 0.33f, manager.MusicSource.volume, 4);
        Assert.True(manager.MusicSource.loop && manager.MusicSource.isPlaying);

        // A manager placed in a scene takes the saved volumes too.
        Start(keepPrefs: true);
        manager = new GameObject("SoundManager").AddComponent<SoundManager>();
        Assert.All(Pool, s => Assert.Equal(0.3f, s.volume));
        Assert.Equal(0.6f * 0.33f, manager.MusicSource.volume, 4);
    }

    [Fact]
    public void J22_InitAmplitudeOncePerId()
    {
        Start();
        var loader = new AnalyticsLoader();
        string log = Profile.Capture(() =>
        {
            loader.InitAmplitude("key-1");
            // The second call with the same key must not start anything again; the regex counts
            // allow one opt-out and one init.
            loader.InitAmplitude("key-1");
        });
        // The ads plugin has no consent to personalized ads, so analytics opts out.
        Assert.Single(Regex.Matches(log, @"\[Amplitude\] setOptOut true"));
        Assert.Single(Regex.Matches(log, @"\[Amplitude\] init key-1"));
        // A different key starts again.
        Assert.Contains("[Amplitude] init key-2", Profile.Capture(() => loader.InitAmplitude("key-2")));
    }

    /// <summary>
    /// Makes a child rect with horizontal anchors from anchor.x to anchor.y and both vertical
    /// anchors at the middle; anchor (0, 1) stretches it across the parent, so a width of 0 in size
    /// makes it exactly the parent's width.
    /// </summary>
    static RectTransform Rect(string name, Transform parent, Vector2 anchor, Vector2 size)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        var rt = go.AddComponent<RectTransform>();
        rt.anchorMin = new Vector2(anchor.x, 0.5f);
        rt.anchorMax = new Vector2(anchor.y, 0.5f);
        rt.sizeDelta = size;
        return rt;
    }

    /// <summary>
    /// GetWorldCorners gives bottom-left, top-left, top-right, bottom-right, so corners 0 and 3
    /// give the left and right world x.
    /// </summary>
    static float[] Xs(RectTransform rt)
    {
        var c = new Vector3[4];
        rt.GetWorldCorners(c);
        return new[] { c[0].x, c[3].x };
    }

    [Theory]
    [InlineData(TextAnchor.MiddleLeft, FollowText.Side.Right)]
    [InlineData(TextAnchor.MiddleCenter, FollowText.Side.Right)]
    [InlineData(TextAnchor.MiddleRight, FollowText.Side.Left)]
    [InlineData(TextAnchor.MiddleCenter, FollowText.Side.Left)]
    public void J23_FollowTextKeepsTheIconBesideTheText(TextAnchor alignment, FollowText.Side side)
    {
        Start();
        var canvas = new GameObject("Canvas").AddComponent<RectTransform>();
        // A 300 px bar: the text spans it, the icon hangs on the bar's edge on its side, or on its
        // centre (the text's pivot) for centered text.
        RectTransform bar = Rect("Bar", canvas, new Vector2(0.5f, 0.5f), new Vector2(300, 50));
        RectTransform textRT = Rect("Text", bar, new Vector2(0, 1), new Vector2(0, 40));
        Text text = textRT.gameObject.AddComponent<Text>();
        text.text = "1234";
        text.fontSize = 20;
        text.alignment = alignment;
        // The icon's anchor: 0.5 for centered text, otherwise the bar's left edge for Side.Right
        // and its right edge for Side.Left.
        float edge = alignment == TextAnchor.MiddleCenter ? 0.5f : side == FollowText.Side.Right ? 0 : 1;
        RectTransform icon = Rect("Icon", bar, new Vector2(edge, edge), new Vector2(30, 30));
        // The icon stays inactive until its private text field is set, so the component is enabled
        // only once it has a text.
        icon.gameObject.SetActive(false);
        FollowText follow = icon.gameObject.AddComponent<FollowText>();
        // The field is private, so it is filled by reflection; renaming it breaks this test.
        typeof(FollowText).GetField("text", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(follow, text);
        follow.side = side;
        icon.gameObject.SetActive(true);

        foreach (string value in new[] { "1234", "1234567890" })
        {
            text.text = value;
            Host.Run("wait 0.1");
            float[] box = Xs(textRT), ic = Xs(icon);
            float w = text.preferredWidth;
            float shift = alignment == TextAnchor.MiddleLeft ? 0 : alignment == TextAnchor.MiddleCenter ? 0.5f : 1;
            // Left end of the drawn text is the box's left plus shift times the spare width.
            // Example: a 300 px box, "1234" at font 20 gives w = 40, and centered shift 0.5 gives
            // left = box[0] + 130.
            float left = box[0] + shift * (box[1] - box[0] - w);
            // Side.Right wants the icon's left edge spacing past the text's right end; Side.Left
            // wants its right edge spacing before the text's left end.
            if (side == FollowText.Side.Right)
                Assert.Equal(left + w + follow.spacing, ic[0], 3);
            else
                Assert.Equal(left - follow.spacing, ic[1], 3);
        }
    }

    [Fact]
    public void J23_SmallHelpers()
    {
        Start();
        // FPSDebug hides itself.
        var fps = new GameObject("FPS").AddComponent<FPSDebug>();
        // The light blinks over frames.
        var flicker = new GameObject("Flash").AddComponent<WFX_LightFlicker>();
        // The Light is taken, not added, so the test expects it on the object with
        // WFX_LightFlicker; without it light is null and the loop throws.
        var light = flicker.GetComponent<Light>();
        var states = new List<bool>();
        for (int i = 0; i < 12; i++)
        {
            // Twelve steps of about one 30 Hz frame each.
            Host.Run("wait 0.0334");
            states.Add(light.enabled);
        }
        Assert.False(fps.gameObject.activeSelf);
        // Counts changes between neighbouring samples; four or more shows blinking rather than one
        // switch.
        Assert.True(states.Zip(states.Skip(1), (a, b) => a != b).Count(c => c) >= 4, string.Join(",", states));

        // ClickableObject forwards OnClick, PointerOnMe enter and exit.
        int clicks = 0;
        var clickable = new GameObject("Click").AddComponent<ClickableObject>();
        ((IClickableObject)clickable).OnClick();
        // Only the click after this assignment counts, so clicks ends at 1; the earlier one, with
        // no action set, must just do nothing.
        clickable.OnClickAction = () => clicks++;
        ((IClickableObject)clickable).OnClick();
        var pointer = new GameObject("Pointer").AddComponent<PointerOnMe>();
        var seen = new List<string>();
        // Enter before Init has no callbacks, so seen holds only the pair that follows Init.
        pointer.OnPointerEnter(null);
        pointer.Init(p => seen.Add("enter " + p.name), p => seen.Add("exit " + p.name));
        pointer.OnPointerEnter(null);
        pointer.OnPointerExit(null);
        Assert.Equal(1, clicks);
        Assert.Equal(new[] { "enter Pointer", "exit Pointer" }, seen);

        // TeamColors gives each team its own tinted copy of the base material.
        Material blue = TeamColors.GetMaterial(0), red = TeamColors.GetMaterial(1);
        // The same asset GetMaterial tints from, used to check the colours.
        var asset = Resources.Load<TeamColors>("TeamColors");
        Assert.Equal(asset.Colors[0], blue.color);
        Assert.Equal(asset.Colors[1], red.color);
        // A second call for team 0 gives the same object, so each team's copy is made once.
        Assert.Same(blue, TeamColors.GetMaterial(0));
        // The base material keeps a colour other than team 1's, so the tint went onto a copy.
        Assert.NotEqual(asset.BaseMaterial.color, red.color);
    }

    [Fact]
    public void J23_GroundWayPointsDropOntoTheGround()
    {
        Start();
        var ground = new GameObject("Ground");
        // The ground box is 2 high and centred at the origin, so its top is at y 1.
        ground.AddComponent<BoxCollider>().size = new Vector3(100, 2, 100);
        var roof = new GameObject("Roof") { layer = 9 };
        roof.transform.position = new Vector3(0, 50, 0);
        roof.AddComponent<BoxCollider>().size = new Vector3(100, 2, 100);
        var point = new GameObject("Points").AddComponent<EnemyRespPoint>();
        point.Points = new List<Vector3> { new Vector3(5, 30, 5), new Vector3(-10, -20, 3), new Vector3(400, 7, 0) };
        point.GroundWayPoints();
        // Every point inside the 100 by 100 area ends on the ground's top at y 1, not on the roof
        // at y 50 on layer 9, wherever it started; the point at x 400 lies outside both boxes and
        // keeps its position.
        Assert.Equal(new[] { new Vector3(5, 1, 5), new Vector3(-10, 1, 3), new Vector3(400, 7, 0) }, point.Points);
    }
    [Fact]
    public void J20_BattleShotPlaysAListedClipAtTheGun()
    {
        Start("FirstLevel");
        // Half a second for the level to start, a tap on the fire button, then 0.1 s for the
        // shot's sound.
        Host.Run("wait 0.5", "tap ButtonsField/Panel/Fire", "wait 0.1");
        var busy = Pool.Where(s => s.gameObject.activeSelf).ToList();
        Assert.All(busy, s => Assert.Contains(s.clip.name, SoundList.GetSoundNames()));
        Vector3 player = Game.GameInfo.PlayerTank.transform.position;
        // A 3D source within 5 units of the player's tank is taken as the shot played at the gun.
        Assert.Contains(busy, s => s.spatialBlend == 1f && Vector3.Distance(s.transform.position, player) < 5);
    }
}
