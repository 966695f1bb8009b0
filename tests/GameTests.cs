/*
 * Runs xUnit scenarios against a whole level scene, driving it the way a player would: Start wipes
 * saved prefs, picks the platform, seeds the random source and sends console output to a writer,
 * then builds a fresh LevelScene. Tests advance simulated time with Wait, press buttons by name,
 * click screen points or keys, and then read the LevelManager and GameManager singletons and the
 * scene's UI objects. Sound events appear as console lines, which Output captures for one action
 * at a time. The helpers use _scene, so every test calls Start first.
 */
using System;
using System.IO;
using System.Linq;
using DragonBones;
using FMODUnity;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// Holds every console write after Start; Output clears it rather than swapping writers, so the
    /// redirect set in Start stays in place.
    /// </summary>
    private readonly StringWriter _output = new StringWriter();
    /// <summary>
    /// Set by Start, and replaced directly when a test needs a second scene over the same saved
    /// prefs.
    /// </summary>
    private LevelScene _scene;

    /// <summary>
    /// Looked up on each read, so it turns null once the level is torn down, as the Menu test
    /// checks.
    /// </summary>
    private static LevelManager Level => Singleton<LevelManager>.Instance;

    private LevelScene Start(int level = 1, bool android = false)
    {
        // Deletes the prefs file so a level saved by an earlier test cannot leak in; for level 1
        // no key is written at all.
        File.Delete("PlayerPrefs.txt");
        if (level != 1)
        {
            PlayerPrefs.SetInt("ActualLevel", level);
        }
        Application.platform = android ? RuntimePlatform.Android : RuntimePlatform.LinuxPlayer;
        // A fixed seed keeps spawn counts and NPC movement repeatable, so the exact counts and
        // ranges asserted below hold on every run.
        UnityEngine.Random.generator = new System.Random(7);
        Console.SetOut(_output);
        return _scene = new LevelScene();
    }

    private string Output(Action action)
    {
        _output.GetStringBuilder().Clear();
        action();
        return _output.ToString();
    }

    private void SelectLost(int count, int decoys = 0)
    {
        // 30.1 seconds moves past the 30-second Awake phase, during which chest presses are
        // ignored.
        _scene.Wait(30.1f);
        // Presses the requested number of real lost items first, then decoys whose owner never
        // spawned; SelectLost(2, 1) presses two real items and one decoy.
        foreach (LfObjects item in Level.lfChest.GetItemList().Where(i => i.hasOwnerSpawned).Take(count)
                     .Concat(Level.lfChest.GetItemList().Where(i => !i.hasOwnerSpawned).Take(decoys)))
        {
            _scene.Press(item.name);
        }
    }

    private bool ClickLostNpc()
    {
        (NPC npc, Vector3 screen) = _scene.NpcsInView().First(p => !string.IsNullOrEmpty(p.npc.objectLostName));
        _scene.Click(screen.x, screen.y);
        // Short-circuits to false when the banner stays shut; when it opens, Single throws unless
        // the banner camera sees exactly one object, the clicked NPC's clone.
        return _scene.bannerPanel.activeSelf && _scene.BannerCameraSees().Single().name == npc.name + "(Clone)";
    }

    // --------------------------------------------------------- JOBS

    [Fact]
    public void LevelStartLoadsTheLevelSetsTheTimerBeginsTheRoundAndPlaysMusic()
    {
        Start();
        // Level 1 gives a 30-second timer, which starts running within the first 0.1 seconds of
        // Wait.
        Assert.Equal(30, Level._timerLeft);
        string music = Output(() => _scene.Wait(0.1f));
        Assert.Equal("Awake", _scene.phaseText.text);
        Assert.True(Level._timerLeft < 30);
        Assert.Contains("start event:/GamePlay/Gameplay_Music01", music);
        Assert.Contains("UI_Announcer_HarryUp", music);
        Assert.Contains("timeline event:/GamePlay/Gameplay_Music01 50000 ms", music);
    }

    [Fact]
    public void SpawningFillsTheAreasAndTheChestList()
    {
        Start();
        _scene.Wait(0.1f);
        var items = Level.lfChest.GetItemList();
        int lost = items.Count(i => i.hasOwnerSpawned);
        // At level 1 with seed 7, three NPCs carry a lost item, and the decoy count falls between
        // 3 and 6.
        Assert.Equal(3, lost);
        Assert.Equal(lost, UnityEngine.Object.FindObjectsOfType<NPC>().Count(n => !string.IsNullOrEmpty(n.objectLostName)));
        Assert.InRange(items.Count - lost, lost, lost + 3);
        // The score target is (lost − 1) × 10, so three lost items give 20.
        Assert.Equal((lost - 1) * 10, Level.scoreLevel[1]);
        Assert.All(items, i => Assert.Equal((i.sprite, "Checkmark", "event:/UI/Gameplay/UI_Game_Check"),
            (i.uiItem.GetComponent<Image>().sprite, i.uiItem.checkmarkImage.sprite.name, i.uiItem.sound)));
    }

    [Fact]
    public void NpcsWanderOnTheGroundWalkingWhileMoving()
    {
        Start();
        _scene.Wait(0.1f);
        NPC[] npcs = UnityEngine.Object.FindObjectsOfType<NPC>();
        Vector3[] before = npcs.Select(n => n.transform.position).ToArray();
        _scene.Wait(3);
        // At least one NPC must travel over 0.5 units in 3 seconds, while all of them stay at
        // height 0.
        Assert.Contains(npcs, n => (n.transform.position - before[Array.IndexOf(npcs, n)]).magnitude > 0.5f);
        Assert.All(npcs, n => Assert.Equal(0, n.transform.position.y));
        // The animation name follows the agent: "walk" while 0.5 or more remains to the target,
        // "idle" otherwise.
        Assert.All(npcs, n => Assert.Equal(n.GetComponent<NavMeshAgent>().remainingDistance >= 0.5f ? "walk" : "idle",
            n.GetComponent<UnityArmatureComponent>().animation.lastAnimationName));
    }

    [Fact]
    public void PhasesCountDownAndAdvanceClosingTheBanner()
    {
        Start();
        _scene.Wait(10);
        // 10 seconds into the 30-second Awake phase, the display reads 20.
        Assert.Equal("20", _scene.timerText.text);
        UI_BannerCharacter.SOpenBanner();
        _scene.Wait(20.1f);
        // The total reaches 30.1 seconds, 0.1 into Start, which shows 29 and closes the banner
        // opened during Awake.
        Assert.Equal(("Start", "29", false), (_scene.phaseText.text, _scene.timerText.text, _scene.bannerPanel.activeSelf));
        // Start lasts 30 seconds and End 15 before Calc is reached.
        _scene.Wait(30);
        Assert.Equal("End", _scene.phaseText.text);
        _scene.Wait(15);
        Assert.Equal("Calc", _scene.phaseText.text);
    }

    [Fact]
    public void CameraSwitchesAreasWrappingAtBothEndsThroughTheOverlay()
    {
        Start();
        _scene.Wait(0.1f);
        // Prev from the first area wraps to the last one at x = 200; the overlay is shown with
        // _IsRight 0 for a leftward swipe and hidden once the move ends.
        Assert.Contains("UI_Game_SwipeCamera", Output(() => _scene.Press("Prev")));
        Assert.Equal((true, 0f), (_scene.overlay.enabled, _scene.overlay.material.floats["_IsRight"]));
        _scene.Wait(1);
        Assert.Equal((200f, false), (_scene.mainCamera.transform.position.x, _scene.overlay.enabled));
        _scene.Press("Next");
        Assert.Equal(1f, _scene.overlay.material.floats["_IsRight"]);
        _scene.Wait(1);
        Assert.Equal(0f, _scene.mainCamera.transform.position.x);
        // Puts the camera at x = 50, which is no area position, to check where the S key returns
        // it: (0, 0, -85).
        _scene.mainCamera.transform.position = new Vector3(50, 0, 0);
        _scene.Key(KeyCode.S);
        _scene.Wait(1);
        Assert.Equal(new Vector3(0, 0, -85), _scene.mainCamera.transform.position);
    }

    [Fact]
    public void ClickingAnNpcInTheStartPhaseShowsItWithoutItsLostItem()
    {
        Start();
        _scene.Wait(30.1f);
        NPC npc = _scene.NpcsInView().First(p => !string.IsNullOrEmpty(p.npc.objectLostName)).npc;
        Assert.True(ClickLostNpc());
        GameObject clone = _scene.BannerCameraSees().Single();
        Assert.True(_scene.bannerPanel.activeSelf);
        // The clone is placed at (-200, -200, 0) on the BannerChar layer, away from the level, and
        // loses its NPC component.
        Assert.Equal(new Vector3(-200, -200, 0), clone.transform.position);
        Assert.Equal(LayerMask.NameToLayer("BannerChar"), clone.layer);
        Assert.Null(clone.GetComponent<NPC>());
        Assert.DoesNotContain(npc.objectLostName, clone.GetComponentsInChildren<MeshRenderer>().Select(m => m.name));
        // Exactly one renderer is dropped from the clone, the one named after the NPC's lost item.
        Assert.Equal(npc.GetComponentsInChildren<MeshRenderer>().Length - 1, clone.GetComponentsInChildren<MeshRenderer>().Length);
        // The banner camera sits at an offset of (0.25, 3, -10) from the clone.
        Assert.Equal(new Vector3(-199.75f, -197, -10), _scene.bannerCamera.transform.position);
        // A click at (1, 1) closes the banner and removes the clone, leaving the banner camera
        // nothing to see.
        _scene.Click(1, 1);
        Assert.False(_scene.bannerPanel.activeSelf);
        Assert.Empty(_scene.BannerCameraSees());
    }

    [Fact]
    public void ChestEntriesToggleSelectionAndColourOutsideTheAwakePhase()
    {
        Start();
        _scene.Wait(0.1f);
        LfObjects item = Level.lfChest.GetItemList()[0];
        Image image = item.uiItem.GetComponent<Image>();
        Color normal = image.color;
        // A press in the Awake phase neither selects the entry nor recolours it.
        _scene.Press(item.name);
        Assert.Equal((false, normal), (item.IsSelected(), image.color));
        _scene.Wait(30);
        _scene.Press(item.name);
        Assert.Equal((true, item.uiItem.GetComponent<UIChangeButtonColor>().selectedColor), (item.IsSelected(), image.color));
        _scene.Press(item.name);
        Assert.Equal((false, normal), (item.IsSelected(), image.color));
    }

    [Fact]
    public void FindingTheLostItemsWinsAndRaisesTheLevel()
    {
        Start();
        SelectLost(3);
        // 30.1 + 47 = 77.1 seconds passes Start (ends at 60) and End (ends at 75), so Calc has
        // run; it plays one check sound per found item.
        string score = Output(() => _scene.Wait(47));
        Assert.Equal(3, score.Split("UI_Game_Check").Length - 1);
        Assert.All(Level.lfChest.GetItemList(), i => Assert.Equal(i.hasOwnerSpawned, i.uiItem.checkmarkImage.gameObject.activeSelf));
        Assert.True(_scene.winPanel.activeSelf);
        Assert.Equal(2, Singleton<GameManager>.Instance.actualLevel);
    }

    [Fact]
    public void SaveKeysKeepTheLevelForTheNextStartAndZResetsIt()
    {
        Start();
        Singleton<GameManager>.Instance.actualLevel = 4;
        // Space saves the current level; Escape is then followed by a fresh scene that reads back
        // 5, so it saved as well.
        _scene.Key(KeyCode.Space);
        Assert.Equal(4, PlayerPrefs.GetInt("ActualLevel", 1));
        Singleton<GameManager>.Instance.actualLevel = 5;
        _scene.Key(KeyCode.Escape);
        _scene = new LevelScene();
        Assert.Equal(5, Singleton<GameManager>.Instance.actualLevel);
        // Z resets both the live level and the saved key to 1.
        _scene.Key(KeyCode.Z);
        Assert.Equal((1, 1), (Singleton<GameManager>.Instance.actualLevel, PlayerPrefs.GetInt("ActualLevel", 1)));
    }

    [Fact]
    public void LevelTextFollowsTheGameManager()
    {
        Start();
        _scene.Wait(0.1f);
        Assert.Equal("level: 1", _scene.levelText.text);
        Singleton<GameManager>.Instance.actualLevel = 7;
        _scene.Wait(0.1f);
        Assert.Equal("level: 7", _scene.levelText.text);
    }

    [Fact]
    public void ButtonsShowThePressedSpriteAndClickWithType0ThenType1()
    {
        Start();
        _scene.Wait(0.1f);
        GameObject next = GameObject.FindObjectsOfType<Button>().Single(b => b.name == "Next").gameObject;
        var press = next.GetComponent<UIChangeSpriteOnPress>();
        // Pointer down plays the button sound with Type 0 and shows the pressed sprite; pointer up
        // plays Type 1 and restores the normal one.
        Assert.Equal("FMOD start event:/UI/Menu/UI_Button Type=0", Output(() => press.OnPointerDown(null)).Trim());
        Assert.Equal("NextPressed", next.GetComponent<Image>().sprite.name);
        Assert.Equal("FMOD start event:/UI/Menu/UI_Button Type=1", Output(() => press.OnPointerUp(null)).Trim());
        Assert.Equal("Next", next.GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void TogglesShowAndFlipTheBusMutes()
    {
        // Bus mutes are set before Start so the toggles read them on creation: a muted Music bus
        // shows its toggle off.
        RuntimeManager.GetBus("bus:/Music").setMute(true);
        RuntimeManager.GetBus("bus:/UI").setMute(false);
        Start();
        _scene.Wait(0.1f);
        Toggle[] toggles = UnityEngine.Object.FindObjectsOfType<Toggle>();
        Assert.Equal((false, true), (toggles[0].isOn, toggles[1].isOn));
        _scene.Press("Music");
        _scene.Press("Sound");
        RuntimeManager.GetBus("bus:/Music").getMute(out bool music);
        RuntimeManager.GetBus("bus:/UI").getMute(out bool ui);
        Assert.Equal((false, true), (music, ui));
        // Bus state outlives the scene, so the UI bus is unmuted again for later tests.
        RuntimeManager.GetBus("bus:/UI").setMute(false);
    }

    [Fact]
    public void MenuLeavesTheLevel()
    {
        Start();
        _scene.Wait(0.1f);
        string sounds = Output(() => _scene.Press("Menu"));
        Assert.Contains("UI_Button", sounds);
        Assert.Contains("one-shot event:/UI/Menu/UI_PageTurn", sounds);
        Assert.Contains("stop event:/GamePlay/Gameplay_Music01", sounds);
        // Menu tears down both level singletons and stops the music.
        Assert.True(Level == null && Singleton<PlayerController>.Instance == null);
    }

    [Fact]
    public void RemovingAChestItemUpdatesTheChestList()
    {
        Start();
        _scene.Wait(0.1f);
        LfChest chest = Level.lfChest;
        LfObjects item = chest.GetItemList()[0];
        chest.RemoveItem(item);
        _scene.Wait(0.1f);
        Assert.DoesNotContain(item, chest.GetItemList());
        Assert.Equal(chest.GetItemList().Count, UnityEngine.Object.FindObjectsOfType<UIItem>().Length);
    }

    // --------------------------------------------------------- RULES

    [Fact]
    public void TimerAndSpawnCountFollowTheLevelUpToTheirLimits()
    {
        string start = Output(() => Start(7));
        // Level 3 takes 2 seconds off to give 28, but level 7 stops at 26 instead of 24, and at
        // that level the hurry-up line is not played.
        Assert.Equal(26, Level._timerLeft);
        _scene.Wait(0.1f);
        Assert.DoesNotContain("HarryUp", start + _output);
        Assert.InRange(UnityEngine.Object.FindObjectsOfType<NPC>().Length, 12, 15);
        Start(3);
        _scene.Wait(0.1f);
        Assert.Equal(28, Mathf.RoundToInt(Level._timerLeft));
        Assert.InRange(UnityEngine.Object.FindObjectsOfType<NPC>().Length, 9, 12);
    }

    [Fact]
    public void ScoreTargetAndPhaseGuards()
    {
        Start();
        // NextPhase before the first Wait leaves the phase at None.
        Level.NextPhase();
        Assert.Equal(LevelManager.TurnPhase.None, Level.actualTurn);
        _scene.Wait(0.1f);
        // Once spawning has run, SetScoreLevel(3) throws ArgumentException; for level 9,
        // SetScoreLevel(1) stores a target of 10.
        Assert.Throws<ArgumentException>(() => Level.SetScoreLevel(3));
        Level.actualLevel = 9;
        Level.SetScoreLevel(1);
        Assert.Equal(10, Level.scoreLevel[9]);
    }

    [Fact]
    public void ATotalEqualToTheTargetWinsAndADecoyMakesItLose()
    {
        Start();
        // Two of the three lost items total 20, which equals the target, and that is enough to
        // win.
        SelectLost(2);
        _scene.Wait(47);
        Assert.True(_scene.winPanel.activeSelf);
        Start();
        // The same two items plus one decoy end with the finish announcer, the lose panel and the
        // level left at 1.
        SelectLost(2, 1);
        Assert.Contains("UI_Announcer_Finish", Output(() => _scene.Wait(47)));
        Assert.Equal((false, true), (_scene.winPanel.activeSelf, _scene.losePanel.activeSelf));
        Assert.Equal(1, Singleton<GameManager>.Instance.actualLevel);
    }

    [Fact]
    public void ATapOpensTheBannerOnAndroidButNotBeforeTheStartPhase()
    {
        Start(android: true);
        _scene.Wait(0.1f);
        // On Android a tap during Awake opens no banner; after the total passes 30 seconds, into
        // Start, the same tap opens it.
        Assert.False(ClickLostNpc());
        _scene.Wait(30);
        Assert.True(ClickLostNpc());
    }
}
