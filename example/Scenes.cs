// The game's scenes, built in code with just the objects that the scripts look up or are handed in their
// fields, as the scene files would hold them. The arena's numbers are the example's own.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each builder runs again on every load of its scene, so a scene always starts from fresh objects.
/// </summary>
static class Scenes
{
    /// <summary>
    /// Indexed by bear number, Red being 0 and Yellow 3; the same names go to the colour sprites
    /// and to the bear prefabs.
    /// </summary>
    static readonly string[] colours = { "Red", "Blue", "Green", "Yellow" };

    public static void Register()
    {
        // The three menu scenes each build the same single MenuManager and differ only in the
        // scene's name.
        foreach (string menu in new[] { "MainMenu", "LevelSelect", "Options" }) Engine.AddScene(menu, () => Make("Menu").AddComponent<MenuManager>());
        Engine.AddScene("CharacterSelect", CharacterSelect);
        foreach (string level in new[] { "Mountaintop", "Volcano", "IceLake" }) Engine.AddScene(level, Arena);
        Engine.AddScene("GameOver", () =>
        {
            Make("Menu").AddComponent<MenuManager>();
            // The winner's text starts empty and is printed as "" until a script sets it.
            Make("Winner").AddComponent<Text>();
        });
    }

    /// <summary>
    /// The position is set before parenting, and SetParent leaves it as it is, so x, y and z are
    /// where the object stands whatever its parent.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, string tag = "Untagged", float x = 0, float y = 0, float z = 0)
    {
        // A child of a prefab is made as a prefab too, so it is never registered as live and only
        // runs in a copy made by Instantiate.
        GameObject made = parent != null && parent.gameObject.isPrefab ? GameObject.Prefab(name) : new GameObject(name);
        made.tag = tag;
        made.transform.position = new Vector3(x, y, z);
        made.transform.SetParent(parent);
        return made;
    }

    /// <summary>Fills a field as the editor would, private ones included.</summary>
    static void Set(object component, string field, object value)
        => component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);

    /// <summary>
    /// The trigger flag is set for the danger zone, the pickup spawner and the pickups.
    /// </summary>
    static void Box(GameObject owner, float x, float y, float z, bool trigger = false)
    {
        Collider box = owner.AddComponent<Collider>();
        box.size = new Vector3(x, y, z);
        box.isTrigger = trigger;
    }

    static void CharacterSelect()
    {
        Make("Menu").AddComponent<MenuManager>();
        Make("Prompt").AddComponent<Text>();
        CSManager manager = Make("CSManager").AddComponent<CSManager>();
        GameObject slot = GameObject.Prefab("JoinSlot");
        // The colour sprites are named Red to Yellow, so Screen prints the colour an Image is
        // showing.
        Set(slot.AddComponent<CharacterSelect>(), "colors", colours.Select(c => new Sprite { name = c }).ToArray());
        Make("Selector", slot.transform).AddComponent<Image>().sprite = new Sprite { name = "Selector" };
        // PortraitMain has no sprite yet, so Screen prints it as shown.
        Make("PortraitMain", slot.transform).AddComponent<Image>();
        Set(manager, "playerSlot", slot);
        // Portrait points stand at x = i * 10 - 15, which gives -15, -5, 5 and 15.
        Set(manager, "portraitPositions", Enumerable.Range(0, 4).Select(i => Make("Portrait" + (i + 1), x: i * 10 - 15).transform).ToArray());
        Set(manager, "characters", Enumerable.Range(0, 4).Select(Bear).ToArray());
    }

    /// <summary>The bear of one colour: a full stick runs at 40, a dash adds 200.</summary>
    static GameObject Bear(int colour)
    {
        // A prefab: it never runs until copied, and Make turns its Body, Bumper and particle
        // children into prefabs too.
        GameObject bear = GameObject.Prefab(colours[colour] + " Bear");
        bear.tag = "Player";
        Vehicle vehicle = bear.AddComponent<Vehicle>();
        vehicle.forceAmt = 80;
        vehicle.turnRadius = 3;
        vehicle.bounceScalar = 1000;
        BearInfo info = bear.AddComponent<BearInfo>();
        info.bearNumber = colour;
        info.lives = 3;
        Rigidbody body = bear.AddComponent<Rigidbody>();
        body.mass = 1;
        body.drag = 2;
        // Only turning about y is left free, and the height is frozen.
        body.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationZ;
        Box(bear, 4, 4, 4);
        Make("Body", bear.transform).AddComponent<MeshRenderer>();
        Make("Bumper", bear.transform).AddComponent<MeshRenderer>();
        Make("Particle System", bear.transform).AddComponent<ParticleSystem>();
        return bear;
    }

    /// <summary>A 210 by 210 platform topped at 300, pegs on a ring of 100 around its centre, bears at 301.</summary>
    static void Arena()
    {
        // Centred at 297.5 and 5 high, the platform's top comes to 300, one below the bears.
        Box(Make("Platform", tag: "Platform", y: 297.5f), 210, 5, 210);
        PegManager pegs = Make("Pegs", y: 301).AddComponent<PegManager>();
        for (int i = 0; i < 16; i++)
        {
            // Sixteen pegs 22.5 degrees apart: peg 0 stands at (0, 301, 100) and peg 4 at (100,
            // 301, 0).
            Make("Peg", pegs.transform, x: 100 * MathF.Sin(i * MathF.PI / 8), y: 301, z: 100 * MathF.Cos(i * MathF.PI / 8));
        }
        // Open past the far edge (z over 130), where a bear flung off falls below 260 instead.
        Box(Make("DangerZone", tag: "DangerZone", y: 245, z: -60), 500, 100, 380, true);
        Make("StrugglePoint", y: 301);
        // The four spawn points sit 75 from the centre on the axes, inside the ring of pegs at
        // 100.
        Make("SpawnPoint1", tag: "SpawnPoint", y: 301, z: -75);
        Make("SpawnPoint2", tag: "SpawnPoint", y: 301, z: 75);
        Make("SpawnPoint3", tag: "SpawnPoint", x: -75, y: 301);
        Make("SpawnPoint4", tag: "SpawnPoint", x: 75, y: 301);
        // The obstacle, StrugglePoint and PowerUpSpawner all stand at the centre, (0, 301, 0).
        Box(Make("Obstacle", tag: "Obstacle", y: 301), 6, 6, 6);
        GameObject zone = Make("PowerUpSpawner", y: 301);
        Box(zone, 4, 2, 4, true);
        // The spawner holds both pickup prefabs, each built by Pickup as a 4 by 4 by 4 trigger
        // box.
        Set(zone.AddComponent<PowerUpSpawner>(), "powerUps", new[] { Pickup<SpeedBoost>("SpeedBoost"), Pickup<BouncinessBoost>("BouncinessBoost") });
        Manager manager = Make("Manager").AddComponent<Manager>();
        manager.pegManager = pegs;
        manager.gameObjects = new GameObject[0];
        Make("Main Camera").AddComponent<Camera>();
        GameObject canvas = Make("Canvas");
        canvas.AddComponent<Canvas>();
        // Index 0 of the slot list is HUD1, and so on up to HUD4.
        canvas.AddComponent<UIManager>().playerSlots = Enumerable.Range(1, 4).Select(n => Hud(canvas.transform, n)).ToList();
    }

    static GameObject Pickup<T>(string name) where T : PowerUp, new()
    {
        GameObject pickup = GameObject.Prefab(name);
        pickup.AddComponent<T>();
        Box(pickup, 4, 4, 4, true);
        return pickup;
    }

    /// <summary>One player's HUD slot, hidden until used.</summary>
    static GameObject Hud(Transform canvas, int number)
    {
        GameObject slot = Make("HUD" + number, canvas);
        UIPlayerManager hud = slot.AddComponent<UIPlayerManager>();
        // The three life icons start shown, while the Boost and Dizzy icons below start hidden.
        hud.localLives = Enumerable.Range(1, 3).Select(i => Icon(slot, "Life" + i, true)).ToArray();
        hud.bars = new[] { "Bar", "Stamina" }.Select(n => Make(n, slot.transform).AddComponent<Slider>()).ToArray();
        hud.miscEffects = new[] { Icon(slot, "Boost", false), Icon(slot, "Dizzy", false) };
        hud.bounceValue = Make("Bounce", slot.transform).AddComponent<Text>();
        // While hidden, the slot and its children are not live: Screen leaves them out, and their
        // Awake waits for SetActive(true).
        slot.SetActive(false);
        return slot;
    }

    static GameObject Icon(GameObject slot, string name, bool shown)
    {
        GameObject icon = Make(name, slot.transform);
        icon.AddComponent<Image>().enabled = shown;
        return icon;
    }
}
