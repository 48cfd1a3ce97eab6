/*
 * Runs a racing game's front-end menu as a state machine. A MenuState value decides which panels
 * are shown: UpdateUIPanels switches panels when the state changes, and Update refreshes texts,
 * stat bars and buttons every frame through UpdateUIElements. The inspector's vehicle and track
 * lists are matched against PlayerPrefs in CheckUnlockState, which keeps a 0/1/2 code per car name
 * (locked, unlocked, bought) and a 0/nonzero code per track name. Button handlers change the
 * state, buy and upgrade cars, change colours and adjust laps, opponents and race type, and Update
 * clamps the indices they move. Starting a race writes the car, race type, opponents and laps to
 * PlayerPrefs and loads the scene asynchronously, holding activation until LoadLevelAfterStory
 * spends one energy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class MenuManager : MonoBehaviour
{
    /// <summary>
    /// Each value has a case in UpdateUIElements except Loading, which only UpdateUIPanels handles.
    /// Back changes the state only from Garage, Customization, QuickRace, Championship, Reset and
    /// Settings.
    /// </summary>
    [System.Serializable]
    public enum MenuState
    {
        Menu,
        Garage,
        Customization,
        QuickRace,
        Settings,
        Loading,
        Championship,
        Reset
    }
   /// <summary>
   /// Changed only by the To... methods, Back and LoadTrack, and each of them calls UpdateUIPanels
   /// afterwards so the panels follow the new state.
   /// </summary>
   public MenuState menuState = MenuState.Menu;

    /// <summary>
    /// One car in the showroom. name is the PlayerPrefs key for its unlock code, while resourceName
    /// keys its upgrade level and colour and is the value saved as "PlayerVehicle" when a race
    /// starts.
    /// </summary>
    [System.Serializable]
    public class MenuVehicle
    {
        [Header("Details")]
        public string name;
        public GameObject vehicle;
        public string resourceName;
        public int price;
        public bool unlocked;
        public bool bought;
        /// <summary>
        /// Used as an index into tierList, so it must stay below tierList.Length or the garage view
        /// throws.
        /// </summary>
        public int tier; //0,1,2,3,4
        /// <summary>
        /// Copies of the inspector flags taken in Start, before CheckUnlockState overwrites
        /// unlocked and bought. ClearData copies them back.
        /// </summary>
        [HideInInspector]
        public bool inspectorUnlocked, inspectorBought;

        /// <summary>
        /// Base stats, drawn as bar fill amounts from 0 to 1 while upgradedLevel is 0. Upgrade
        /// entries replace these values in the bars rather than adding to them.
        /// </summary>
        [Header("Stats")]
        [Range(0f, 1f)]
        public float topSpeed;
        [Range(0f, 1f)]
        public float acceleration;
        [Range(0f, 1f)]
        public float handling;
        [Range(0f, 1f)]
        public float braking;

        [Header("Upgrades")]
        public Material bodyMaterial;
        /// <summary>
        /// Number of upgrades bought, loaded from resourceName + "UpgradeLevel". At n &gt; 0 the
        /// bars show upgradeLevels[n-1] and upgradeLevels[n] is offered next; with three entries it
        /// runs 0..3 and 3 reads "Fully Upgraded!".
        /// </summary>
        [HideInInspector]
        public int upgradedLevel;
        [Space(5)]
        public List<Texture> vehicleColors = new List<Texture>();
        public List<UpgradeLevels> upgradeLevels = new List<UpgradeLevels>();
    }

    /// <summary>
    /// One purchasable upgrade step. UpgradeVehicle deducts its price, and its stats become the
    /// car's displayed stats once bought.
    /// </summary>
    [System.Serializable]
    public class UpgradeLevels
    {
        [Range(0f, 1f)]
        public float topSpeed;
        [Range(0f, 1f)]
        public float acceleration;
        [Range(0f, 1f)]
        public float handling;
        [Range(0f, 1f)]
        public float braking;
        public int price;
    }

    /// <summary>
    /// One selectable track. trackName is its PlayerPrefs unlock key, sceneName is the scene
    /// LoadLevelWithBar loads and part of the best-time key, and raceType, laps and opponents are
    /// changed by menu buttons at runtime.
    /// </summary>
    [System.Serializable]
    public class RaceTracks
    {
        public string trackName;
        public RaceManager.RaceType raceType;
        public Sprite trackImage;
        public string sceneName;
        public bool unlocked;
        [HideInInspector]
        public bool inspectorUnlocked;
        /// <summary>
        /// Update keeps laps within 1..1000 and opponents within 0..maxOpponents, but only for the
        /// currently selected track.
        /// </summary>
        public int laps = 3;
        public int opponents = 5;
    }

    [Header("Vehicle Settings")]
    public List<MenuVehicle> menuVehicles = new List<MenuVehicle>();

    [Header("Track Settings")]
    public List<RaceTracks> raceTracks = new List<RaceTracks>();

    /// <summary>
    /// Text shown on the track panel for a race type. The lookup scans the whole list, so with
    /// duplicate TypeName entries the last match wins.
    /// </summary>
    [System.Serializable]
    public class DescriptionType
    {
        public RaceManager.RaceType TypeName;
        public string descriptionText;
    }
    [Header("Type Description")]
    public List<DescriptionType> descriptions = new List<DescriptionType>();

    [Header("Panels")]
    public GameObject mainPanel;
    public GameObject garagePanel;
    public GameObject trackPanel;
    public GameObject settingsPanel;
    public GameObject loadingPanel;
    public GameObject storyPanel;
    /// <summary>
    /// Also stays on in the Reset state, with resetPanel shown over it.
    /// </summary>
    public GameObject champsionshipPanel;
    public GameObject resetPanel;

    /// <summary>
    /// Shown by CheckEnergy when energy is 0. It is hidden by AddEnergy and by switching to the
    /// Menu state.
    /// </summary>
    public GameObject energyPanel;

    [Header("Vehicle Panel UI")]
    public GameObject vehicleSelectionPanel;
    public GameObject customizationPanel;
    public Text vehicleName;
    public Text vehiclePrice;
    public Text upgradeLevel;
    public Text upgradePrice;
    public Image vehicleLockedImage;
    public Image vehicleUnBoughtImage;
    public Button selectButton;
    public Button buyButton;
    public Button customizeButton;
    /// <summary>
    /// Statbar images show the current stats. Upgradebar images show the next level's stats in
    /// Customization and are zeroed by Back when leaving that screen.
    /// </summary>
    public Image topspeed_Statbar;
    public Image topspeed_Upgradebar;
    public Image acceleration_Statbar;
    public Image acceleration_Upgradebar;
    public Image handling_Statbar;
    public Image handling_Upgradebar;
    public Image braking_Statbar;
    public Image braking_Upgradebar;

    public GameObject popUpReminderHowToUnlockCars;
    /// <summary>
    /// Only the entry at the current car's tier is active in the garage. All others are switched
    /// off each frame.
    /// </summary>
    public GameObject[] tierList;

    [Header("Track Panel UI")]
    public Image trackpanelImage;
    public Image trackLockedImage;
    public Text trackNameText;
    public Text trackRaceType;
    public Text trackDescription;
    public Text trackLaps;
    public Text trackOpponents;
    public Text trackBestTime;
    public Button raceButton;
    public GameObject descriptionTrackPanel;
    public GameObject popUpReminderHowToUnlockTracks;
    [Header("Settings Panel UI")]
    public InputField playerNameField;
    public Slider soundVolumeSlider;
    public Toggle touchToggle;
    public Toggle tiltToggle;
    public Toggle autoAcceleration;

    [Header("Loading Panel UI")]
    public Text LoadingText;
    /// <summary>
    /// Hidden while the scene loads and shown once LoadLevelWithBar sees the load reach its held
    /// point.
    /// </summary>
    public GameObject loadingButton;

    [Header("Champsionship Panel UI")]
    public Text descriptionText;
    public Text nameLevel;
    public Image imageLevel;
    public GameObject raceChampionButton;
    public GameObject restartButton;

    public Text rewardMoney;
    public Text rewardTrackAndCar;

    [Header("Main Menu Panel Ui")]
    public Text playerCurrency;
    public Text playerEnergy;
    public Image playerEnergyBar;
    public Text actualMenuStateText;
    public GameObject backButton;
    public GameObject homeImage;

    public Image energyClock;

    [Header("Misc")]
    public bool shouldRotateVehicle = true;
    public float rotateSpeed = 2.0f;
    /// <summary>
    /// Upper bound applied every frame to the selected track's opponents.
    /// </summary>
    public int maxOpponents = 5;

    /// <summary>
    /// Car currently shown, which can differ from the saved "PlayerVehicleIndex" while browsing.
    /// SelectVehicle saves it, and Back from Garage reverts to the saved one.
    /// </summary>
    int playerVehicleIndex;
    int trackIndex;
    /// <summary>
    /// Shared across tracks, not stored per track. Values 1..5 map to race types in AddRaceType,
    /// and Update clamps it to that range.
    /// </summary>
    int raceIndex = 1;
    Vector3 initialRotation;


    /// <summary>
    /// Set by LoadLevelWithBar and activated by LoadLevelAfterStory. It is null until a load has
    /// started.
    /// </summary>
    AsyncOperation async;

    [Header("Story Panel Ui")]
    public Image imageRival;
    public Text dialogRival;

    bool touch;
    bool tilt;

    /// <summary>
    /// Count of upgradeLevels for the shown car. It is refreshed only while the Customization state
    /// is drawn, and UpgradeVehicle compares against it.
    /// </summary>
    float maxUpgradeLevel;

    void Start()
    {
        // The Time.deltaTime lerps and rotation and the WaitForSeconds in LoadLevelWithBar all
        // depend on scaled time, so timeScale is set to 1 before they run.
        Time.timeScale = 1;
        // The three currencies are added together whenever Money is missing, so Energy and Exp
        // must be missing too; Dictionary.Add throws on a key already present.
        if (!PlayerData.currencyDict.ContainsKey(CurrencyEnum.Money))
        {
            PlayerData.currencyDict.Add(CurrencyEnum.Money, new Currency("money", 100, 9999999));
            PlayerData.currencyDict.Add(CurrencyEnum.Energy, new Currency("energy", 10, 10));
			PlayerData.currencyDict.Add(CurrencyEnum.Exp, new Currency("exp", 0, 0));
        }
		// Runs after the entries exist, so saved values are loaded into them.
		PlayerData.LoadAllCurrency();

		// Applies the panels for the inspector's starting state, Menu by default.
		UpdateUIPanels();
        // The inspector's flags are kept for ClearData before CheckUnlockState overwrites them.
        foreach (MenuVehicle menuVehicle in menuVehicles)
        {
            menuVehicle.inspectorUnlocked = menuVehicle.unlocked;
            menuVehicle.inspectorBought = menuVehicle.bought;
        }
        foreach (RaceTracks raceTrack in raceTracks)
            raceTrack.inspectorUnlocked = raceTrack.unlocked;
        // CheckUnlockState also loads upgrade levels and colours. InitializeVehicles then hides
        // every car but the saved one, and LoadPreferenceValues restores the settings widgets.
        CheckUnlockState();
        InitializeVehicles();
        LoadPreferenceValues();

		Singletone<AdManager>.instance.ShowBanner();
		// Each finished rewarded video calls the parameterless AddEnergy. OnDestroy removes the
		// handler so the static event does not keep calling a destroyed menu.
		AdManager.OnVideoEnd += AddEnergy;
    }

    void OnDestroy(){
        AdManager.OnVideoEnd -= AddEnergy;
    }

    /// <summary>
    /// Hides every car except the saved one. If the saved index is out of range, all cars are
    /// hidden until Update clamps the index and shows one.
    /// </summary>
    void InitializeVehicles()
    {
        playerVehicleIndex = LoadVehicleIndex();

        for (int i = 0; i < menuVehicles.Count; i++)
        {
            initialRotation = menuVehicles[i].vehicle.transform.eulerAngles;
            if (i != playerVehicleIndex)
                menuVehicles[i].vehicle.SetActive(false);
        }
    }

    void Update()
    {
        // Button calls to Next and Prev in the garage leave playerVehicleIndex unclamped, and this
        // clamp brings it back before it is used. With 4 cars, 3 + 1 = 4 becomes 3. Both lists
        // need at least one entry, because with none Clamp gives -1 and the indexing below fails.
        playerVehicleIndex = Mathf.Clamp(playerVehicleIndex, 0, menuVehicles.Count - 1);
        trackIndex = Mathf.Clamp(trackIndex, 0, raceTracks.Count - 1);
        raceIndex = Mathf.Clamp(raceIndex, 1, 5);
        raceTracks[trackIndex].opponents = Mathf.Clamp(raceTracks[trackIndex].opponents, 0, maxOpponents);
        raceTracks[trackIndex].laps = Mathf.Clamp(raceTracks[trackIndex].laps, 1, 1000);

        //Temporary Ui Texts
        playerCurrency.text = PlayerData.currencyDict[CurrencyEnum.Money].currentValue.ToString();
        // Energy is shown out of 10, and the bar divides by 10, matching the maximum given to
        // Energy in Start.
        playerEnergy.text = PlayerData.currencyDict[CurrencyEnum.Energy].currentValue.ToString() + "/" + 10;
        playerEnergyBar.fillAmount = PlayerData.currencyDict[CurrencyEnum.Energy].currentValue / 10.0f;
        actualMenuStateText.text = menuState.ToString();
        // Fill comes from RechargeTimeManager as the fraction of time passed toward the next
        // energy recharge.
        energyClock.fillAmount = RechargeTimeManager.GetFillAmountUntilNextRecharge();

        UpdateUIElements();

        if (Input.GetKeyDown(KeyCode.LeftArrow))
            Prev();

        if (Input.GetKeyDown(KeyCode.RightArrow))
            Next();

        if (Input.GetKeyDown(KeyCode.Escape))
            Back();

        // Only the selected car spins, at rotateSpeed degrees per second around the vertical axis.
        if (shouldRotateVehicle)
            menuVehicles[playerVehicleIndex].vehicle.transform.Rotate(Vector3.up * rotateSpeed * Time.deltaTime);

        // Hidden cars copy the shown car's rotation, so a newly selected car appears at the same
        // angle. The loop also re-enforces exactly one active car every frame.
        for (int i = 0; i < menuVehicles.Count; i++)
        {
            if (i != playerVehicleIndex)
            {
                menuVehicles[i].vehicle.SetActive(false);
                menuVehicles[i].vehicle.transform.rotation = menuVehicles[playerVehicleIndex].vehicle.transform.rotation;

            }
            else
            {
                menuVehicles[i].vehicle.SetActive(true);
            }
        }

    }

    /// <summary>
    /// Switches panels for the current state and is called once per state change. Panels a case
    /// does not name, such as loadingPanel and energyPanel outside Menu, keep their previous active
    /// state.
    /// </summary>
    void UpdateUIPanels() 
	{
		// The interstitial call runs on every switch into these states, including Back from
		// Customization to Garage.
		if (menuState == MenuState.Garage || menuState == MenuState.QuickRace || menuState == MenuState.Championship) {
			Singletone<AdManager> .instance.mostrar_interstitial ();
		}
        // Customization keeps garagePanel on and swaps vehicleSelectionPanel for
        // customizationPanel inside it.
        switch (menuState)
        {
            case MenuState.Menu:
                mainPanel.SetActive(true);
                garagePanel.SetActive(false);
                trackPanel.SetActive(false);
                settingsPanel.SetActive(false);
                champsionshipPanel.SetActive(false);
                energyPanel.SetActive(false);
                break;
            case MenuState.Garage:
                mainPanel.SetActive(false);
                garagePanel.SetActive(true);
                trackPanel.SetActive(false);
                settingsPanel.SetActive(false);
                champsionshipPanel.SetActive(false);
                vehicleSelectionPanel.SetActive(true);
                customizationPanel.SetActive(false);
                break;
            case MenuState.Customization:
                mainPanel.SetActive(false);
                garagePanel.SetActive(true);
                trackPanel.SetActive(false);
                settingsPanel.SetActive(false);
                champsionshipPanel.SetActive(false);
                vehicleSelectionPanel.SetActive(false);
                customizationPanel.SetActive(true);
                break;
            case MenuState.QuickRace:
                mainPanel.SetActive(false);
                garagePanel.SetActive(false);
                trackPanel.SetActive(true);
                settingsPanel.SetActive(false);
                champsionshipPanel.SetActive(false);
                break;
            case MenuState.Settings:
                mainPanel.SetActive(false);
                garagePanel.SetActive(false);
                trackPanel.SetActive(false);
                settingsPanel.SetActive(true);
                champsionshipPanel.SetActive(false);
                break;

            case MenuState.Championship:
                mainPanel.SetActive(false);
                garagePanel.SetActive(false);
                trackPanel.SetActive(false);
                settingsPanel.SetActive(false);
                champsionshipPanel.SetActive(true);
                resetPanel.SetActive(false);
                break;

            case MenuState.Reset:
                mainPanel.SetActive(false);
                garagePanel.SetActive(false);
                trackPanel.SetActive(false);
                settingsPanel.SetActive(false);
                champsionshipPanel.SetActive(true);
                resetPanel.SetActive(true);
                break;

            case MenuState.Loading:
                mainPanel.SetActive(false);
                garagePanel.SetActive(false);
                trackPanel.SetActive(false);
                settingsPanel.SetActive(false);
                champsionshipPanel.SetActive(false);
                // loadingPanel is optional. The rival pick and its text and image are set only
                // when it is assigned.
                if (loadingPanel)
                {
                    loadingPanel.SetActive(true);

                    StoryManager.instance.SelectRandomRival();
                    dialogRival.text = StoryManager.instance.rivalList[StoryManager.instance.actualRival].openingRivalText;
                    imageRival.sprite = StoryManager.instance.rivalList[StoryManager.instance.actualRival].imageRival;
                }
                break;
        }

    }

    /// <summary>
    /// Runs every frame from Update and refreshes the widgets of the current state. Loading has no
    /// case, so nothing is refreshed while a scene loads.
    /// </summary>
    void UpdateUIElements()
    {

        switch (menuState)
        {
            case MenuState.Menu:
                backButton.SetActive(false);
                homeImage.SetActive(true);
                break;
            case MenuState.Garage:
                backButton.SetActive(true);
                homeImage.SetActive(false);
                popUpReminderHowToUnlockCars.SetActive(false);

                // Garage view. The tier badge, stat bars and purchase buttons below all follow
                // playerVehicleIndex.
                vehicleName.text = menuVehicles[playerVehicleIndex].name;

                //Showing of tier of car.
                for (int i = 0; i < tierList.Length; i++)
                {
                    tierList[i].SetActive(false);
                }
                tierList[menuVehicles[playerVehicleIndex].tier].SetActive(true);

                //Vehicle Statbars

                if (menuVehicles[playerVehicleIndex].upgradedLevel <= 0)
                {
                    // Each frame the bar moves a fraction deltaTime*5 of the remaining gap toward
                    // its target. At 60 fps that is about 0.083, so a bar at 0 heading for 0.8
                    // reaches about 0.067 after one frame.
                    topspeed_Statbar.fillAmount = Mathf.Lerp(topspeed_Statbar.fillAmount, menuVehicles[playerVehicleIndex].topSpeed, Time.deltaTime * 5);
                    acceleration_Statbar.fillAmount = Mathf.Lerp(acceleration_Statbar.fillAmount, menuVehicles[playerVehicleIndex].acceleration, Time.deltaTime * 5);
                    handling_Statbar.fillAmount = Mathf.Lerp(handling_Statbar.fillAmount, menuVehicles[playerVehicleIndex].handling, Time.deltaTime * 5);
                    braking_Statbar.fillAmount = Mathf.Lerp(braking_Statbar.fillAmount, menuVehicles[playerVehicleIndex].braking, Time.deltaTime * 5);
                }
                else
                {
                    // Subtracts 1 because upgrade level 1 is stored at upgradeLevels[0]. For
                    // example, upgradedLevel 2 shows upgradeLevels[1].
                    topspeed_Statbar.fillAmount = Mathf.Lerp(topspeed_Statbar.fillAmount, menuVehicles[playerVehicleIndex].upgradeLevels[menuVehicles[playerVehicleIndex].upgradedLevel - 1].topSpeed, Time.deltaTime * 5);
                    acceleration_Statbar.fillAmount = Mathf.Lerp(acceleration_Statbar.fillAmount, menuVehicles[playerVehicleIndex].upgradeLevels[menuVehicles[playerVehicleIndex].upgradedLevel - 1].acceleration, Time.deltaTime * 5);
                    handling_Statbar.fillAmount = Mathf.Lerp(handling_Statbar.fillAmount, menuVehicles[playerVehicleIndex].upgradeLevels[menuVehicles[playerVehicleIndex].upgradedLevel - 1].handling, Time.deltaTime * 5);
                    braking_Statbar.fillAmount = Mathf.Lerp(braking_Statbar.fillAmount, menuVehicles[playerVehicleIndex].upgradeLevels[menuVehicles[playerVehicleIndex].upgradedLevel - 1].braking, Time.deltaTime * 5);
                }


                // Three cases: bought shows select and customize, unlocked but not bought shows
                // buy with the price, and locked shows neither plus the unlock popup. The popup
                // was switched off earlier in this case, so it stays on only for locked cars.
                if (menuVehicles[playerVehicleIndex].unlocked && menuVehicles[playerVehicleIndex].bought)
                {
                    selectButton.gameObject.SetActive(true);
                    buyButton.gameObject.SetActive(false);
                    customizeButton.gameObject.SetActive(true);
                    vehicleLockedImage.enabled = false;
                    vehicleUnBoughtImage.enabled = false;
                    vehiclePrice.text = "";
                }
                else if (menuVehicles[playerVehicleIndex].unlocked)
                {
                    selectButton.gameObject.SetActive(false);
                    buyButton.gameObject.SetActive(true);
                    customizeButton.gameObject.SetActive(false);
                    vehicleLockedImage.enabled = false;
                    vehicleUnBoughtImage.enabled = true;
                    vehiclePrice.text = menuVehicles[playerVehicleIndex].price.ToString();
                }
                else
                {
                    selectButton.gameObject.SetActive(false);
                    buyButton.gameObject.SetActive(false);
                    customizeButton.gameObject.SetActive(false);
                    vehicleLockedImage.enabled = true;
                    vehicleUnBoughtImage.enabled = false;
                    popUpReminderHowToUnlockCars.SetActive(true);
                    vehiclePrice.text = menuVehicles[playerVehicleIndex].price.ToString();
                }

                break;


            // Re-forces the main, garage and track panels every frame as well as filling the track
            // details.
            case MenuState.QuickRace:
                backButton.SetActive(true);
                homeImage.SetActive(false);
                mainPanel.SetActive(false);
                garagePanel.SetActive(false);
                trackPanel.SetActive(true);

                trackpanelImage.sprite = raceTracks[trackIndex].trackImage;
                trackNameText.text = raceTracks[trackIndex].trackName;
                trackRaceType.text = raceTracks[trackIndex].raceType.ToString();
                trackLaps.text = raceTracks[trackIndex].laps.ToString();
                trackOpponents.text = raceTracks[trackIndex].opponents.ToString();
                // If no description matches the race type, trackDescription keeps whatever text it
                // had before.
                for (int i = 0; i < descriptions.Count; i++)
                {
                    if (descriptions[i].TypeName == raceTracks[trackIndex].raceType)
                        trackDescription.text = descriptions[i].descriptionText;
                }

                // The key is "BestTime" + sceneName + the race type's name. GetString returns an
                // empty string when no time is saved, so the label shows blank.
                trackBestTime.text = PlayerPrefs.GetString("BestTime" + raceTracks[trackIndex].sceneName + raceTracks[trackIndex].raceType);

                // A locked track disables the race button and swaps the description for the unlock
                // popup.
                if (raceTracks[trackIndex].unlocked)
                {
                    trackLockedImage.enabled = false;
                    raceButton.interactable = true;
                    descriptionTrackPanel.SetActive(true);
                    popUpReminderHowToUnlockTracks.SetActive(false);
                    
                }
                else
                {
                    trackLockedImage.enabled = true;
                    raceButton.interactable = false;
                    descriptionTrackPanel.SetActive(false);
                    popUpReminderHowToUnlockTracks.SetActive(true);
                }
                break;

            case MenuState.Customization:
                backButton.SetActive(true);
                homeImage.SetActive(false);
                // Refreshed here from the shown car so UpgradeVehicle can check it.
                maxUpgradeLevel = menuVehicles[playerVehicleIndex].upgradeLevels.Count;

                //Vehicle Statbars
                if (menuVehicles[playerVehicleIndex].upgradedLevel <= 0)
                {
                    topspeed_Statbar.fillAmount = Mathf.Lerp(topspeed_Statbar.fillAmount, menuVehicles[playerVehicleIndex].topSpeed, Time.deltaTime * 5);
                    acceleration_Statbar.fillAmount = Mathf.Lerp(acceleration_Statbar.fillAmount, menuVehicles[playerVehicleIndex].acceleration, Time.deltaTime * 5);
                    handling_Statbar.fillAmount = Mathf.Lerp(handling_Statbar.fillAmount, menuVehicles[playerVehicleIndex].handling, Time.deltaTime * 5);
                    braking_Statbar.fillAmount = Mathf.Lerp(braking_Statbar.fillAmount, menuVehicles[playerVehicleIndex].braking, Time.deltaTime * 5);
                }
                else
                {
                    topspeed_Statbar.fillAmount = Mathf.Lerp(topspeed_Statbar.fillAmount, menuVehicles[playerVehicleIndex].upgradeLevels[menuVehicles[playerVehicleIndex].upgradedLevel - 1].topSpeed, Time.deltaTime * 5);
                    acceleration_Statbar.fillAmount = Mathf.Lerp(acceleration_Statbar.fillAmount, menuVehicles[playerVehicleIndex].upgradeLevels[menuVehicles[playerVehicleIndex].upgradedLevel - 1].acceleration, Time.deltaTime * 5);
                    handling_Statbar.fillAmount = Mathf.Lerp(handling_Statbar.fillAmount, menuVehicles[playerVehicleIndex].upgradeLevels[menuVehicles[playerVehicleIndex].upgradedLevel - 1].handling, Time.deltaTime * 5);
                    braking_Statbar.fillAmount = Mathf.Lerp(braking_Statbar.fillAmount, menuVehicles[playerVehicleIndex].upgradeLevels[menuVehicles[playerVehicleIndex].upgradedLevel - 1].braking, Time.deltaTime * 5);
                }

                //Vehicle Upgradebars (show the stats of the next upgrade level)
                if (maxUpgradeLevel > menuVehicles[playerVehicleIndex].upgradedLevel)
                {
                    // Shows the next level as upgradedLevel + 1, so a car with 0 upgrades reads
                    // "Upgrade Level : 1" priced from upgradeLevels[0].
                    upgradeLevel.text = "Upgrade Level : " + (menuVehicles[playerVehicleIndex].upgradedLevel + 1);
                    // "N0" formats with no decimals and group separators in the current culture,
                    // so 15000 becomes "15,000" in en-US.
                    upgradePrice.text = "Price :" + (menuVehicles[playerVehicleIndex].upgradeLevels[menuVehicles[playerVehicleIndex].upgradedLevel].price).ToString("N0");

                    topspeed_Upgradebar.fillAmount = Mathf.Lerp(topspeed_Upgradebar.fillAmount, menuVehicles[playerVehicleIndex].upgradeLevels[menuVehicles[playerVehicleIndex].upgradedLevel].topSpeed, Time.deltaTime * 10);
                    acceleration_Upgradebar.fillAmount = Mathf.Lerp(acceleration_Upgradebar.fillAmount, menuVehicles[playerVehicleIndex].upgradeLevels[menuVehicles[playerVehicleIndex].upgradedLevel].acceleration, Time.deltaTime * 10);
                    handling_Upgradebar.fillAmount = Mathf.Lerp(handling_Upgradebar.fillAmount, menuVehicles[playerVehicleIndex].upgradeLevels[menuVehicles[playerVehicleIndex].upgradedLevel].handling, Time.deltaTime * 10);
                    braking_Upgradebar.fillAmount = Mathf.Lerp(braking_Upgradebar.fillAmount, menuVehicles[playerVehicleIndex].upgradeLevels[menuVehicles[playerVehicleIndex].upgradedLevel].braking, Time.deltaTime * 10);
                }
                else
                {
                    // At full upgrade the upgrade bars are not touched and keep their last values.
                    upgradeLevel.text = "Fully Upgraded!";
                    upgradePrice.text = "";
                }
                break;

            case MenuState.Settings:
                backButton.SetActive(true);
                homeImage.SetActive(false);

                // Volume is applied live while the slider moves. It is saved to PlayerPrefs only
                // when Back leaves Settings.
                if (soundVolumeSlider)
                    AudioListener.volume = soundVolumeSlider.value;
                // The two checks run every frame and keep the toggles mutually exclusive. If both
                // were on, the first check would switch tilt off, so touch wins.
                if(touchToggle.isOn){
                    tiltToggle.isOn = false;
                }
                if(tiltToggle.isOn){
                    touchToggle.isOn = false;
                }
                break;

            case MenuState.Championship:
                backButton.SetActive(true);
                homeImage.SetActive(false);

                // Reads the current story entry from StoryManager every frame. Only rewards[0] is
                // shown.
                descriptionText.text = StoryManager.instance.storyList[StoryManager.instance.actualStory].descriptionTrackText;
                nameLevel.text = StoryManager.instance.storyList[StoryManager.instance.actualStory].name;
                imageLevel.sprite = StoryManager.instance.storyList[StoryManager.instance.actualStory].imageLevel;
                rewardMoney.text = StoryManager.instance.storyList[StoryManager.instance.actualStory].rewards[0].currency.ToString();
                string car = StoryManager.instance.storyList[StoryManager.instance.actualStory].rewards[0].carUnlock;
                string track = StoryManager.instance.storyList[StoryManager.instance.actualStory].rewards[0].trackUnlock;
                rewardTrackAndCar.text = "";

                // A track or car reward is listed only when its name is non-empty and
                // PlayerData.CheckUnlock returns true for it. Otherwise the label stays empty.
                if (track != "" && car != "" && PlayerData.CheckUnlock(car) && PlayerData.CheckUnlock(track))
                {
                    rewardTrackAndCar.text = "new track" + " + " + "new car";
                }
                else if (track != "" && PlayerData.CheckUnlock(track))
                {
                    rewardTrackAndCar.text = "new track";
                }
                else if (car != "" && PlayerData.CheckUnlock(car))
                {
                    rewardTrackAndCar.text = "new car";
                }


                // StoryManager.ItIsOver chooses between the race button and the restart button.
                if (!StoryManager.instance.ItIsOver())
                {
                    raceChampionButton.SetActive(true);
                    restartButton.SetActive(false);
                }
                else
                {
                    raceChampionButton.SetActive(false);
                    restartButton.SetActive(true);
                }

                break;

            // Hides both championship buttons while resetPanel is shown.
            case MenuState.Reset:
                backButton.SetActive(true);
                homeImage.SetActive(false);
                raceChampionButton.SetActive(false);
                restartButton.SetActive(false);
                break;

        }
    }

    //MENU FUNCTIONS////////////////////

    public void ToGarage()
    {
        PlayButtonSFX();
        menuState = MenuState.Garage;
        UpdateUIPanels();
    }

    /// <summary>
    /// The navigation methods set menuState and then call UpdateUIPanels. This one clears
    /// storyEnabled so LoadTrack uses the selected track's own race type, while ToChampionship sets
    /// it so LoadTrack takes the track and type from the current story.
    /// </summary>
    public void ToTrackSelection()
    {
        PlayButtonSFX();
        menuState = MenuState.QuickRace;
		StoryManager.instance.storyEnabled = false;
        UpdateUIPanels();
    }

    public void ToChampionship()
    {
        PlayButtonSFX();
        menuState = MenuState.Championship;
		StoryManager.instance.storyEnabled = true;
        UpdateUIPanels();
    }

    public void ToReset()
    {
        PlayButtonSFX();
        menuState = MenuState.Reset;
        UpdateUIPanels();
    }

    public void ToSettings()
    {
        PlayButtonSFX();
        menuState = MenuState.Settings;
        UpdateUIPanels();
    }

    public void ToCustomization()
    {
        PlayButtonSFX();
        menuState = MenuState.Customization;
        UpdateUIPanels();
    }

    public void ToMenu()
    {
        PlayButtonSFX();
        menuState = MenuState.Menu;
        UpdateUIPanels();
    }

    //VEHICLE PURCHASE FUNCTIONS///////////////
    public void BuyVehicle()
    {
        // DeductCurrency reports whether the money sufficed. PlayerData.Unlock receives the car
        // name and 2, the bought code, and CheckUnlockState then rebuilds every car's unlocked and
        // bought flags from PlayerPrefs.
        if (PlayerData.DeductCurrency(PlayerData.currencyDict[CurrencyEnum.Money], menuVehicles[playerVehicleIndex].price))
        {
            PlayerData.Unlock(menuVehicles[playerVehicleIndex].name, 2);

            CheckUnlockState();

        }
        else
        {
			Debug.Log("You don't have enough currency to buy this vehicle!");
        }
    }

    /// <summary>
    /// Saves the index first, so the Garage case of Back reloads this same car before returning to
    /// Menu.
    /// </summary>
    public void SelectVehicle()
    {
        SaveVehicleIndex(playerVehicleIndex);
        Back();
    }

    //BUTTON FUNCTIONS/////
    public void Next()
    {
        PlayButtonSFX();
        switch (menuState)
        {
            // No clamp here; Update clamps the vehicle index before its next use.
            case MenuState.Garage:
                playerVehicleIndex++;
                break;

            // The track index is clamped at once because AddRaceType indexes raceTracks with it.
            // AddRaceType(0, false) applies the current raceIndex's type to the newly shown track,
            // so the chosen type carries over between tracks.
            case MenuState.QuickRace:
                trackIndex++;
                trackIndex = Mathf.Clamp(trackIndex, 0, raceTracks.Count - 1);
                AddRaceType(0, false);
                break;
        }
    }

    public void Prev()
    {
        PlayButtonSFX();
        switch (menuState)
        {
            case MenuState.Garage:
                playerVehicleIndex--;
                break;

            case MenuState.QuickRace:
                trackIndex--;
                trackIndex = Mathf.Clamp(trackIndex, 0, raceTracks.Count - 1);
                AddRaceType(0, false);
                break;
        }
    }

    /// <summary>
    /// Not clamped here. Update clamps laps on the next frame, so 1 + (-1) = 0 comes back to 1.
    /// </summary>
    public void AddLaps(int amount)
    {
        PlayButtonSFX();
        raceTracks[trackIndex].laps += amount;
    }

    /// <summary>
    /// Not clamped here. Update clamps the value to 0..maxOpponents on the next frame.
    /// </summary>
    public void AddOpponent(int amount)
    {
        PlayButtonSFX();
        raceTracks[trackIndex].opponents += amount;
    }

    /// <summary>
    /// Single-argument overload that UI buttons can bind to. It always plays the click sound.
    /// </summary>
    public void AddRaceType(int amount)
    {
        AddRaceType(amount, true);
    }

    public void AddRaceType(int amount, bool playSound)
    {
        if (playSound)
            PlayButtonSFX();

        // raceIndex is not clamped before the switch. Moving from 5 to 6 matches no case and
        // leaves the track's type unchanged, and Update clamps it back to 5 on the next frame.
        raceIndex += amount;

        switch (raceIndex)
        {
            case 1:
                raceTracks[trackIndex].raceType = RaceManager.RaceType.Circuit;
                break;

            case 2:
                raceTracks[trackIndex].raceType = RaceManager.RaceType.LapKnockout;
                break;

            case 3:
                raceTracks[trackIndex].raceType = RaceManager.RaceType.SpeedTrap;
                break;

            case 4:
                raceTracks[trackIndex].raceType = RaceManager.RaceType.Checkpoints;
                break;

            case 5:
                raceTracks[trackIndex].raceType = RaceManager.RaceType.Elimination;
                break;
        }
    }

    /// <summary>
    /// Only checks that energy is above 0. The unit is spent later, in LoadLevelAfterStory.
    /// </summary>
    public void CheckEnergy()
    {
        if (PlayerData.currencyDict[CurrencyEnum.Energy].currentValue > 0)
            LoadTrack();
        else
        {
			energyPanel.SetActive (true);
            Debug.Log("You don't have enough energy!");
        }
    }
		
	/// <summary>
	/// When PRO_VERSION is true, it is set to false only for the duration of the
	/// mostrar_video(false) call and then set back to true.
	/// </summary>
	public void ShowVideo(){
		if (Singletone<AdManager> .instance.PRO_VERSION) {
			Singletone<AdManager> .instance.PRO_VERSION = false;
			Singletone<AdManager> .instance.mostrar_video (false);
			Singletone<AdManager> .instance.PRO_VERSION = true;
		} else {
			Singletone<AdManager> .instance.mostrar_video (false);
		}
	}

	/// <summary>
	/// Handler for AdManager.OnVideoEnd. It grants 2 energy.
	/// </summary>
	public void AddEnergy(){
		AddEnergy (2);
	}

	/// <summary>
	/// Energy is added only when get_video_state reports Finished. The energy panel closes either
	/// way.
	/// </summary>
	public void AddEnergy(int value){
		if (Singletone<AdManager> .instance.get_video_state () == UnityEngine.Advertisements.ShowResult.Finished) {
			PlayerData.AddCurrency (CurrencyEnum.Energy, value);
		}
        energyPanel.SetActive(false);
	}

    public void LoadTrack()
    {
        // The state is set to Loading first so UpdateUIPanels shows the loading panel and picks a
        // rival before the race settings are written.
        menuState = MenuState.Loading;
		Singletone<AdManager> .instance.HideBanner ();
        UpdateUIPanels();

        PlayerPrefs.SetString("PlayerVehicle", menuVehicles[playerVehicleIndex].resourceName);

        // Quick race: the selected track's race type is used. A Checkpoints race is written with 0
        // opponents.
        if (!StoryManager.instance.storyEnabled)
        {
            PlayerPrefs.SetString("RaceType", raceTracks[trackIndex].raceType.ToString());

            //DISABLE OPPONENTS IF THE RACE IS A CHECKPOINT RACE
            if (raceTracks[trackIndex].raceType != RaceManager.RaceType.Checkpoints)
                PlayerPrefs.SetInt("Opponents", raceTracks[trackIndex].opponents);
            else
                PlayerPrefs.SetInt("Opponents", 0);
        }
        else
        {
            // Story race: trackIndex is replaced with the story's selectedTrack, so laps,
            // opponents and the loaded scene all come from that track while the race type comes
            // from the story.
            trackIndex = StoryManager.instance.storyList[StoryManager.instance.actualStory].selectedTrack;

            PlayerPrefs.SetString("RaceType", StoryManager.instance.storyList[StoryManager.instance.actualStory].raceType.ToString());

            if (StoryManager.instance.storyList[StoryManager.instance.actualStory].raceType != RaceManager.RaceType.Checkpoints)
                PlayerPrefs.SetInt("Opponents", raceTracks[trackIndex].opponents);
            else
                PlayerPrefs.SetInt("Opponents", 0);
        }

        // Laps come from whichever track trackIndex points at after the branch above.
        PlayerPrefs.SetInt("Laps", raceTracks[trackIndex].laps);
        StartCoroutine(LoadLevelWithBar());
    }

    /// <summary>
    /// Loads the scene asynchronously and animates the loading text until the load reaches its held
    /// point.
    /// </summary>
    IEnumerator LoadLevelWithBar()
    {
        async = SceneManager.LoadSceneAsync(raceTracks[trackIndex].sceneName);

        // With activation disallowed, Unity holds the load at progress 0.9 and does not activate
        // the scene until LoadLevelAfterStory sets allowSceneActivation to true.
        async.allowSceneActivation = false;

		loadingButton.SetActive (false);

        int counter = 0;

        // The threshold 0.89 is below the 0.9 hold, so the loop ends. The dots cycle ".", "..",
        // "..." every half second as counter goes 0, 1, 2 and wraps to 0.
        while (async.progress < 0.89)
        {
            switch (counter)
            {
                case 0:
                    LoadingText.text = "Loading.";
                    break;
                case 1:
                    LoadingText.text = "Loading..";
                    break;
                case 2:
                    LoadingText.text = "Loading...";
                    break;
            }

            counter++;

            if (counter > 2)
                counter = 0;

            yield return new WaitForSeconds(0.5f);
        }

        LoadingText.text = "";
		loadingButton.SetActive (true);
    }

    /// <summary>
    /// LoadTrack must have run first so that async is set. This call spends one energy and lets the
    /// held scene activate.
    /// </summary>
    public void LoadLevelAfterStory()
    {
        PlayerData.DeductCurrency(PlayerData.currencyDict[CurrencyEnum.Energy], 1);
        async.allowSceneActivation = true;
    }

    /// <summary>
    /// The argument is ignored: touch is forced on and tilt off. ToggleTilt does the reverse.
    /// </summary>
    public void ToggleTouch(bool b)
    {
        touchToggle.isOn = true;
        tiltToggle.isOn = false;
    }

    public void ToggleTilt(bool b)
    {
        tiltToggle.isOn = true;
        touchToggle.isOn = false;
    }

    /// <summary>
    /// Escape and SelectVehicle both route through here. States without a case, such as Menu and
    /// Loading, stay unchanged, and only the panels are reapplied.
    /// </summary>
    public void Back()
    {
        PlayButtonSFX();
        switch (menuState)
        {
            case MenuState.Garage:
                // Browsing is discarded: the car shown reverts to the saved index.
                playerVehicleIndex = LoadVehicleIndex();
                menuState = MenuState.Menu;
                break;

            case MenuState.Customization:
                menuState = MenuState.Garage;
                // Upgrade bars are zeroed so they grow from empty the next time Customization
                // opens.
                topspeed_Upgradebar.fillAmount = 0;
                acceleration_Upgradebar.fillAmount = 0;
                handling_Upgradebar.fillAmount = 0;
                braking_Upgradebar.fillAmount = 0;
                break;

            case MenuState.QuickRace:
                menuState = MenuState.Menu;
                break;

            case MenuState.Championship:
                menuState = MenuState.Menu;
                break;

            case MenuState.Reset:
                menuState = MenuState.Menu;
                break;

            // Name, volume, control type and auto-acceleration are written only when leaving
            // Settings this way.
            case MenuState.Settings:
                //SAVE ALL NECESSARY THINGS AND LOAD BACK TO MAIN MENU
                if (playerNameField)
                    PlayerPrefs.SetString("PlayerName", playerNameField.text);

                if (soundVolumeSlider)
                    PlayerPrefs.SetFloat("Sound", soundVolumeSlider.value);

                if (touchToggle.isOn)
                    PlayerPrefs.SetString("MobileControlType", "Touch");

                if (tiltToggle.isOn)
                    PlayerPrefs.SetString("MobileControlType", "Tilt");

				// Stored as the strings "True" and "False". LoadPreferenceValues compares against
				// "True", so an absent key reads as off.
				if (autoAcceleration.isOn)
					PlayerPrefs.SetString("AutoAcceleration"	, "True");
				else
					PlayerPrefs.SetString ("AutoAcceleration", "False");

                menuState = MenuState.Menu;

                break;
        }

        UpdateUIPanels();
    }

    /// <summary>
    /// Restores the inspector's unlock and purchase flags after PlayerData.ClearData. Upgrade
    /// levels and colours are reloaded through CheckUnlockState.
    /// </summary>
    public void ClearData()
    {
        PlayerData.ClearData();
        // The saved car is wiped too, so the car shown and raced goes back to the first one.
        playerVehicleIndex = LoadVehicleIndex();
        // CheckUnlockState writes these restored flags back into PlayerPrefs, since it raises
        // saved codes to match the flags.
        foreach (MenuVehicle menuVehicle in menuVehicles)
        {
            menuVehicle.unlocked = menuVehicle.inspectorUnlocked;
            menuVehicle.bought = menuVehicle.inspectorBought;
        }
        foreach (RaceTracks raceTrack in raceTracks)
            raceTrack.unlocked = raceTrack.inspectorUnlocked;
        CheckUnlockState();
    }

    //Upgrading to higher upgrade level
    public void UpgradeVehicle()
    {
        // Returns silently, without a sound, once the car is fully upgraded. maxUpgradeLevel is
        // the value last refreshed by the Customization view.
        if (maxUpgradeLevel <= menuVehicles[playerVehicleIndex].upgradedLevel)
            return;

        PlayButtonSFX();

        // The price is the next level's, upgradeLevels[upgradedLevel]. With 0 upgrades it charges
        // upgradeLevels[0].price and raises the level to 1.
        if (PlayerData.DeductCurrency(CurrencyEnum.Money, menuVehicles[playerVehicleIndex].upgradeLevels[menuVehicles[playerVehicleIndex].upgradedLevel].price))
        {
            menuVehicles[playerVehicleIndex].upgradedLevel++;
            // Saved under the key LoadVehicleUpgradeLevels reads, so the level survives a reload.
            PlayerPrefs.SetInt(menuVehicles[playerVehicleIndex].resourceName + "UpgradeLevel", menuVehicles[playerVehicleIndex].upgradedLevel);
        }
        else
            Debug.Log("You do not have enough currency to purcahse this upgrade!");
    }

    //Changing of player color
    public void ChangeVehicleColor(int colorIndex)
    {
        // An out-of-range colour index throws inside the try and is swallowed after the click
        // sound plays, so nothing is applied or saved.
        try
        {
            PlayButtonSFX();
            // Changes the texture on the car's bodyMaterial asset, so every renderer sharing that
            // material shows the new colour.
            menuVehicles[playerVehicleIndex].bodyMaterial.mainTexture = menuVehicles[playerVehicleIndex].vehicleColors[colorIndex];
            PlayerPrefs.SetInt("VehicleColor" + menuVehicles[playerVehicleIndex].resourceName, colorIndex);
        }
        catch
        { }
    }

    /// <summary>
    /// Resets the story in StoryManager, then Back moves from the Reset state to Menu.
    /// </summary>
    public void ResetStory()
    {
        StoryManager.instance.ResetStory();
        Back();
    }

    /// <summary>
    /// Skipped when no SoundManager instance exists, so the menu works without one.
    /// </summary>
    public void PlayButtonSFX()
    {
        if (SoundManager.instance)
            SoundManager.instance.PlaySound("Button", true);
    }

    void SaveVehicleIndex(int index)
    {
        PlayerPrefs.SetInt("PlayerVehicleIndex", index);
    }

    /// <summary>
    /// GetInt returns 0 when the key is absent, so a new or cleared save starts on the first car.
    /// </summary>
    int LoadVehicleIndex()
    {
		return PlayerPrefs.GetInt ("PlayerVehicleIndex");
    }

    /// <summary>
    /// An absent key gives 0, meaning base stats.
    /// </summary>
    void LoadVehicleUpgradeLevels()
    {
        for (int i = 0; i < menuVehicles.Count; i++)
            menuVehicles[i].upgradedLevel = PlayerPrefs.GetInt(menuVehicles[i].resourceName + "UpgradeLevel");
    }

    void LoadVehicleColors()
    {
        // Only cars with a saved colour are changed. The saved index must be within that car's
        // vehicleColors, because no check is made here.
        for (int i = 0; i < menuVehicles.Count; i++)
            if (PlayerPrefs.HasKey("VehicleColor" + menuVehicles[i].resourceName))
                menuVehicles[i].bodyMaterial.mainTexture = menuVehicles[i].vehicleColors[PlayerPrefs.GetInt("VehicleColor" + menuVehicles[i].resourceName)];
    }

    /// <summary>
    /// Restores the settings widgets from PlayerPrefs. Volume defaults to 1, and the control type
    /// defaults to Touch, which is written back immediately.
    /// </summary>
    void LoadPreferenceValues()
    {
        if (PlayerPrefs.HasKey("Sound"))
        {
            if (soundVolumeSlider)
                soundVolumeSlider.value = PlayerPrefs.GetFloat("Sound");
        }
        else
        {
            soundVolumeSlider.value = 1;
        }
        AudioListener.volume = soundVolumeSlider.value;

        if (PlayerPrefs.HasKey("PlayerName"))
            if (playerNameField)
                playerNameField.text = PlayerPrefs.GetString("PlayerName");

        // When no control type is saved, "Touch" is stored so Back and later loads find a value.
        if (!PlayerPrefs.HasKey("MobileControlType"))
        {
            PlayerPrefs.SetString("MobileControlType", "Touch");
            touchToggle.isOn = true;
            tiltToggle.isOn = false;
        }
        else
        {
            if (PlayerPrefs.GetString("MobileControlType") == "Touch")
            {
                touchToggle.isOn = true;
                tiltToggle.isOn = false;
            }
            if (PlayerPrefs.GetString("MobileControlType") == "Tilt")
            {
                touchToggle.isOn = false;
                tiltToggle.isOn = true;
            }
        }

		// GetString returns an empty string for a missing key, which is not "True", so
		// auto-acceleration starts off.
		autoAcceleration.isOn = 
			PlayerPrefs.GetString ("AutoAcceleration") == "True";
		
    }

    /// <summary>
    /// Runs in two passes per car. First the inspector flags can only raise the saved code (bought
    /// to 2, unlocked to 1 unless it is already 2). Then unlocked and bought are rebuilt from the
    /// saved code.
    /// </summary>
    void CheckUnlockState()
    {
        //Checks bought cars and unlocks already unlocked cars, lock all cars that are not being bought yet and unlocked yet.
        for (int i = 0; i < menuVehicles.Count; i++)
        {
            // A saved 2 survives even when the inspector only marks the car unlocked. Example:
            // unlocked true, saved 2 leaves the code at 2, so bought becomes true.
            if (menuVehicles[i].bought)
            {
                PlayerPrefs.SetInt(menuVehicles[i].name, 2);
            }
            else if (menuVehicles[i].unlocked && PlayerPrefs.GetInt(menuVehicles[i].name) != 2)
            {
                PlayerPrefs.SetInt(menuVehicles[i].name, 1);
            }

            // 0 or absent means locked, 1 means unlocked but not bought, and any other value
            // counts as bought.
            if (PlayerPrefs.GetInt(menuVehicles[i].name) == 0)
            {
                menuVehicles[i].unlocked = false;
                menuVehicles[i].bought = false;
            }
            else if (PlayerPrefs.GetInt(menuVehicles[i].name) == 1)
            {
                menuVehicles[i].unlocked = true;
                menuVehicles[i].bought = false;
            }
            else
            {
                menuVehicles[i].unlocked = true;
                menuVehicles[i].bought = true;
            }
        }

        for (int i = 0; i < raceTracks.Count; i++)
        {
            // An inspector-unlocked track writes 1. Nothing here ever lowers a track's saved
            // value.
            if (raceTracks[i].unlocked)
            {
                PlayerPrefs.SetInt(raceTracks[i].trackName, 1);
            }

            // Any nonzero saved value unlocks the track.
            if (PlayerPrefs.GetInt(raceTracks[i].trackName) == 0)
            {
                raceTracks[i].unlocked = false;
            }
            else
            {
                raceTracks[i].unlocked = true;
            }
        }

        // Upgrade levels and colours are loaded last, so Start, BuyVehicle and ClearData all get
        // them refreshed through this method.
        LoadVehicleUpgradeLevels();
        LoadVehicleColors();
    }
}
