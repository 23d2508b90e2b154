/*
 * Manages the UI windows as a stack. Screens are instantiated once per EScreenType from the
 * prefabs in screensSettings, parented under screensRoot and cached. ShowScreen hides the current
 * top and pushes the new screen, and GoBack pops it and re-shows the one below. The gameplay HUD
 * and the waiting screen are created separately under their own roots and never enter the stack.
 * Awake makes the first instance the static Instance and subscribes to GameManager state changes:
 * leaving a state clears screens, and entering one shows the main menu, the finish screens or the
 * HUD. The static methods do nothing while no instance exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// Unity stores serialized enum fields such as WindowUI.screenType by number, so inserting or
/// reordering members changes what stored values mean; new members belong at the end.
/// </summary>
[System.Serializable]
public enum EScreenType : uint
{
    MainMenuScreen = 0,
    LeaderBoard,
    GameOverScreen,
    GamePlayHUD,
    LevelFinishedScreen,
    SettingsScreen,
    SecondChanceScreen,
    VipScreen,
    VipReminderScreen,
    OutOfEnergyScreen,
    WheelOfFortuneScreen,
    GiftScreen,
    WaitingScreen,
    InAppInfoScreen,
    ShopScreen,
    GdprScreen
}

public class UIManager : MonoBehaviour
{
    /// <summary>
    /// Set only by the first UIManager's Awake; later instances leave it unchanged and do not
    /// subscribe to anything.
    /// </summary>
    private static UIManager instance = null;

    /// <summary>
    /// Holds one cached instance per screen type, created on first show and never destroyed, so a
    /// screen keeps its state between shows.
    /// </summary>
    private Dictionary<EScreenType, WindowUI> instantiatedScreens = new Dictionary<EScreenType, WindowUI>();
    /// <summary>
    /// Lists shown screens in order, with the last one on top; a screen shown twice appears twice.
    /// </summary>
    private List<WindowUI> screenStack = new List<WindowUI>();

    [SerializeField]
    private GameObject screensRoot;

    [SerializeField]
    private GameObject hudRoot;

    [SerializeField]
    private GameObject waitingRoot;

    [SerializeField]
    private ScreensSettings screensSettings;

    [SerializeField]
    private GamePlayControl gamePlay;

    [SerializeField]
    private GameManager gameManager;

    [Inject]
    private LevelProgressControl progressControl;

    private GamePlayUI gamePlayHUD;
    private WindowUI currentScreen;

    private WindowUI waitingScreen;

    /// <summary>
    /// Holds height divided by width; 1.33 is used until Awake measures the screen.
    /// </summary>
    private float currentAspectRatio = 1.33f;

    public static UIManager Instance
    {
        get
        {
            return instance;
        }
    }

    public LevelProgressControl ProgressControl
    {
        get
        {
            return progressControl;
        }
    }

    public GamePlayControl GamePlay
    {
        get
        {
            return gamePlay;
        }
    }

    public WindowUI TopScreen
    {
        get
        {
            return screenStack.Count > 0 ? screenStack[screenStack.Count - 1] : null;
        }
    }

    public GamePlayUI GamePlayHUD
    {
        get
        {
            return gamePlayHUD;
        }
    }

    public GameObject ScreensRoot
    {
        get
        {
            return screensRoot;
        }
    }

    // Properties ------------------------------------------------
    public float CurrentAspectRatio
    {
        get
        {
            return currentAspectRatio;
        }
    }

    public bool IsNarrowScreen
    {
        get
        {
            // For example, a 1080 by 1920 portrait screen gives 1920/1080 = 1.78, which is then
            // compared with the limit.
            return currentAspectRatio > Constants.SCREEN_ASPECT_RATIO_LIMIT;
        }
    }

    private void Awake()
    {
        if (Instance == null)
        {
            instance = this;
            gameManager.StateChangeAsObservable().Subscribe(OnGameControlStateChange);
            gamePlay.StateChangeAsObservable().Subscribe(OnGamePlayStateChange);

            Debug.LogFormat(Screen.currentResolution.ToString());
            Debug.LogFormat(Screen.width.ToString() + "   " + Screen.height.ToString());

            currentAspectRatio = (float)Screen.height / Screen.width;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    public static void ShowWaitingScreen()
    {
        if (Instance != null)
        {
            // The waiting screen is created once under waitingRoot and kept out of both the stack
            // and the cache, so GoBack and HideAllScreens never touch it.
            if (Instance.waitingScreen == null)
            {
                ScreenData prefData = Instance.screensSettings.screensPrefabs.Find(x => x.screenType == EScreenType.WaitingScreen);
                // If there is no WaitingScreen prefab entry, nothing is shown.
                if (prefData != null && prefData.screenPrefab != null)
                {
                    var instance = GameObject.Instantiate(prefData.screenPrefab, Instance.waitingRoot.transform);
                    var newScreen = instance.GetComponent<WindowUI>();
                    newScreen.transform.SetParent(Instance.waitingRoot.transform);

                    Instance.waitingScreen = newScreen;
                }
            }

            if (Instance.waitingScreen != null)
            {
                Instance.waitingScreen.Show();
            }
        }
    }

    public static void HideWaitingScreen()
    {
        if (Instance != null && Instance.waitingScreen != null)
        {
            Instance.waitingScreen.Hide();
        }
    }

    public static WindowUI ShowScreen(EScreenType screenType)
    {
        if (Instance != null)
        {
            WindowUI screen = null;

            if (Instance.instantiatedScreens.ContainsKey(screenType))
            {
                screen = Instance.instantiatedScreens[screenType];
            }
            else
            {
                // CreateScreen returns null when no prefab is configured; in that case nothing is
                // hidden or pushed, and null is returned.
                screen = Instance.CreateScreen(screenType);
            }

            if (screen != null)
            {
                if (Instance.TopScreen != null)
                {
                    // Hiding the covered screen first leaves only the new screen visible among the
                    // stacked screens.
                    Instance.TopScreen.Hide();
                }

                Instance.screenStack.Add(screen);
                screen.Show();

                return screen;
            }
        }

        return null;
    }

    public static void HideScreen(EScreenType screenType)
    {
        if (Instance != null)
        {
            // Find takes the lowest matching entry. Removing it does not re-show the screen
            // beneath, so removing the top leaves the new top hidden.
            var screen = Instance.screenStack.Find(x => x.ScreenType == screenType);

            if (screen != null)
            {
                screen.Hide();
                Instance.screenStack.Remove(screen);
            }
        }
    }

    public static void GoBack()
    {
        if (Instance != null && Instance.screenStack.Count > 0)
        {
            // Pops the top, then shows whatever is now on top; popping the last screen leaves
            // nothing shown.
            if (Instance.TopScreen != null)
            {
                Instance.TopScreen.Hide();
                Instance.screenStack.RemoveAt(Instance.screenStack.Count - 1);
            }

            if (Instance.TopScreen != null)
            {
                Instance.TopScreen.Show();
            }
        }
    }

    public static void HideAllScreens()
    {
        if (Instance != null && Instance.screenStack.Count > 0)
        {
            // Only the top is hidden, because ShowScreen already hid each screen below when it was
            // covered.
            if (Instance.TopScreen != null)
            {
                Instance.TopScreen.Hide();
            }

            EmptyStack();
        }
    }

    /// <summary>
    /// Clears the stack without hiding anything, so screens that are shown stay visible.
    /// </summary>
    public static void EmptyStack()
    {
        if (Instance != null)
        {
            Instance.screenStack.Clear();
        }
    }

    private void ForceHideAll()
    {
        if (gamePlayHUD != null)
        {
            gamePlayHUD.ForceHide();
        }

        if (instantiatedScreens.ContainsKey(EScreenType.GameOverScreen))
        {
            instantiatedScreens[EScreenType.GameOverScreen].ForceHide();
        }
    }

    public void LevelFinishShow()
    {
        // A lost level shows the revive offer when GameManager reports that one is needed, and
        // otherwise shows game over at once.
        if (!gamePlay.IsWon)
        {
            if (gameManager.NeedRevive)
            {
                ShowScreen(EScreenType.SecondChanceScreen);
            }
            else
            {
                ShowScreen(EScreenType.GameOverScreen);
            }
        }
        else
        {
            StartCoroutine(ShowDelayedGameOver());
        }
    }

    private IEnumerator ShowDelayedGameOver()
    {
        // The half-second delay comes before the reward, and IsWon is checked again after it
        // before any gems are added.
        yield return new WaitForSeconds(0.5f);

        if (gamePlay.IsWon)
        {
            GameData.Instance.AddGems(GameManager.Instance.GemsReward);
        }

        ShowScreen(EScreenType.GameOverScreen);
    }

    public void GamePlayHUDShow()
    {
        if (gamePlayHUD == null)
        {
            gamePlayHUD = CreateHUD();
        }

        gamePlayHUD.Show();
    }

    public void GamePlayHUDHide()
    {
        if (gamePlayHUD != null)
        {
            gamePlayHUD.Hide();
        }
    }

    void OnGameControlStateChange(GameManager.StateChange status)
    {
        Debug.Log("[UIM] GameControl listen change: " + status.newState + " old:" + status.oldState);
        // Leaving a state is handled before entering the new one, so HideAllScreens cannot clear a
        // screen the second switch just showed. For example, going from MainMenu to GamePlay
        // clears the menu stack and then shows the HUD.
        switch (status.oldState)
        {
            case GameManager.State.MainMenu:
                HideAllScreens();
                break;
            case GameManager.State.GameFinish:
                GamePlayHUDHide();
                HideAllScreens();
                break;
            // Leaving GamePlay keeps the HUD visible under the finish screens; the HUD is hidden
            // only when GameFinish is left.
            case GameManager.State.GamePlay:
                break;
        }

        switch (status.newState)
        {
            case GameManager.State.MainMenu:
                UIManager.ShowScreen(EScreenType.MainMenuScreen);
                break;
            case GameManager.State.GameFinish:
                LevelFinishShow();
                break;
            case GameManager.State.GamePlay:
                GamePlayHUDShow();
                break;
        }
    }

    void OnGamePlayStateChange(GamePlayControl.StateChange newState)
    {

    }

    WindowUI CreateScreen(EScreenType screenType)
    {
        // Returns null if the type is already cached; ShowScreen reads the cache before calling
        // this.
        if (!instantiatedScreens.ContainsKey(screenType))
        {
            ScreenData prefData = screensSettings.screensPrefabs.Find(x => x.screenType == screenType);

            if (prefData != null && prefData.screenPrefab != null)
            {
                var instance = GameObject.Instantiate(prefData.screenPrefab, screensRoot.transform);
                var newScreen = instance.GetComponent<WindowUI>();
                newScreen.transform.SetParent(screensRoot.transform);
                // Caching the screen here is what lets later ShowScreen calls reuse the instance.
                instantiatedScreens.Add(screenType, newScreen);

                return newScreen;
            }
        }

        return null;
    }

    GamePlayUI CreateHUD()
    {
        // The HUD is created once under hudRoot; this returns null when the HUD already exists or
        // no prefab is set.
        if (gamePlayHUD == null && screensSettings.hudPrefab != null)
        {
            GameObject gameObj = Instantiate(screensSettings.hudPrefab, hudRoot.transform);

            if (gameObj != null)
            {
                GamePlayUI hud = gameObj.GetComponent<GamePlayUI>();
                gameObj.transform.SetParent(hudRoot.transform);
                this.gamePlayHUD = hud;

                return gamePlayHUD;
            }
        }

        return null;
    }
}
