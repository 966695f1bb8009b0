/*
 * Builds the level scene in code: the constructor clears the world and names two layers. It then
 * creates the managers, UI widgets, cameras and buttons, writes private serialized fields by
 * reflection and registers numbered NPCs as prefabs under "Characters". It calls World.Play only
 * at the end, so Awake runs once all references are set. Afterwards Wait, Key, Click and Press
 * each set one frame of input or call handlers, then run World.Step, which clears that input
 * again. ChestItems, NpcsInView and BannerCameraSees read the live state back, and Show joins it
 * into one multi-line report.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DragonBones;
using FMODUnity;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The level scene as the Unity editor holds it, built in code, and the host's commands on it.
/// </summary>
public class LevelScene
{
    /// <summary>
    /// Layer indexes, also written into LayerMask.layerNames so NameToLayer finds them; each NPC
    /// and every child under it goes on NpcLayer, and BannerCameraSees looks only at root objects
    /// on BannerCharLayer.
    /// </summary>
    public const int NpcLayer = 6;
    public const int BannerCharLayer = 7;
    private static readonly string[] ItemKinds = { "Hat", "Scarf", "Bag", "Glasses", "Umbrella" };

    /// <summary>
    /// Kept so Show can read the UI back; each is the same object handed to the script that writes
    /// it.
    /// </summary>
    public TextMeshProUGUI levelText;
    public TextMeshProUGUI timerText;
    public TextMeshProUGUI phaseText;
    public GameObject bannerPanel;
    public GameObject winPanel;
    public GameObject losePanel;
    public Camera mainCamera;
    public Camera bannerCamera;
    public RawImage overlay;

    // --------------------------------------------------------- SCENE
    public LevelScene(int characterCount = 20)
    {
        // Clears the objects, coroutines, pending destroys and registered prefabs and sets
        // Time.time back to 0, so a second LevelScene starts empty.
        World.Clear();
        LayerMask.layerNames[NpcLayer] = "NPC";
        LayerMask.layerNames[BannerCharLayer] = "BannerChar";

        new GameObject("GameManager").AddComponent<GameManager>();
        LevelManager levelManager = new GameObject("LevelManager").AddComponent<LevelManager>();
        // Private serialized fields have no setter, so SetField writes them by reflection before
        // any Awake runs.
        SetField(levelManager, "timerPhases", new float[] { 31, 30, 30, 15, 0 });

        timerText = new GameObject("TimerBar").AddComponent<TextMeshProUGUI>();
        timerText.gameObject.AddComponent<UI_TimerBar>().text = timerText;

        UI_Hud hud = new GameObject("Hud").AddComponent<UI_Hud>();
        hud.phaseText = phaseText = Child(hud.gameObject, "Phase").AddComponent<TextMeshProUGUI>();
        // The panels start inactive; while inactive, their components are neither awoken nor found
        // by FindObjectsOfType, and Show reports them through activeSelf.
        hud.winPanel = winPanel = Child(hud.gameObject, "WinPanel", false);
        hud.losePanel = losePanel = Child(hud.gameObject, "LosePanel", false);

        levelText = new GameObject("LevelText").AddComponent<TextMeshProUGUI>();
        levelText.gameObject.AddComponent<ShowLevel>().text = levelText;

        UI_BannerCharacter banner = new GameObject("Banner").AddComponent<UI_BannerCharacter>();
        banner.panel = bannerPanel = Child(banner.gameObject, "BannerPanel", false);

        overlay = new GameObject("OldScreen").AddComponent<RawImage>();
        overlay.enabled = false;
        overlay.material = new Material { name = "OldScreen" };
        overlay.gameObject.AddComponent<UI_OldScreen>()._rawImage = overlay;

        UI_Chest chest = new GameObject("ChestList").AddComponent<UI_Chest>();
        // Entries are cloned into the chest's own transform, next to the template, which is why
        // the rebuild skips the template when it clears the container.
        chest.container = chest.transform;
        chest.checkmarkSprite = new Sprite { name = "Checkmark" };
        chest.checkSound = "event:/UI/Gameplay/UI_Game_Check";
        GameObject entry = Child(chest.gameObject, "Entry", false);
        Image entryImage = entry.AddComponent<Image>();
        entry.AddComponent<Button>().image = entryImage;
        UIChangeButtonColor colour = entry.AddComponent<UIChangeButtonColor>();
        colour.buttonImage = entryImage;
        colour.defaultColor = new Color(1, 1, 1, 1);
        colour.selectedColor = new Color(1, 0.8f, 0, 1);
        chest.itemTemplate = entry.AddComponent<UIItem>();
        chest.itemTemplate.checkmarkImage = Child(entry, "Checkmark", false).AddComponent<Image>();

        SoundCreateInstance sound = new GameObject("Sound").AddComponent<SoundCreateInstance>();
        sound.isInGame = true;
        sound.pageTurn = "event:/UI/Menu/UI_PageTurn";

        mainCamera = new GameObject("MainCamera") { tag = "MainCamera" }.AddComponent<Camera>();
        mainCamera.orthographicSize = 15;
        CameraController cameraController = mainCamera.gameObject.AddComponent<CameraController>();
        cameraController.wayPoints = new List<Transform>();
        for (int i = 0; i < 3; i++)
        {
            Transform wayPoint = new GameObject("Area" + (i + 1)).transform;
            wayPoint.position = new Vector3(i * 100, 0, 0);
            cameraController.wayPoints.Add(wayPoint);
        }
        SetField(cameraController, "cameraEffect", overlay.GetComponent<UI_OldScreen>());
        SetField(cameraController, "animDuration", 0.5f);

        bannerCamera = new GameObject("BannerCamera").AddComponent<Camera>();
        bannerCamera.orthographicSize = 5;
        bannerCamera.gameObject.AddComponent<CameraControllerBanner>();

        PlayerController playerController = new GameObject("PlayerController").AddComponent<PlayerController>();
        SpawnManager spawnManager = new GameObject("SpawnManager").AddComponent<SpawnManager>();
        SetField(spawnManager, "spawnOffsetMinMax", new Vector2(-10, 10));
        spawnManager.removedObjects = new GameObject("RemovedObjects").transform;
        spawnManager.removedObjects.position = new Vector3(0, -100, 0);

        Button next = NewButton("Next", sound).AddComponent<Button>();
        // Listeners run in the order added, so SetIndex gets +1 or -1 before the switch sound
        // plays.
        next.onClick.AddListener(() => cameraController.SetIndex(1));
        next.onClick.AddListener(sound.PlaySwitchSound);
        Button prev = NewButton("Prev", sound).AddComponent<Button>();
        prev.onClick.AddListener(() => cameraController.SetIndex(-1));
        prev.onClick.AddListener(sound.PlaySwitchSound);
        // Menu runs, in order, both sounds, the music stop and then DestroyMe on the level and
        // player controllers.
        Button menu = NewButton("Menu", sound).AddComponent<Button>();
        menu.onClick.AddListener(sound.PlayButtonSound);
        menu.onClick.AddListener(sound.PlayPageTurn);
        menu.onClick.AddListener(sound.SetStopMusic);
        menu.onClick.AddListener(levelManager.DestroyMe);
        menu.onClick.AddListener(playerController.DestroyMe);
        foreach (GameObject button in new[] { next.gameObject, prev.gameObject, menu.gameObject })
        {
            button.GetComponent<Button>().image = button.GetComponent<Image>();
            SetField(button.GetComponent<UIChangeSpriteOnPress>(), "pressedImage", new Sprite { name = button.name + "Pressed" });
        }

        UIChangeSpriteOnPress music = NewButton("Music", sound).GetComponent<UIChangeSpriteOnPress>();
        music.isMusic = true;
        // Music and Sound are toggles: Press flips isOn and invokes onValueChanged, whose listener
        // ignores the new value and calls the volume setter.
        music.gameObject.AddComponent<Toggle>().onValueChanged.AddListener(_ => music.SetMusicVolume());
        UIChangeSpriteOnPress audio = NewButton("Sound", sound).GetComponent<UIChangeSpriteOnPress>();
        audio.isAudio = true;
        audio.gameObject.AddComponent<Toggle>().onValueChanged.AddListener(_ => audio.SetSoundVolume());

        // Npc01 to Npc20 by default; Register takes each one out of the live scene, so Play awakes
        // none of them and they are reached only through Resources under Characters.
        for (int i = 1; i <= characterCount; i++)
        {
            Resources.Register("Characters", NewCharacter(i));
        }

        // Play comes last so the Awake of each active object sees all the wiring above.
        World.Play();
    }

    private static GameObject NewButton(string name, SoundCreateInstance sound)
    {
        var button = new GameObject(name);
        button.AddComponent<Image>().sprite = new Sprite { name = name };
        button.AddComponent<UIChangeSpriteOnPress>().buttonClickedSound = "event:/UI/Menu/UI_Button";
        return button;
    }

    private static GameObject NewCharacter(int number)
    {
        var character = new GameObject($"Npc{number:00}") { layer = NpcLayer };
        NPC npc = character.AddComponent<NPC>();
        character.AddComponent<NavMeshAgent>();
        character.AddComponent<UnityArmatureComponent>().animationNames = new List<string> { "walk", "idle" };
        character.AddComponent<Rigidbody>();
        character.AddComponent<Collider>();
        // Odd numbers get three items and even numbers two. For number 3 the loop picks indexes 3,
        // 4 and 0 of ItemKinds, giving Glasses03, Umbrella03 and Hat03.
        for (int i = 0; i < 2 + number % 2; i++)
        {
            string itemName = ItemKinds[(number + i) % ItemKinds.Length] + number.ToString("00");
            Child(character, itemName).AddComponent<MeshRenderer>();
            LfObjects item = Child(character, itemName).AddComponent<LfObjects>();
            item.sprite = new Sprite { name = itemName };
            npc.lfObjects.Add(item);
        }
        // Child leaves the default layer 0, so the children are moved onto the NPC layer
        // afterwards.
        foreach (Transform child in character.transform)
        {
            child.gameObject.layer = NpcLayer;
        }
        return character;
    }

    private static GameObject Child(GameObject parent, string name, bool active = true)
    {
        var child = new GameObject(name) { activeSelf = active };
        child.transform.SetParent(parent.transform);
        return child;
    }

    // Sets a private [SerializeField] field as the editor's scene data does.
    private static void SetField(object target, string field, object value)
    {
        // GetField finds only fields declared on the object's own type, so a private field of a
        // base class or a misspelt name gives null, and SetValue then throws
        // NullReferenceException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    // --------------------------------------------------------- COMMANDS
    public void Wait(float seconds)
    {
        // Runs seconds / deltaTime frames, rounded: with 0.02 s frames, 1.5 s is 75 frames, and a
        // wait of 0.01 s or less runs none.
        for (int i = Mathf.RoundToInt(seconds / Time.deltaTime); i > 0; i--)
        {
            World.Step();
        }
    }

    public void Key(KeyCode key)
    {
        // The key counts as pressed for this one frame only; Step clears it afterwards.
        Input.keyDown = key;
        World.Step();
    }

    public void Click(float x, float y)
    {
        // With --android the click arrives as a single touch in its Began phase, otherwise as
        // mouse button 0; either way it lasts one frame and is given in screen pixels.
        if (Application.platform == RuntimePlatform.Android)
        {
            Input.touches = new[] { new Touch { phase = TouchPhase.Began, position = new Vector2(x, y) } };
        }
        else
        {
            Input.mouseDown = true;
            Input.mousePosition = new Vector3(x, y, 0);
        }
        World.Step();
    }

    /// <summary>
    /// Clicks the named button or toggle, or the chest entry of the named item, as the EventSystem does.
    /// </summary>
    public bool Press(string name)
    {
        // A button or toggle with this exact name wins over a chest item; only objects active in
        // the hierarchy are searched, and a chest item is reached through the list entry it was
        // given.
        GameObject target = Object.FindObjectsOfType<Transform>().Select(t => t.gameObject)
            .FirstOrDefault(g => g.name == name && (g.GetComponent<Button>() != null || g.GetComponent<Toggle>() != null))
            ?? ChestItems().FirstOrDefault(item => item.name == name)?.uiItem.gameObject;
        if (target == null)
        {
            return false;
        }
        // Pointer down, then pointer up, then onClick, so handlers of both pointer events run
        // before the click listeners.
        target.GetComponent<IPointerDownHandler>()?.OnPointerDown(new PointerEventData());
        target.GetComponent<IPointerUpHandler>()?.OnPointerUp(new PointerEventData());
        target.GetComponent<Button>()?.onClick.Invoke();
        Toggle toggle = target.GetComponent<Toggle>();
        if (toggle != null)
        {
            // The toggle is flipped first, so listeners receive the new value.
            toggle.isOn = !toggle.isOn;
            toggle.onValueChanged.Invoke(toggle.isOn);
        }
        // One frame then runs, letting Start, Update, coroutines and deferred Destroy calls act on
        // the press.
        World.Step();
        return true;
    }

    public List<LfObjects> ChestItems()
    {
        return Singleton<LevelManager>.Instance.lfChest.GetItemList();
    }

    public IEnumerable<(NPC npc, Vector3 screen)> NpcsInView()
    {
        // The main camera has orthographicSize 15 on 720 pixels, so one pixel is 1/24 unit; with
        // the camera at the origin, an NPC at x = 20 lands at screen x = 640 + 480 = 1120 and is
        // listed, while one at x = 30 lands at 1360 and is not.
        return Object.FindObjectsOfType<NPC>().Select(npc => (npc, mainCamera.WorldToScreenPoint(npc.transform.position)))
            .Where(p => InView(mainCamera, p.Item2));
    }

    public IEnumerable<GameObject> BannerCameraSees()
    {
        // Root objects only, so a banner character's children are not listed on their own; the
        // banner camera's size 5 makes one unit 72 pixels.
        return Object.FindObjectsOfType<Transform>()
            .Where(t => t.parent == null && t.gameObject.layer == BannerCharLayer && InView(bannerCamera, bannerCamera.WorldToScreenPoint(t.position)))
            .Select(t => t.gameObject);
    }

    private static bool InView(Camera camera, Vector3 screen)
    {
        // Bounds are inclusive and z is ignored, so a point behind the camera still counts.
        return screen.x >= 0 && screen.x <= camera.pixelWidth && screen.y >= 0 && screen.y <= camera.pixelHeight;
    }

    public string Show()
    {
        var lines = new List<string>
        {
            $"{levelText.text}   timer: {timerText.text}   phase: {phaseText.text}",
            $"camera: {mainCamera.transform.position}"
        };
        foreach ((NPC npc, Vector3 screen) in NpcsInView())
        {
            lines.Add($"  npc {npc.name} at ({Mathf.RoundToInt(screen.x)}, {Mathf.RoundToInt(screen.y)}) {npc.GetComponent<UnityArmatureComponent>().animation.lastAnimationName}");
        }
        lines.Add($"banner: {(bannerPanel.activeSelf ? "open" : "closed")}; banner camera sees: "
            + string.Join(", ", BannerCameraSees().Select(g => g.name + " [" + string.Join(" ", g.GetComponentsInChildren<MeshRenderer>().Select(m => m.name)) + "]")));
        foreach (LfObjects item in ChestItems())
        {
            // An item whose list entry has not been built yet prints an empty checkmark value.
            lines.Add($"  chest {item.name}: selected {item.IsSelected()}, checkmark {item.uiItem?.checkmarkImage.gameObject.activeSelf}");
        }
        // Mutes are read back from the FMOD buses, not from the toggles' isOn.
        RuntimeManager.GetBus("bus:/Music").getMute(out bool musicMute);
        RuntimeManager.GetBus("bus:/UI").getMute(out bool uiMute);
        lines.Add($"hud: win {winPanel.activeSelf}, lose {losePanel.activeSelf}   music muted {musicMute}, sound muted {uiMute}");
        return string.Join("\n", lines);
    }
}
