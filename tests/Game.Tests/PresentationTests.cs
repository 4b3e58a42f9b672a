/*
 * Checks battle presentation: sound sets, backdrop layers, weather, camera shake, fades, music and
 * decorations. Each test starts the Battle scene with a chosen mission and seed through
 * StartBattle, runs frames, and reads private fields through SerializedFields. Missions 1, 2 and 3
 * serve as the plain, rain and sandstorm battles. Tests that read a controller after a second
 * StartBattle fetch it again from GameController.Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PresentationTests
{
    private const string PlainMission = "1";
    private const string RainMission = "2";
    private const string SandstormMission = "3";

    private static void StartBattle(string mission, int seed = 1)
    {
        // The seed defaults to 1; the sandstorm test passes 3 and the leaves test 2.
        Scenes.Start(PlayerOptions.Parse(new[] { "Battle", "--mission", mission, "--seed", seed.ToString() }));
        InputLines.RunFrames(0.1f);
    }

    /// <summary>
    /// Looks up the live sound-set component of type T; after an unload it yields a newly loaded
    /// one, as the first test shows.
    /// </summary>
    private static T Sounds<T>() where T : MonoBehaviour => SoundManager.Instance.TryGetSoundManager<T>();

    private static AudioSource Source(object owner, string field) => SerializedFields.Get<AudioSource>(owner, field);

    /// <summary>
    /// Returns null when no clip is assigned, so asserts on an unused source compare against null
    /// instead of throwing.
    /// </summary>
    private static string ClipName(AudioSource source) => source.clip == null ? null : source.clip.name;

    private static Transform Layer(string field) => SerializedFields.Get<Transform>(GameController.Instance.BackgroundManager, field);

    [Fact]
    public void SoundSetsPlayHitsByTheDealersUnitTypeAndReloadAfterUnload()
    {
        StartBattle(PlainMission);
        SoundsBattle battle = Sounds<SoundsBattle>();

        // Each request is routed to the named set, but the bus-part and lose sounds end up on
        // SoundsCommon's sources.
        SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.CommonZombieDeath());
        SoundManager.Instance.TryPlayOn<SoundsBusUpgrade>(m => m.PlayBusPartMount(false));
        SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.PlayBattleLose());

        Assert.True(Source(battle, "sourceZombieDeath").isPlaying);
        Assert.StartsWith("common_zombie_death_", ClipName(Source(battle, "sourceZombieDeath")));
        Assert.Equal("bus_part_un_mount", ClipName(Sounds<SoundsCommon>().SourceGuiAddit));
        Assert.Equal("battle_loose", ClipName(Sounds<SoundsCommon>().SourceLoot));

        // The Type of the unit hit picks which list or source plays.
        var human = new FakeTarget { Type = UnitType.Human };
        var meleeList = SerializedFields.Get<SoundList>(battle, "soundsMeleeAttacksHumans");
        var meleeSources = SerializedFields.Get<List<AudioSource>>(meleeList, "sources");

        // A critical melee hit on a human plays two sources from the melee list, with the crit
        // clip on the second.
        battle.MeleeHit(true, human);
        Assert.Equal(2, meleeSources.Count(s => s.isPlaying));
        Assert.Equal("melee_crit_attack", ClipName(meleeSources[1]));

        // A zombie target goes to the single zombie-attack source instead of the list.
        battle.MeleeHit(false, new FakeTarget { Type = UnitType.Zombie });
        Assert.Equal("melee_attack_zombie", ClipName(Source(battle, "sourceZombieAttack")));

        battle.RangeHit(human);
        Assert.True(Source(battle, "sourceHumanAttack").isPlaying);

        SoundManager.Instance.UnLoad(SoundManager.SoundBundle.SoundsBattle);
        InputLines.RunFrames(0.1f);
        // The old reference compares equal to null under Unity's rules for destroyed objects, and
        // asking again loads the set anew.
        Assert.True(battle == null);
        Assert.NotNull(Sounds<SoundsBattle>());
    }

    [Fact]
    public void BattleSoundsPauseByTheirCheckersFadeAndSuspend()
    {
        StartBattle(RainMission);
        SoundsBattle battle = Sounds<SoundsBattle>();
        AudioSource rain = Source(battle, "sourceRain");
        AudioSource sandstorm = Source(battle, "sourceSandstorm");
        // The rain mission starts its looping rain sound at once; the sandstorm is raised by hand
        // and a buff sound is started.
        Assert.True(rain.isPlaying && rain.loop);
        battle.SetSandStormState(SandEffect.SandStormState.Raising, 2);
        battle.BuffBattle();

        // Pausing the battle stops both weather loops but leaves the buff playing; unpausing
        // resumes the loops.
        GameController.Instance.IsBattlePaused = true;
        Assert.False(rain.isPlaying || sandstorm.isPlaying);
        Assert.True(Source(battle, "sourceBuff").isPlaying);
        GameController.Instance.IsBattlePaused = false;
        Assert.True(rain.isPlaying && sandstorm.isPlaying);

        float volume;
        var mixer = SerializedFields.Get<UnityEngine.Audio.AudioMixerGroup>(SoundManager.Instance, "battleGroup").audioMixer;
        // The fade drives the mixer's BattleVolume to -80 dB within 1.5 seconds, and
        // ResetBattleSounds restores 0 dB at once.
        SoundManager.Instance.FadeBattleSounds();
        InputLines.RunFrames(1.5f);
        mixer.GetFloat("BattleVolume", out volume);
        Assert.Equal(-80f, volume);
        SoundManager.Instance.ResetBattleSounds();
        mixer.GetFloat("BattleVolume", out volume);
        Assert.Equal(0f, volume);

        // Suspension is counted: two increases need two decreases to unpause, and an extra
        // decrease still leaves the listener unpaused.
        SoundManager.Instance.IncreaseSuspendSoundsCounter();
        SoundManager.Instance.IncreaseSuspendSoundsCounter();
        SoundManager.Instance.DecreaseSuspendSoundsCounter();
        Assert.True(AudioListener.pause);
        SoundManager.Instance.DecreaseSuspendSoundsCounter();
        SoundManager.Instance.DecreaseSuspendSoundsCounter();
        Assert.False(AudioListener.pause);
    }

    [Fact]
    public void SawSoundRunsStartLoopAndRelease()
    {
        StartBattle(PlainMission);
        // A saw unit is spawned on the left team to give the controller its owner.
        var saw = (SawBehaviour)GameController.Instance.LeftTeam.Spawner.SpawnUnit(CreatureTemplate.CreatureType.h_saw, -150, 50);
        var controller = new SawSoundController();
        controller.Init(saw);
        AudioSource source = SerializedFields.Get<AudioSource>(controller, "source");

        // Release with nothing started plays nothing.
        controller.SawRelease();
        Assert.False(source.isPlaying);
        // Start plays a one-shot clip; after it ends, the controller switches to the looping clip.
        controller.SawStart();
        Assert.Equal("saw_start", ClipName(source));
        Assert.False(source.loop);
        InputLines.RunFrames(1.2f);
        Assert.Equal("saw_loop", ClipName(source));
        Assert.True(source.loop && source.isPlaying);

        // Release plays its own clip. A Start during it keeps the release clip until it ends, and
        // then the start clip plays.
        controller.SawRelease();
        Assert.Equal("saw_release", ClipName(source));
        controller.SawStart();
        Assert.Equal("saw_release", ClipName(source));
        InputLines.RunFrames(1.2f);
        Assert.Equal("saw_start", ClipName(source));
    }

    [Fact]
    public void BackdropTilesEachLayerAndSandstormKeepsOnlyTheRoad()
    {
        StartBattle(PlainMission);
        // (int)Ceil(768 / width) + 1 with integer division: widths 400, 300, 256, 384.
        Assert.Equal(2, Layer("skyTransform").GetChild(0).childCount);
        Assert.Equal(3, Layer("farForestsTransform").GetChild(0).childCount);
        Assert.Equal(4, Layer("forestsTransform").GetChild(0).childCount);
        Assert.Equal(3, Layer("roadsTransform").GetChild(0).childCount);
        // The background layer's first child is the instantiated background prefab.
        Assert.Equal("background(Clone)", Layer("backgroundTransform").GetChild(0).name);

        StartBattle(SandstormMission);
        // In the sandstorm mission the sky layer has no children and the road layer keeps one.
        Assert.Equal(0, Layer("skyTransform").childCount);
        Assert.Equal(1, Layer("roadsTransform").childCount);
    }

    [Fact]
    public void BackdropAlertsOnAMissingSpriteAndThrowsOnAMissingPrefab()
    {
        StartBattle(PlainMission);
        MissionInfo mission = GameController.Settings.Mission;
        SpriteHolder parallax = GameController.Instance.AssetBundleLoaderSetBattleResources.LoadBundle(mission.SetId.ToString()).Parallax;
        // Removing the sky sprite from the loaded parallax set makes Init report it as missing.
        SerializedFields.Get<List<Sprite>>(parallax, "sprites").RemoveAll(s => s.name == "sky");

        BackgroundManager manager = BackdropObjects.CreateBackgroundManager(new GameObject("level").transform);
        string background = mission.BackgroundName;
        // Renaming the background makes Init throw; the real name is restored right after, since
        // the mission object belongs to the game settings.
        mission.BackgroundName = "missing";
        var logs = new List<string>();
        Application.LogCallback log = (text, stack, type) => logs.Add(type + " " + text);
        // The handler is attached only around Init, so the list holds just the messages Init logs.
        Application.logMessageReceived += log;
        var error = Assert.Throws<Exception>(() => manager.Init(mission));
        Application.logMessageReceived -= log;
        mission.BackgroundName = background;

        string message = "Parallax sprite 'sky' was not found for setId: " + mission.SetId;
        // A missing sprite gives an alert warning followed by an error with the same text, and the
        // sky layer stays empty.
        Assert.Equal(new[] { "Warning Alert: " + message, "Error " + message }, logs);

        // The exception names the missing background and the mission ID.
        Assert.Equal("Not found Background: missing; Mission: " + mission.Id, error.Message);
        Assert.Equal(0, SerializedFields.Get<Transform>(manager, "skyTransform").GetChild(0).childCount);
    }

    [Fact]
    public void SandstormWavesStartWithinTheCooldownsAndChangeTheWind()
    {
        StartBattle(SandstormMission, 3);
        SandEffect sand = GameController.Instance.BackgroundManager.SandEffect;
        // A naked zombie registered at x 300 lets the test see strong wind push it back at least
        // 30 units.
        var walker = new FakeTarget { Type = UnitType.Zombie, CreatureType = CreatureTemplate.CreatureType.z_naked, XYZ = new Vector3(300, 0, 50) };
        GameController.Instance.UnitRegister.RegisterUnit(walker);
        var changes = new List<KeyValuePair<float, bool>>();
        // Each change records the fixed time and whether the wind turned strong.
        sand.WindChanged += strong => changes.Add(new KeyValuePair<float, bool>(Time.fixedTime, strong));
        float start = Time.fixedTime;

        InputLines.RunFrames(40f);

        // Over 40 seconds at least four changes happen. The first strong wind comes 4.9 to 10
        // seconds in, and calm follows 2.7 to 2.9 seconds later.
        Assert.True(changes.Count >= 4);
        Assert.InRange(changes[0].Key - start, 4.9f, 10f);
        Assert.True(changes[0].Value && !changes[1].Value);
        Assert.InRange(changes[1].Key - changes[0].Key, 2.7f, 2.9f);
        Assert.True(walker.XYZ.x <= 300 - 30);
    }

    [Fact]
    public void RainPlaysItsLoopAndKeepsAReflectionUnderEachLiveUnit()
    {
        StartBattle(RainMission);
        InputLines.RunFrames(10f);

        FxRain rain = Layer("rainEffectTransform").GetComponentInChildren<FxRain>();
        Assert.True(RainEffect.Active);
        Assert.Equal("puddles", rain.PuddleMask.name);
        Assert.True(Source(Sounds<SoundsBattle>(), "sourceRain").isPlaying);
        // Live units are those not dead that still hold a BattleUnit. There must be one reflection
        // per live unit, including one at the first unit's position.
        var live = GameController.Instance.UnitRegister.Units.OfType<CommonUnitBehaviour>().Where(u => !u.IsDead && u.BattleUnit != null).ToList();
        var shown = rain.ParentForReflections.GetComponentsInChildren<FxReflections>();
        Assert.NotEmpty(live);
        Assert.Equal(live.Count, shown.Length);
        Assert.Contains(shown, r => r.transform.position == live[0].XYZ);
    }

    [Fact]
    public void CameraShakesAndComesBack()
    {
        StartBattle(PlainMission);
        CameraController camera = GameController.Instance.CameraController;

        // One real step after a bullet-shot shake, the camera sits 3.5 to 4 units from its rest
        // position.
        camera.ShakeOnBulletShot();
        InputLines.RunFrames(Engine.RealStep);
        Assert.InRange(camera.transform.localPosition.magnitude, 3.5f, 4f);
        // The ground-hit shake is still moving the camera after 0.2 s and has returned it to zero
        // by 0.7 s.
        camera.ShakeOnGroundHit(0.5f, 2);
        InputLines.RunFrames(0.2f);
        Assert.NotEqual(Vector3.zero, camera.transform.localPosition);
        InputLines.RunFrames(0.5f);
        Assert.Equal(Vector3.zero, camera.transform.localPosition);
    }

    [Fact]
    public void FadeClearsAtStartAndRunsTheFinalCallbackOnce()
    {
        StartBattle(PlainMission);
        BattleFadeController fade = GameController.Instance.FadeController;
        InputLines.RunFrames(1f);
        Assert.False(fade.gameObject.activeSelf);

        int called = 0;
        // Two calls run the callback once; the fade ends fully opaque and the music is silenced.
        fade.ShowFinalFade(() => called++);
        fade.ShowFinalFade(() => called++);
        InputLines.RunFrames(1f);

        Assert.Equal(1, called);
        Assert.Equal(1f, fade.FadeColor.a);
        Assert.Equal(0f, SerializedFields.Get<AudioSource>(AudioPlayer.Instance, "musicSource").volume);
    }

    [Fact]
    public void EventBattlesPlayTheChristmasTrackOnlyAtChristmas()
    {
        // Declared outside the loop so the last pass's music source can be checked afterwards.
        AudioSource music = null;
        DateTime today = DateTime.UtcNow;
        try
        {
            foreach (bool christmas in new[] { true, false })
            {
                // Each pass restarts an event battle and then sets the date; frames then run so
                // the music picks its track.
                Scenes.Start(PlayerOptions.Parse(new[] { "Battle", "--event" }));
                // data/config.json holds Christmas from 2026-12-22 to 2027-01-05.
                ConfigAndDateLoader.Instance.SetDate(new DateTime(2026, christmas ? 12 : 11, 25));
                InputLines.RunFrames(0.1f);

                music = SerializedFields.Get<AudioSource>(AudioPlayer.Instance, "musicSource");
                Assert.Equal(christmas ? "music_christmas" : "music_battle_pve_normal", ClipName(music));
            }
            // After the non-Christmas pass the battle track plays in a loop.
            Assert.True(music.isPlaying && music.loop);
        }
        finally
        {
            // Restores the real date in finally, so later tests run on today's calendar even when
            // an assert fails.
            ConfigAndDateLoader.Instance.SetDate(today);
        }
    }

    [Fact]
    public void LeavesFallOnSetOneAndCrowsFlyOffAtTheFinalWave()
    {
        StartBattle(PlainMission, 2);
        LeafManager leaves = GameController.Instance.LeafManager;
        // The plain mission's set starts with the leaf manager active.
        Assert.True(leaves.gameObject.activeSelf);
        int before = leaves.transform.childCount;
        var crows = UnityEngine.Object.FindObjectOfType<SittingCrowsPlace>();

        // The final wave adds ten leaves at once. After a frame step the crows are in fly_away,
        // with their sound on SoundsCommon.
        GameController.Instance.InitFinalWave();
        Assert.Equal(before + 10, leaves.transform.childCount);
        InputLines.RunFrames(0.1f);
        Assert.True(crows.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("fly_away"));
        Assert.Equal("crows", ClipName(Sounds<SoundsCommon>().SourceGuiAddit));

        StartBattle(RainMission);
        // The rain mission's set keeps the leaf manager inactive.
        Assert.False(GameController.Instance.LeafManager.gameObject.activeSelf);
    }
}
