// The menu scene, made in code as Unity's inspector would hold it; the start and the tests build it here.
using System.Reflection;
using UnityEngine;

public static class MenuScene
{
    // A new scene takes the place of the one that was open, as when Unity loads a scene.
    public static MenuManager Build()
    {
        // Destroys the previous scene's behaviours first, so their OnDestroy runs and the static
        // instance fields are set again by the Awake calls below.
        EngineLoop.UnloadScene();

        // AddComponent runs Awake at once, so StoryManager.instance already points here; Start
        // waits for the first frame, after Build has filled every field.
        StoryManager story = new GameObject("StoryManager").AddComponent<StoryManager>();
        // Track index 0 (Harbor Loop below), 200 money, and as rewards a car and a track named
        // exactly as the entries added further down.
        story.storyList.Add(Story("Harbor Sprint", "Beat the speed traps along the docks.", 0, RaceManager.RaceType.SpeedTrap, 200, "Titan X", "Desert Run"));
        story.storyList.Add(Story("Desert Duel", "Outlast the pack in the dunes.", 1, RaceManager.RaceType.Elimination, 500, "", ""));
        story.rivalList.Add(new StoryManager.Rival { openingRivalText = "Rex: You'll eat my dust!", imageRival = new Sprite { name = "Rex" } });
        story.rivalList.Add(new StoryManager.Rival { openingRivalText = "Mara: Try to keep up.", imageRival = new Sprite { name = "Mara" } });

        SoundManager sound = new GameObject("SoundManager").AddComponent<SoundManager>();
        sound.sounds.Add(new SoundManager.Sound { name = "Button", clip = new AudioClip { name = "Button" } });

        // Added after the story and sound managers have run Awake; its own Awake runs here, before
        // any of its fields are set.
        MenuManager menu = new GameObject("MenuManager").AddComponent<MenuManager>();
        // Every panel and widget that the menu's fields name, each on an object of that name.
        foreach (FieldInfo field in typeof(MenuManager).GetFields())
        {
            // Fills each public field by type: a GameObject field gets a new object, and a
            // MonoBehaviour field (Text, Button, Slider...) gets that component on a new object.
            // The component is added through a generic AddComponent because its type is only known
            // at run time. Lists, arrays and other fields are left as they are. Each object takes
            // the field's name, which Program's panel table and PrintScreen rely on.
            if (field.FieldType == typeof(GameObject))
                field.SetValue(menu, new GameObject(field.Name));
            else if (typeof(MonoBehaviour).IsAssignableFrom(field.FieldType))
                field.SetValue(menu, typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(field.FieldType).Invoke(new GameObject(field.Name), null));
        }
        // An array, so the loop above passed over it.
        menu.tierList = new[] { new GameObject("Tier 1"), new GameObject("Tier 2"), new GameObject("Tier 3") };
        // Every other object starts active, so these three panels begin hidden.
        menu.loadingPanel.SetActive(false);
        menu.resetPanel.SetActive(false);
        menu.storyPanel.SetActive(false);

        // Name, price, unlocked, bought, tier, base stat: Falcon starts owned, Viper is unlocked
        // but costs 80, and Titan is locked at 500.
        menu.menuVehicles.Add(Vehicle("Falcon GT", 0, true, true, 0, 0.5f));
        menu.menuVehicles.Add(Vehicle("Viper R", 80, true, false, 1, 0.6f));
        menu.menuVehicles.Add(Vehicle("Titan X", 500, false, false, 2, 0.7f));

        menu.raceTracks.Add(new MenuManager.RaceTracks { trackName = "Harbor Loop", sceneName = "Harbor", trackImage = new Sprite { name = "Harbor" }, unlocked = true });
        // unlocked is left false, and the first track keeps the default race type, Circuit.
        menu.raceTracks.Add(new MenuManager.RaceTracks { trackName = "Desert Run", sceneName = "Desert", trackImage = new Sprite { name = "Desert" }, raceType = RaceManager.RaceType.Checkpoints });

        // Texts in RaceType order: index i is cast to the type, so 0 is Circuit and 4 is
        // Elimination; a new race type needs its text at the same place.
        string[] rules = { "First over the line wins.", "The last car drops out every lap.", "The fastest through the speed traps wins.", "Reach each checkpoint in time.", "The last car is knocked out again and again." };
        for (int i = 0; i < rules.Length; i++)
            menu.descriptions.Add(new MenuManager.DescriptionType { TypeName = (RaceManager.RaceType)i, descriptionText = rules[i] });
        return menu;
    }

    /// <summary>
    /// Each story gets a sprite named after it and exactly one reward.
    /// </summary>
    static StoryManager.Story Story(string name, string description, int track, RaceManager.RaceType raceType, int money, string car, string trackUnlock)
    {
        StoryManager.Story story = new StoryManager.Story { name = name, descriptionTrackText = description, imageLevel = new Sprite { name = name }, selectedTrack = track, raceType = raceType };
        story.rewards.Add(new StoryManager.Reward { currency = money, carUnlock = car, trackUnlock = trackUnlock });
        return story;
    }

    // Each car has two colours and two upgrade levels, each level better than the last.
    static MenuManager.MenuVehicle Vehicle(string name, int price, bool unlocked, bool bought, int tier, float stat)
    {
        // Stats spread around the base: for 0.5, top speed is 0.5, acceleration 0.4, handling 0.6
        // and braking 0.3. The resource name is the first word, so Falcon GT gives Falcon.
        MenuManager.MenuVehicle vehicle = new MenuManager.MenuVehicle
        {
            name = name, vehicle = new GameObject(name), resourceName = name.Split(' ')[0], price = price, unlocked = unlocked, bought = bought, tier = tier,
            topSpeed = stat, acceleration = stat - 0.1f, handling = stat + 0.1f, braking = stat - 0.2f
        };
        vehicle.vehicleColors.Add(new Texture { name = vehicle.resourceName + " Red" });
        vehicle.vehicleColors.Add(new Texture { name = vehicle.resourceName + " Blue" });
        // The body starts in the first colour, whose texture name PrintScreen shows.
        vehicle.bodyMaterial = new Material { name = vehicle.resourceName + " Body", mainTexture = vehicle.vehicleColors[0] };
        for (int level = 1; level <= 2; level++)
        {
            // For a 0.5 car, level 1 gives 0.6 and costs 30, and level 2 gives 0.7 and costs 40.
            float upgraded = stat + 0.1f * level;
            vehicle.upgradeLevels.Add(new MenuManager.UpgradeLevels { topSpeed = upgraded, acceleration = upgraded - 0.1f, handling = upgraded + 0.1f, braking = upgraded - 0.2f, price = 20 + 10 * level });
        }
        return vehicle;
    }
}
