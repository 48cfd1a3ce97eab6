// The start: does the engine's part for the menu. It builds the menu scene, runs the first frame,
// then takes one command a line; after each it runs a frame and prints the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

// Floats are parsed and printed with a dot on any machine, for commands like wait 0.5 and for the
// printed fill amounts.
CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

// Which panel each widget lies on, as in the scene's hierarchy; the rest lie on the canvas.
Dictionary<string, string> parents = new Dictionary<string, string>();
foreach (string panel in new[]
{
    "garagePanel: vehicleSelectionPanel customizationPanel vehicleName tierList topspeed_Statbar acceleration_Statbar handling_Statbar braking_Statbar",
    "vehicleSelectionPanel: vehiclePrice vehicleLockedImage vehicleUnBoughtImage selectButton buyButton customizeButton popUpReminderHowToUnlockCars",
    "customizationPanel: upgradeLevel upgradePrice topspeed_Upgradebar acceleration_Upgradebar handling_Upgradebar braking_Upgradebar",
    "trackPanel: trackpanelImage trackLockedImage trackNameText trackRaceType trackLaps trackOpponents trackBestTime raceButton descriptionTrackPanel popUpReminderHowToUnlockTracks",
    "descriptionTrackPanel: trackDescription",
    "settingsPanel: playerNameField soundVolumeSlider touchToggle tiltToggle autoAcceleration",
    "loadingPanel: LoadingText loadingButton imageRival dialogRival",
    "champsionshipPanel: descriptionText nameLevel imageLevel rewardMoney rewardTrackAndCar raceChampionButton restartButton resetPanel",
})
{
    // Splitting on both colon and space puts the panel first and its widgets after it; a widget
    // listed under two panels keeps the later one.
    string[] words = panel.Split(new[] { ':', ' ' }, StringSplitOptions.RemoveEmptyEntries);
    foreach (string child in words.Skip(1))
        parents[child] = words[0];
}

MenuManager menu = MenuScene.Build();
// The first frame calls Start on every component before the first screen is printed.
EngineLoop.RunFrame();
PrintScreen();

string line;
// menu tests false once it is destroyed, which happens when a scene load completes and unloads
// this scene; the loop also ends when input runs out.
while (menu && (line = Console.ReadLine()) != null)
{
    // At most two parts, so a value with spaces, such as a player name, stays whole in the
    // argument.
    string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0)
        continue;
    // When commands come from a file, they are echoed so the output reads as a transcript.
    if (Console.IsInputRedirected)
        Console.WriteLine("> " + line);
    string argument = words.Length > 1 ? words[1] : null;
    try
    {
        if (words[0] == "wait")
        {
            // The limit is read again on each pass. wait 1 runs about 50 frames of 0.02 seconds,
            // or fewer if the scene is left meanwhile. A missing number throws and is reported as
            // an error below.
            for (float waited = 0; waited < float.Parse(argument) && menu; waited += EngineLoop.frameTime)
                EngineLoop.RunFrame();
        }
        else if (words[0] == "key")
        {
            // The frame that reads the key, and the one that draws what it did.
            EngineLoop.PressKey(Enum.Parse<KeyCode>(argument));
            EngineLoop.RunFrame();
            EngineLoop.RunFrame();
        }
        else if (words[0] == "set")
        {
            // A widget that the player sets by hand: set FIELD VALUE.
            string[] parts = argument.Split(' ', 2);
            // An unknown field name gives null here, and GetValue then throws. A field that is not
            // a slider or toggle is taken as an input field, and any other type fails the cast.
            // Both end in an Error line.
            object widget = typeof(MenuManager).GetField(parts[0]).GetValue(menu);
            if (widget is Slider slider)
                slider.value = float.Parse(parts[1]);
            else if (widget is Toggle toggle)
                toggle.isOn = bool.Parse(parts[1]);
            else
                ((InputField)widget).text = parts[1];
            EngineLoop.RunFrame();
        }
        else
        {
            // Any public instance method declared on MenuManager itself can be called by name. It
            // takes no parameter when no argument was given and one otherwise; methods with other
            // parameter counts are passed over.
            MethodInfo method = typeof(MenuManager).GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                .FirstOrDefault(m => m.Name == words[0] && m.GetParameters().Length == (argument == null ? 0 : 1));
            if (method == null)
            {
                Console.WriteLine("Unknown command: " + line);
                continue;
            }
            // The text is converted to the parameter's type, so 2 becomes an int for an int
            // parameter; text that doesn't convert throws.
            object[] arguments = method.GetParameters().Select(p => Convert.ChangeType(argument, p.ParameterType)).ToArray();
            // DoNotWrapExceptions lets the catch print the method's own message rather than a
            // TargetInvocationException's.
            method.Invoke(menu, BindingFlags.DoNotWrapExceptions, null, arguments, null);
            EngineLoop.RunFrame();
        }
    }
    catch (Exception e)
    {
        Console.WriteLine("Error: " + e.Message);
    }
    // Nothing is printed once the menu is gone.
    if (menu)
        PrintScreen();
}

// A widget shows while it and every panel it lies on are active.
bool Shown(string field, GameObject gameObject)
{
    string parent;
    // Walks up the panel table: resetPanel needs itself and champsionshipPanel to be active, and
    // nothing more, since champsionshipPanel lies on the canvas.
    return gameObject.activeSelf && (!parents.TryGetValue(field, out parent) || Shown(parent, (GameObject)typeof(MenuManager).GetField(parent).GetValue(menu)));
}

void PrintScreen()
{
    List<string> shown = new List<string>(), texts = new List<string>(), images = new List<string>(), buttons = new List<string>(), settings = new List<string>();
    foreach (FieldInfo field in typeof(MenuManager).GetFields())
    {
        object value = field.GetValue(menu);
        // Each tier is listed by its own name when it is active and on a shown panel; the array
        // itself then falls through as having no object.
        if (value is GameObject[] tiers)
            shown.AddRange(tiers.Where(tier => tier.activeSelf && Shown(field.Name, tier)).Select(tier => tier.name));
        GameObject gameObject = value is MonoBehaviour widget ? widget.gameObject : value as GameObject;
        if (gameObject == null || !Shown(field.Name, gameObject))
            continue;
        // Panels and other plain objects are listed by field name; empty texts are left out.
        if (value is GameObject)
            shown.Add(field.Name);
        else if (value is Text text && text.text != "")
            texts.Add(field.Name + " \"" + text.text + "\"");
        else if (value is Image image)
            images.Add(field.Name + " " + image.fillAmount.ToString("0.00") + (image.sprite ? " " + image.sprite.name : "") + (image.enabled ? "" : " (off)"));
        else if (value is Button button)
            buttons.Add(field.Name + (button.interactable ? "" : " (can't be pressed)"));
        else if (value is Slider slider)
            settings.Add(field.Name + " " + slider.value);
        else if (value is Toggle toggle)
            settings.Add(field.Name + (toggle.isOn ? " on" : " off"));
        else if (value is InputField input)
            settings.Add(field.Name + " \"" + input.text + "\"");
    }
    // The car on show is the first one whose model object is active.
    MenuManager.MenuVehicle car = menu.menuVehicles.Find(vehicle => vehicle.vehicle.activeSelf);
    Console.WriteLine("state: " + menu.menuState);
    Console.WriteLine("shown: " + string.Join(", ", shown));
    Console.WriteLine("texts: " + string.Join(" | ", texts));
    Console.WriteLine("images: " + string.Join(" | ", images));
    Console.WriteLine("buttons: " + string.Join(", ", buttons));
    if (settings.Count > 0)
        Console.WriteLine("settings: " + string.Join(", ", settings));
    // Prints the car's rotation about y and the name of its body texture.
    Console.WriteLine("car: " + car.name + " turned to " + car.vehicle.transform.eulerAngles.y.ToString("0.0") + "°, body " + car.bodyMaterial.mainTexture.name);
    Console.WriteLine();
}
