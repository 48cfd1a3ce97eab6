/*
 * Tests the menu by building its scene with MenuScene.Build, stepping engine frames through
 * EngineLoop, and checking panels, texts, currencies and saved PlayerPrefs after each public call.
 * The tests share static state: PlayerPrefs, PlayerData.currencyDict, Advertisement.videoResult,
 * the AdManager singleton's PRO_VERSION and AudioListener.volume. The constructor wipes the saves
 * and captures console output, and Dispose puts back the statics a test may change. Restart
 * rebuilds the scene while keeping PlayerPrefs, so a test can check what one run saved and the
 * next run loads. Ad, sound and scene-load messages are checked as text in the captured console.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test builds the menu scene as the start program does and drives it through its public methods and frames.
public class MenuTests : IDisposable
{
    /// <summary>
    /// Collects everything written to Console since the test began. Tests that must not see earlier
    /// lines empty it with GetStringBuilder().Clear().
    /// </summary>
    readonly StringWriter console = new StringWriter();
    MenuManager menu;

    /// <summary>
    /// xUnit makes a new instance for each test, so each test starts with no saves. Wiping
    /// PlayerPrefs before Restart makes Build treat the run as a first start, which gives 100 money
    /// and 10/10 energy.
    /// </summary>
    public MenuTests()
    {
        PlayerPrefs.DeleteAll();
        // Output is redirected before the scene is built so the banner message written at start is
        // captured.
        Console.SetOut(console);
        Restart();
    }

    /// <summary>
    /// Resets the statics that PlayerPrefs.DeleteAll in the next constructor does not touch: the
    /// simulated video result, the pro flag and the global volume.
    /// </summary>
    public void Dispose()
    {
        Advertisement.videoResult = ShowResult.Finished;
        Singletone<AdManager>.instance.PRO_VERSION = false;
        AudioListener.volume = 1;
    }

    // A new run of the game: the statics are new and the scene is built again.
    void Restart()
    {
        // PlayerPrefs are left alone here, so the rebuilt scene loads what the previous run saved
        // instead of keeping in-memory values.
        PlayerData.currencyDict.Clear();
        menu = MenuScene.Build();
        // One frame lets the scene's start-up work run before any assertion.
        EngineLoop.RunFrame();
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            EngineLoop.RunFrame();
    }

    /// <summary>
    /// The Dictionary indexer throws KeyNotFoundException if the scene has not added the currency.
    /// </summary>
    static int Money { get { return PlayerData.currencyDict[CurrencyEnum.Money].currentValue; } }
    static int Energy { get { return PlayerData.currencyDict[CurrencyEnum.Energy].currentValue; } }

    [Fact]
    public void Start_FirstRunHasStartCurrencies_LaterRunLoadsSaved()
    {
        Assert.Equal("Menu", menu.actualMenuStateText.text);
        Assert.True(menu.mainPanel.activeSelf);
        Assert.False(menu.garagePanel.activeSelf);
        Assert.Equal("100", menu.playerCurrency.text);
        Assert.Equal("10/10", menu.playerEnergy.text);
        Assert.Equal(1f, menu.playerEnergyBar.fillAmount);
        Assert.Contains("Ad: banner \"banner\" shown", console.ToString());

        // 100 - 40 = 60 money and 10 - 3 = 7 energy must survive the rebuild, which shows that
        // deductions are saved.
        PlayerData.DeductCurrency(CurrencyEnum.Money, 40);
        PlayerData.DeductCurrency(CurrencyEnum.Energy, 3);
        Restart();
        Assert.Equal("60", menu.playerCurrency.text);
        Assert.Equal("7/10", menu.playerEnergy.text);
    }

    [Fact]
    public void Recharge_GivesAPointEachInterval_AlsoForTimeClosed()
    {
        // Energy drops to 5/10, so the recharge clock starts and is near empty after one frame.
        PlayerData.DeductCurrency(CurrencyEnum.Energy, 5);
        Frames(1);
        Assert.InRange(menu.energyClock.fillAmount, 0f, 0.01f);

        // The stored time uses the round-trip "o" format. Moving it 2.5 intervals back before the
        // restart must give two whole points (5 → 7) and carry the half interval as a clock fill
        // of about 0.5.
        PlayerPrefs.SetString("LastEnergyRecharge", DateTime.UtcNow.AddSeconds(-2.5 * RechargeTimeManager.rechargeInterval).ToString("o"));
        Restart();
        Assert.Equal(7, Energy);
        Assert.InRange(menu.energyClock.fillAmount, 0.49f, 0.52f);
    }

    [Fact]
    public void Recharge_CountsNoTimeWhileEnergyIsFull()
    {
        // An hour-old recharge time is stored while energy is full. After one point is spent,
        // energy stays 9 and the clock is empty, so time spent at full energy never turns into
        // recharge.
        PlayerPrefs.SetString("LastEnergyRecharge", DateTime.UtcNow.AddHours(-1).ToString("o"));
        Frames(1);
        PlayerData.DeductCurrency(CurrencyEnum.Energy, 1);
        Frames(1);
        Assert.Equal(9, Energy);
        Assert.Equal(0f, menu.energyClock.fillAmount, 2);
    }

    [Fact]
    public void Garage_ShowsEachCarByItsState_BackReturnsToTheSavedCar()
    {
        // Sixty frames let the garage settle. A rising y rotation on car 0 shows that the
        // displayed car is turning.
        menu.ToGarage();
        Frames(60);
        Assert.Contains("Ad: video \"video\"", console.ToString());
        Assert.Equal("Falcon GT", menu.vehicleName.text);
        // Car 0 is owned, so it offers select and customize and hides buy. Its tier marker and a
        // half-filled top speed bar come from its stats.
        Assert.True(menu.tierList[0].activeSelf);
        Assert.Equal(0.5f, menu.topspeed_Statbar.fillAmount, 2);
        Assert.True(menu.selectButton.gameObject.activeSelf);
        Assert.True(menu.customizeButton.gameObject.activeSelf);
        Assert.False(menu.buyButton.gameObject.activeSelf);
        Assert.True(menu.menuVehicles[0].vehicle.transform.eulerAngles.y > 0);

        // The right arrow works like Next. Two frames let the key be read and then shown. Car 1 is
        // unbought at 80, so only buy shows.
        EngineLoop.PressKey(KeyCode.RightArrow);
        Frames(2);
        Assert.Equal("Viper R", menu.vehicleName.text);
        Assert.Equal("80", menu.vehiclePrice.text);
        Assert.True(menu.buyButton.gameObject.activeSelf);
        Assert.False(menu.selectButton.gameObject.activeSelf);
        Assert.True(menu.vehicleUnBoughtImage.enabled);

        // Car 2 is locked, so it shows the locked image and the unlock reminder, and it hides buy
        // as well.
        menu.Next();
        Frames(1);
        Assert.Equal("Titan X", menu.vehicleName.text);
        Assert.True(menu.vehicleLockedImage.enabled);
        Assert.True(menu.popUpReminderHowToUnlockCars.activeSelf);
        Assert.False(menu.buyButton.gameObject.activeSelf);

        // Escape leaves the garage and shows the saved car (0) again in place of the one browsed
        // to.
        EngineLoop.PressKey(KeyCode.Escape);
        Frames(2);
        Assert.Equal(MenuManager.MenuState.Menu, menu.menuState);
        Assert.True(menu.menuVehicles[0].vehicle.activeSelf);
        Assert.False(menu.menuVehicles[2].vehicle.activeSelf);
    }

    [Fact]
    public void BuyVehicle_PaysAndKeepsTheCar_TooLittleMoneyChangesNothing()
    {
        menu.ToGarage();
        menu.Next();
        Frames(1);
        // 100 - 30 = 70 is below the price of 80, so the purchase is refused with a message and
        // nothing is paid or marked bought.
        PlayerData.DeductCurrency(CurrencyEnum.Money, 30);
        menu.BuyVehicle();
        Frames(1);
        Assert.Equal(70, Money);
        Assert.False(menu.menuVehicles[1].bought);
        Assert.Contains("You don't have enough currency to buy this vehicle!", console.ToString());

        // With exactly 80 the purchase succeeds, leaves 0 and swaps buy for select. The restart
        // shows that ownership is saved.
        PlayerData.AddCurrency(CurrencyEnum.Money, 10);
        menu.BuyVehicle();
        Frames(1);
        Assert.Equal(0, Money);
        Assert.True(menu.selectButton.gameObject.activeSelf);

        Restart();
        Assert.True(menu.menuVehicles[1].bought);
    }

    [Fact]
    public void SelectVehicle_SavesTheCarAndReturnsToTheMenu()
    {
        // No frames run between these calls, so buying and selecting take effect without waiting
        // for an update.
        menu.ToGarage();
        menu.Next();
        menu.BuyVehicle();
        menu.SelectVehicle();
        Frames(1);
        Assert.Equal(MenuManager.MenuState.Menu, menu.menuState);
        Assert.True(menu.menuVehicles[1].vehicle.activeSelf);

        Restart();
        Assert.True(menu.menuVehicles[1].vehicle.activeSelf);
        Assert.False(menu.menuVehicles[0].vehicle.activeSelf);
    }

    [Fact]
    public void UpgradeVehicle_PaysEachLevelUpToFullyUpgraded_TooLittleMoneyChangesNothing()
    {
        menu.ToGarage();
        menu.ToCustomization();
        Frames(1);
        // The first upgrade costs 30. After 100 - 75 = 25 it is refused and the level stays 1.
        Assert.Equal("Upgrade Level : 1", menu.upgradeLevel.text);
        Assert.Equal("Price :30", menu.upgradePrice.text);

        PlayerData.DeductCurrency(CurrencyEnum.Money, 75);
        menu.UpgradeVehicle();
        Frames(1);
        Assert.Equal(25, Money);
        Assert.Equal("Upgrade Level : 1", menu.upgradeLevel.text);

        // 25 + 45 = 70, minus 30, leaves 40. The next level costs 40.
        PlayerData.AddCurrency(CurrencyEnum.Money, 45);
        menu.UpgradeVehicle();
        Frames(1);
        Assert.Equal(40, Money);
        Assert.Equal("Upgrade Level : 2", menu.upgradeLevel.text);
        Assert.Equal("Price :40", menu.upgradePrice.text);

        // The second upgrade spends the last 40. After the garage settles, the top speed bar has
        // risen from 0.5 to 0.7, and customization reports the car fully upgraded.
        menu.UpgradeVehicle();
        menu.Back();
        Frames(60);
        Assert.Equal(0, Money);
        Assert.Equal(0.7f, menu.topspeed_Statbar.fillAmount, 2);
        menu.ToCustomization();
        Frames(1);
        Assert.Equal("Fully Upgraded!", menu.upgradeLevel.text);

        // Two paid upgrades are saved as upgradedLevel 2.
        Restart();
        Assert.Equal(2, menu.menuVehicles[0].upgradedLevel);
    }

    [Fact]
    public void ChangeVehicleColor_IsSavedAndAppliedAtTheNextStart_BadIndexChangesNothing()
    {
        // Index 5 lies outside the colour list and is ignored, so colour 1 stays on the body
        // material and is the one applied again after the restart.
        menu.ChangeVehicleColor(1);
        menu.ChangeVehicleColor(5);
        Assert.Same(menu.menuVehicles[0].vehicleColors[1], menu.menuVehicles[0].bodyMaterial.mainTexture);

        Restart();
        Assert.Same(menu.menuVehicles[0].vehicleColors[1], menu.menuVehicles[0].bodyMaterial.mainTexture);
    }

    [Fact]
    public void QuickRace_ShowsTheTrackAndKeepsLapsOpponentsAndTypeInRange()
    {
        // The best time is stored under a key made of "BestTime", the track name and the race
        // type. It should only be shown once Elimination is chosen.
        PlayerPrefs.SetString("BestTimeHarborElimination", "1:02.50");
        menu.ToTrackSelection();
        Frames(1);
        Assert.Equal("Harbor Loop", menu.trackNameText.text);
        Assert.Same(menu.raceTracks[0].trackImage, menu.trackpanelImage.sprite);
        Assert.Equal("Circuit", menu.trackRaceType.text);
        Assert.Equal("First over the line wins.", menu.trackDescription.text);
        Assert.Equal("3", menu.trackLaps.text);
        Assert.Equal("5", menu.trackOpponents.text);
        Assert.True(menu.raceButton.interactable);

        // Values stay within bounds: laps stop at 1 and opponents stay at 5. The race type steps
        // through the list and ends on Elimination, whose saved best time then shows.
        menu.AddLaps(-5);
        menu.AddOpponent(1);
        menu.AddRaceType(-1);
        Frames(1);
        menu.AddRaceType(4);
        menu.AddRaceType(1);
        Frames(1);
        Assert.Equal("1", menu.trackLaps.text);
        Assert.Equal("5", menu.trackOpponents.text);
        Assert.Equal("Elimination", menu.trackRaceType.text);
        Assert.Equal("1:02.50", menu.trackBestTime.text);
        menu.AddRaceType(-1);
        Frames(1);
        Assert.Equal("Checkpoints", menu.trackRaceType.text);

        // The second track is locked, so the race button is disabled and the track unlock reminder
        // is shown.
        menu.Next();
        Frames(1);
        Assert.Equal("Desert Run", menu.trackNameText.text);
        Assert.False(menu.raceButton.interactable);
        Assert.True(menu.trackLockedImage.enabled);
        Assert.True(menu.popUpReminderHowToUnlockTracks.activeSelf);
    }

    [Fact]
    public void StartRace_SavesTheRaceAndSpendsEnergyWhenTheSceneLoads()
    {
        menu.ToTrackSelection();
        // Three steps from Circuit select Checkpoints. CheckEnergy saves the car, race type, 0
        // opponents and 3 laps and opens the loading screen with the current rival's picture and
        // opening line.
        menu.AddRaceType(3);
        menu.CheckEnergy();
        Frames(1);
        Assert.Equal(MenuManager.MenuState.Loading, menu.menuState);
        Assert.True(menu.loadingPanel.activeSelf);
        Assert.Same(StoryManager.instance.rivalList[StoryManager.instance.actualRival].imageRival, menu.imageRival.sprite);
        Assert.Equal(StoryManager.instance.rivalList[StoryManager.instance.actualRival].openingRivalText, menu.dialogRival.text);
        Assert.Equal("Loading.", menu.LoadingText.text);
        Assert.False(menu.loadingButton.activeSelf);
        Assert.Contains("Ad: banner hidden", console.ToString());
        Assert.Equal("Falcon", PlayerPrefs.GetString("PlayerVehicle"));
        Assert.Equal("Checkpoints", PlayerPrefs.GetString("RaceType"));
        Assert.Equal(0, PlayerPrefs.GetInt("Opponents"));
        Assert.Equal(3, PlayerPrefs.GetInt("Laps"));

        // After 150 frames the continue button appears. Energy is still 10 at this point: it is
        // spent only when LoadLevelAfterStory loads the race scene.
        Frames(150);
        Assert.True(menu.loadingButton.activeSelf);
        Assert.Equal(10, Energy);
        menu.LoadLevelAfterStory();
        Frames(1);
        Assert.Equal(9, Energy);
        // Unity's bool conversion of a destroyed object is false, so this shows that the menu went
        // away with the scene change.
        Assert.False(menu);
        Assert.Contains("Scene \"Harbor\" is loaded.", console.ToString());
    }

    [Fact]
    public void Championship_RacesTheStoryEntry_RestartOnceOver_ResetStartsAgain()
    {
        // The first championship entry promises a new track and a new car. Once the car is already
        // unlocked, the reward text drops the car.
        menu.ToChampionship();
        Frames(1);
        Assert.Equal("Harbor Sprint", menu.nameLevel.text);
        Assert.Equal("200", menu.rewardMoney.text);
        Assert.Equal("new track + new car", menu.rewardTrackAndCar.text);
        Assert.True(menu.raceChampionButton.activeSelf);
        PlayerData.Unlock("Titan X", 1);
        Frames(1);
        Assert.Equal("new track", menu.rewardTrackAndCar.text);

        // Story step 1 races the second entry, which is an Elimination race on the Desert scene.
        PlayerPrefs.SetInt("ActualStory", 1);
        menu.CheckEnergy();
        Assert.Equal("Elimination", PlayerPrefs.GetString("RaceType"));
        Frames(150);
        menu.LoadLevelAfterStory();
        Frames(1);
        Assert.Contains("Scene \"Desert\" is loaded.", console.ToString());

        // At step 2 the screen shows Desert Duel with a restart button in place of the race
        // button.
        PlayerPrefs.SetInt("ActualStory", 2);
        Restart();
        menu.ToChampionship();
        Frames(1);
        Assert.Equal("Desert Duel", menu.nameLevel.text);
        Assert.True(menu.restartButton.activeSelf);
        Assert.False(menu.raceChampionButton.activeSelf);

        // Resetting goes back to the menu and starts the championship again from Harbor Sprint.
        menu.ToReset();
        menu.ResetStory();
        Assert.Equal(MenuManager.MenuState.Menu, menu.menuState);
        menu.ToChampionship();
        Frames(1);
        Assert.Equal("Harbor Sprint", menu.nameLevel.text);
        Assert.True(menu.raceChampionButton.activeSelf);
    }

    [Fact]
    public void ShowVideo_FinishedGivesTwoEnergy_SkippedNone_PanelClosesEitherWay()
    {
        // With 0 energy, CheckEnergy opens the energy panel instead of starting a race, and the
        // state stays Menu.
        PlayerData.DeductCurrency(CurrencyEnum.Energy, 10);
        menu.CheckEnergy();
        Assert.True(menu.energyPanel.activeSelf);
        Assert.Equal(MenuManager.MenuState.Menu, menu.menuState);

        // A skipped video gives nothing. A finished one gives 2. The panel closes either way.
        Advertisement.videoResult = ShowResult.Skipped;
        menu.ShowVideo();
        Assert.Equal(0, Energy);
        Assert.False(menu.energyPanel.activeSelf);

        Advertisement.videoResult = ShowResult.Finished;
        menu.CheckEnergy();
        menu.ShowVideo();
        Assert.Equal(2, Energy);
        Assert.False(menu.energyPanel.activeSelf);

        // 2 + 7 = 9, and another finished video takes energy only to 10, not 11.
        PlayerData.AddCurrency(CurrencyEnum.Energy, 7);
        menu.ShowVideo();
        Assert.Equal(10, Energy);
    }

    [Fact]
    public void ProVersion_ShowsNoAds_ButARewardedVideoStillPlays()
    {
        // The pro flag is set before the rebuild so that neither the start banner nor the garage
        // video appears. The console is emptied first so earlier ad lines don't count.
        Singletone<AdManager>.instance.PRO_VERSION = true;
        console.GetStringBuilder().Clear();
        PlayerData.DeductCurrency(CurrencyEnum.Energy, 5);
        Restart();
        menu.ToGarage();
        Assert.DoesNotContain("Ad:", console.ToString());

        // A rewarded video still plays for a pro player and adds its 2 energy (5 → 7).
        menu.ShowVideo();
        Assert.Contains("Ad: video \"rewardedVideo\"", console.ToString());
        Assert.Equal(7, Energy);
        Assert.True(Singletone<AdManager>.instance.PRO_VERSION);
    }

    [Fact]
    public void Settings_AreSavedOnBackAndLoadedAtTheNextStart()
    {
        menu.ToSettings();
        // ToggleTilt(false) still leaves tilt on and touch off. The two toggles are kept opposite.
        menu.ToggleTilt(false);
        menu.soundVolumeSlider.value = 0.3f;
        menu.playerNameField.text = "Ann";
        menu.autoAcceleration.isOn = true;
        Frames(1);
        Assert.True(menu.tiltToggle.isOn);
        Assert.False(menu.touchToggle.isOn);
        // The volume is applied to AudioListener at once, while Back is what saves the settings.
        Assert.Equal(0.3f, AudioListener.volume);
        menu.Back();
        Assert.Equal(MenuManager.MenuState.Menu, menu.menuState);

        // The global volume is reset before the restart so that 0.3 can only come from the saved
        // settings.
        AudioListener.volume = 1;
        Restart();
        Assert.Equal(0.3f, menu.soundVolumeSlider.value);
        Assert.Equal("Ann", menu.playerNameField.text);
        Assert.True(menu.tiltToggle.isOn);
        Assert.False(menu.touchToggle.isOn);
        Assert.True(menu.autoAcceleration.isOn);
        console.GetStringBuilder().Clear();
        menu.ToSettings();
        Assert.Contains("Sound: Button at volume 0.3", console.ToString());
        menu.ToggleTouch(false);
        Assert.True(menu.touchToggle.isOn);
        Assert.False(menu.tiltToggle.isOn);
    }

    [Fact]
    public void ClearData_ErasesTheSavesAndTakesTheInspectorFlagsAgain()
    {
        // The track unlock is saved and loaded before ClearData runs, so the later check shows
        // that the clear undid it.
        PlayerData.Unlock("Desert Run", 1);
        Restart();
        menu.ToGarage();
        menu.Next();
        menu.BuyVehicle();
        menu.SelectVehicle();
        PlayerData.DeductCurrency(CurrencyEnum.Energy, 4);
        Assert.True(menu.raceTracks[1].unlocked);

        // ClearData brings back start currencies and the scene's own flags: car 1 is unlocked but
        // unbought again, car 0 stays owned, and the track is locked again.
        menu.ClearData();
        Frames(1);
        Assert.Equal("100", menu.playerCurrency.text);
        Assert.Equal("10/10", menu.playerEnergy.text);
        Assert.False(menu.menuVehicles[1].bought);
        Assert.True(menu.menuVehicles[1].unlocked);
        Assert.True(menu.menuVehicles[0].bought);
        Assert.False(menu.raceTracks[1].unlocked);
        Assert.False(PlayerPrefs.HasKey("money"));
        // After the clear, a race start saves car 0's resourceName, so the earlier selection is
        // gone too.
        menu.CheckEnergy();
        Assert.Equal(menu.menuVehicles[0].resourceName, PlayerPrefs.GetString("PlayerVehicle"));
    }

    [Fact]
    public void Navigation_EachScreenBackToTheOneBefore_WithTheButtonSound()
    {
        // Each entry pairs a screen-opening method with the panel it must show. Back must then
        // bring back the main panel.
        foreach (var screen in new (Action open, GameObject panel)[] { (menu.ToGarage, menu.garagePanel), (menu.ToTrackSelection, menu.trackPanel), (menu.ToChampionship, menu.champsionshipPanel), (menu.ToSettings, menu.settingsPanel), (menu.ToReset, menu.resetPanel) })
        {
            screen.open();
            Frames(1);
            Assert.True(screen.panel.activeSelf);
            Assert.False(menu.mainPanel.activeSelf);
            menu.Back();
            Frames(1);
            Assert.True(menu.mainPanel.activeSelf);
            Assert.False(menu.champsionshipPanel.activeSelf);
        }

        menu.ToGarage();
        menu.ToCustomization();
        Frames(1);
        Assert.True(menu.customizationPanel.activeSelf);
        // Escape from customization goes back one level, to the garage, not to the menu.
        EngineLoop.PressKey(KeyCode.Escape);
        Frames(2);
        Assert.Equal(MenuManager.MenuState.Garage, menu.menuState);
        Assert.True(menu.vehicleSelectionPanel.activeSelf);
        menu.ToMenu();
        Frames(1);
        Assert.True(menu.mainPanel.activeSelf);
        // The button sound plays at the default volume of 1, since no setting changed it.
        Assert.Contains("Sound: Button at volume 1", console.ToString());
    }
}
