/*
 * Drives the app's screen navigation and startup sequence from one persistent MonoBehaviour
 * reached through the static instance. Start registers the screen objects and renders the first
 * screens. It then starts locale, purchases, maintenance and version checks and cached user data
 * loading; when the network is reachable it also starts server sync, heart reset and Firebase
 * setup, which in turn starts AdMob. Navigation methods either call HideAllScreens and show one
 * screen in its place, or activate an overlay on top of what is showing. Screens with a back
 * action store their caller in a previousScreenOf field, which the matching OnBackFrom method
 * reactivates after hiding everything.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System;
using MyUtils;
using UnityEngine.EventSystems;
using DG.Tweening;
using Mgl;

public class GameControllerScript : MonoBehaviour
{
    public GameObject screenLoading;
    public GameObject screenNotification;
    public GameObject screenFullScreenImage;
    public GameObject screenConfirmation;
    public GameObject screenA1a;
    public GameObject screenA1;
    public GameObject screenA2;
    public GameObject screenA3;
    public GameObject screenA3a;
    public GameObject screenA4;
    public GameObject screenA5;
    public GameObject screenB1;
    public GameObject screenB1a;
    public GameObject screenB1b;
    public GameObject screenB1c;
    public GameObject screenB1d;
    public GameObject screenB1e1;
    public GameObject screenB1e2;
    public GameObject screenB1e3;
    public GameObject screenB1f;
    public GameObject screenB1g;
    public GameObject screenD1a;
    public GameObject screenD1b;
    public GameObject screenE1;
    public GameObject screenE2a;
    public GameObject screenE2b;
    public GameObject screenE2c;
    public GameObject screenF1;
    public GameObject screenF1a;
    public GameObject screenF2;

    public GameObject screenC1;
    public GameObject screenC2C3;
    public GameObject screenC4;
    public GameObject screenC5C6;
    public GameObject screenG;
    public GameObject screenEffect;

    public Camera mainCamera;

    /// <summary>
    /// Set in Awake; GameConfig and the Firebase callbacks navigate through it, so they depend on
    /// Awake having run.
    /// </summary>
    public static GameControllerScript instance;

    /// <summary>
    /// Filled in Start and walked by HideAllScreens. screenConfirmation and screenEffect are not
    /// added, so HideAllScreens never deactivates them.
    /// </summary>
    private List<GameObject> screens = new List<GameObject>();

    /// <summary>
    /// Return targets for screens with back actions. Each is set by the matching GoTo method and
    /// read by its OnBackFrom method; when one is null, the back action hides all screens and
    /// reactivates none.
    /// </summary>
    private GameObject previousScreenOfA4;
    private GameObject previousScreenOfF2;
    private GameObject previousScreenOfE2a;
    private GameObject previousScreenOfC4;
    private GameObject previousScreenOfC5C6;
    private GameObject previousScreenOfD1a;
    private GameObject previousScreenOfF1;

    /// <summary>
    /// Seconds the loading screen stays up in RenderUI; at 0 it is hidden as soon as the scheduled
    /// timer fires.
    /// </summary>
    private float delayTime = 0.0f;

    /// <summary>
    /// Persists across scene loads and stores the device identifier in Constants.UUID, which later
    /// keys the Firebase device node and the server data lookup.
    /// </summary>
    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(this.gameObject);

        Constants.UUID = SystemInfo.deviceUniqueIdentifier;
    }

    void Start()
    {
        screens.Add(this.screenLoading);
        screens.Add(this.screenNotification);
        screens.Add(this.screenFullScreenImage);
        screens.Add(this.screenA1a);
        screens.Add(this.screenA1);
        screens.Add(this.screenA2);
        screens.Add(this.screenA3);
        screens.Add(this.screenA3a);
        screens.Add(this.screenA4);
        screens.Add(this.screenA5);
        screens.Add(this.screenB1);
        screens.Add(this.screenB1a);
        screens.Add(this.screenB1b);
        screens.Add(this.screenB1c);
        screens.Add(this.screenB1d);
        screens.Add(this.screenB1e1);
        screens.Add(this.screenB1e2);
        screens.Add(this.screenB1e3);
        screens.Add(this.screenB1f);
        screens.Add(this.screenB1g);
        screens.Add(this.screenD1a);
        screens.Add(this.screenD1b);
        screens.Add(this.screenE1);
        screens.Add(this.screenE2a);
        screens.Add(this.screenE2b);
        screens.Add(this.screenE2c);
        screens.Add(this.screenF1);
        screens.Add(this.screenF1a);
        screens.Add(this.screenF2);
        screens.Add(this.screenC1);
        screens.Add(this.screenC2C3);
        screens.Add(this.screenC4);
        screens.Add(this.screenC5C6);
        screens.Add(this.screenG);

        // Order matters here. The screens list must be complete before RenderUI, and cached user
        // data is loaded before CheckNetwork starts the server sync. The maintenance and version
        // checks are asynchronous, so their screens can appear on top of whatever the rest of
        // Start has shown.
        RenderUI();
        SetLocale();
        this.InitIAP();
        this.CheckIsMaintain();
        this.CheckHaveNewVersion();
        UserData.instance.LoadUserData();
        Debug.Log("Load_Cache_UserData : " + UserData.instance.GetAsJson());
        this.CheckNetwork();
    }

    void Update()
    {
    }

    private void InitIAP()
    {
        Purchaser.instance.Start();
    }

    /// <summary>
    /// AdMob is initialized whatever the Firebase status is; the device record and cloud messaging
    /// are set up only when Firebase initialization completed.
    /// </summary>
    private void InitFirebase()
    {
        FirebaseManager.instance.Init((FirebaseQueryStatus status) => {
            if (status == FirebaseQueryStatus.Completed)
            {
                FirebaseOnEvent();
                SubscribeFirebaseCloudMessage();
            }
            InitAdMob();
        });
    }

    private void SubscribeFirebaseCloudMessage()
    {
        FirebaseCloudMessageManager.instance.Init();
        // Subscribes this device to the topic named all.
        FirebaseCloudMessageManager.instance.Subscribe("/topics/all");
    }

    private void CheckIsMaintain()
    {
        GameConfig.instance.CheckIsMaintain(this);
    }

    private void CheckHaveNewVersion()
    {
        GameConfig.instance.CompareVersion(this);
    }

    /// <summary>
    /// Asks the server for the current time through UserData and resets hearts with the returned
    /// date. On error a notification is shown and hearts are left unchanged. onDone runs in both
    /// cases, so callers can chain work on it without checking the result.
    /// </summary>
    public void ResetHeartWithTimeFromServer(Action onDone = null)
    {
        UserData.instance.ResetHeartWithTimeFromServer(this, (HttpError httpError, string date) =>
        {
            if (httpError == null)
            {
                UserData.instance.ResetHeart(date);
            }
            else
            {
                ShowNotificationScreen(MyI18n.instance.__(MyI18n.CANNOT_CONNECT_TO_SERVER));
            }

            // Call onDone anyway
            if (onDone != null)
            {
                onDone();
            }
        });
    }

    private void SetLocale()
    {
        I18n.SetLocale(I18n.JA);
    }

    private void InitAdMob()
    {
        FirebaseHelper.MyAd(this);
    }

    /// <summary>
    /// Without a network only a notification that cannot be closed is shown, and sync, heart reset,
    /// Firebase and AdMob are not started in this run.
    /// </summary>
    private void CheckNetwork()
    {
        if (!Utils.IsNetworkReachable())
        {
            ShowNotificationScreenWithoutClose(MyI18n.instance.__(MyI18n.NO_INTERNET_CONNECTION));
        }
        else
        {
            RenderB1BackgroundImages(null);
            CheckIsSynchronizedOnOtherDeviceOrFirstOpen();

            ResetHeartWithTimeFromServer();
            InitFirebase();
        }
    }

    /// <summary>
    /// Skipped for users who are not logged in. A null userData from the server means a first open
    /// or data moved to another device, and local data is wiped; otherwise local data is kept.
    /// Either way hearts are reset again, user data is reloaded and SetFirstOpened is called. All
    /// of this happens only after a successful response, so none of it runs when the request fails.
    /// </summary>
    private void CheckIsSynchronizedOnOtherDeviceOrFirstOpen()
    {
        if (!UserData.instance.IsLoggedIn()) { return; }

        UserData.instance.GetDataFromServer(Constants.UUID, this, (HttpError httpError, UserData userData) =>
        {
            if (httpError != null)
            {
                instance.ShowNotificationScreenWithoutClose(httpError.message);
            }
            else
            {
                Debug.Log("CheckIsSynchronizedOnOtherDeviceOrFirstOpen ->" + JsonUtility.ToJson(userData));

                // userData == null means the user is first time open app OR has been synchronized to other device
                if (userData == null)
                {
                    Debug.Log("First time open app OR Data is synchronized to other device");

                    // Clear user data forcibly
                    UserData.instance.ClearUserData();
                }
                else
                {
                    Debug.Log("Open app again OR Re-install app");

                    if (Utils.IsFirstOpen())
                    {
                        Debug.Log("Re-install app");
                    }
                    else
                    {
                        Debug.Log("Open app again");
                    }
                }

                ResetHeartWithTimeFromServer();

                UserData.instance.LoadUserData();

                // Things were done, set mark isFirstOpenApp to false
                Utils.SetFirstOpened();
            }
        });
    }

    /// <summary>
    /// Reads this device's node under DEVICES_PATH. When the node is absent (null or empty JSON), a
    /// FirebaseDataObject built with false is written first, and the listener is attached only
    /// after that write succeeds. A failed read or failed write attaches no listener.
    /// </summary>
    private void FirebaseOnEvent()
    {
        string path = FirebaseManager.DEVICES_PATH + "/" + Constants.UUID;

        FirebaseManager.instance.ReadOnce(path, (FirebaseQueryStatus firebaseQueryStatus, string json) => {
            if (firebaseQueryStatus == FirebaseQueryStatus.Faulted)
            {
                Debug.Log("ReadOnce Faulted");
            }
            else
            {
                Debug.Log("ReadOnce Completed: " + json);
                if (String.IsNullOrEmpty(json))
                {
                    FirebaseDataObject firebaseDataObject = new FirebaseDataObject(false);
                    string jsonData = JsonUtility.ToJson(firebaseDataObject);
                    FirebaseManager.instance.Save(path, jsonData, (FirebaseQueryStatus status) => {
                        if (status == FirebaseQueryStatus.Faulted)
                        {
                            Debug.Log("Save Faulted");
                        }
                        else
                        {
                            Debug.Log("Save Completed");
                            FirebaseSetOnEvent(path);
                        }
                    });
                }
                else
                {
                    FirebaseSetOnEvent(path);
                }
            }
        });
    }

    /// <summary>
    /// Attaches the ValueChanged listener for the device node. When the stored record has
    /// needCleanData set, local user data is wiped and reloaded, the user is sent to A1 with a
    /// notice, and the record is overwritten with a FirebaseDataObject built with false. That write
    /// raises another ValueChanged event on this path, so the handler runs again on the new record.
    /// </summary>
    private void FirebaseSetOnEvent(string path)
    {
        FirebaseManager.instance.OnValueChanged(path, (FirebaseQueryStatus firebaseQueryStatus, string json) => {
            if (firebaseQueryStatus == FirebaseQueryStatus.Faulted)
            {
                Debug.Log("FirebaseSetOnEvent Faulted");
            }
            else
            {
                Debug.Log("FirebaseSetOnEvent json: " + json);
                FirebaseDataObject firebaseDataObject = JsonUtility.FromJson<FirebaseDataObject>(json);
                if (firebaseDataObject.needCleanData)
                {
                    UserData.instance.ClearUserData();
                    UserData.instance.LoadUserData();
                    GameControllerScript.instance.GoToScreenA1();
                    GameControllerScript.instance.ShowNotificationScreen(MyI18n.instance.__(MyI18n.SYNCHRONIZED_TO_ORHER_DEVICE));

                    FirebaseDataObject cleanedDataObject = new FirebaseDataObject(false);
                    string jsonData = JsonUtility.ToJson(cleanedDataObject);
                    FirebaseManager.instance.Save(path, jsonData, (FirebaseQueryStatus status) => {
                        if (status == FirebaseQueryStatus.Faulted)
                        {
                            Debug.Log("FirebaseSetOnEvent save data Faulted");
                        }
                        else
                        {
                            Debug.Log("FirebaseSetOnEvent save data Completed");
                        }
                    });
                }
            }
        });
    }

    public void UnderDevelopment()
    {
        instance.ShowNotificationScreen(MyI18n.instance.__(MyI18n.IN_DEVELOPMENT));
    }

    /// <summary>
    /// Passes onDone straight through; CheckNetwork passes null, so nothing runs after the
    /// backgrounds render.
    /// </summary>
    private void RenderB1BackgroundImages(Action onDone)
    {
        CharactersScrollViewScript.instance.RenderBackgroundImages(onDone);
    }

    private void ActiveInitScreen()
    {
        screenB1.SetActive(true);
    }

    /// <summary>
    /// A1 is activated first and the loading screen is shown over it, while B1 is activated
    /// underneath so it can build before it is revealed. Sound resources load before the timer that
    /// hides the loading screen is scheduled.
    /// </summary>
    private void RenderUI()
    {
        GoToScreenA1();

        ShowLoadingScreen();

        // Render in background
        ActiveInitScreen();

        SoundResource.LoadSoundResources();
        Timer.Schedule(this, this.delayTime, delegate ()
        {
            HideLoadingScreen();
        });
    }

    /// <summary>
    /// Deactivates only the screens registered in Start.
    /// </summary>
    private void HideAllScreens()
    {
        foreach (GameObject screen in screens)
        {
            screen.SetActive(false);
        }
    }

    public void ShowLoadingScreen()
    {
        screenLoading.GetComponent<ScreenLoadingScript>().Show();
    }

    public void HideLoadingScreen()
    {
        screenLoading.GetComponent<ScreenLoadingScript>().Hide();
    }

    public void ShowNotificationScreen(string message)
    {
        screenNotification.GetComponent<ScreenNotificationScript>().Show(message);
    }

    public void ShowNotificationScreenWithoutClose(string message)
    {
        screenNotification.GetComponent<ScreenNotificationScript>().ShowWithoutClose(message);
    }

    public void HideNotificationScreen()
    {
        screenNotification.GetComponent<ScreenNotificationScript>().Hide();
    }

    /// <summary>
    /// Activates A1 without hiding any other screen, and hides the ad banner first.
    /// </summary>
    public void GoToScreenA1()
    {
        AdmobController.instance.HideBanner();
        screenA1.SetActive(true);
    }

    /// <summary>
    /// Called by the version check; nothing is hidden, so A1a appears over the current screen.
    /// </summary>
    public void GoToScreenA1a()
    {
        screenA1a.SetActive(true);
    }

    public void GoToScreenA2()
    {
        HideAllScreens();
        screenA2.GetComponent<ScreenA2Script>().Show();
    }

    public void GoToScreenA3()
    {
        HideAllScreens();
        screenA3.GetComponent<ScreenA3Script>().Show();
    }

    /// <summary>
    /// A3a receives the id and password text before any screen is hidden. It is then shown over A1,
    /// the only other screen that is reactivated.
    /// </summary>
    public void GoToScreenA3a(string idText, string passwordText)
    {
        this.screenA3a.GetComponent<ScreenA3aScript>().RenderUI(idText, passwordText);
        HideAllScreens();
        screenA1.SetActive(true);
        this.screenA3a.GetComponent<ScreenA3aScript>().Show();
    }

    public void CloseScreenA3()
    {
        this.screenA3a.GetComponent<ScreenA3aScript>().Hide();
    }

    /// <summary>
    /// Stores the caller so OnBackFromScreenA4 can return to it; A4 is switched on directly instead
    /// of through a screen script's Show.
    /// </summary>
    public void GoToScreenA4(GameObject previousScreenOfA4)
    {
        this.previousScreenOfA4 = previousScreenOfA4;

        HideAllScreens();
        screenA4.SetActive(true);
    }

    public void GoToScreenA5()
    {
        HideAllScreens();
        screenA5.GetComponent<ScreenA5Script>().Show();
    }

    /// <summary>
    /// Returns to whichever screen opened A4; when no caller was stored, all screens stay hidden.
    /// </summary>
    public void OnBackFromScreenA4()
    {
        HideAllScreens();
        if (previousScreenOfA4 != null)
        {
            previousScreenOfA4.SetActive(true);
        }
    }

    public void GoToScreenB1()
    {
        HideAllScreens();
        screenB1.GetComponent<ScreenB1Script>().Show();
    }

    /// <summary>
    /// B1a through B1g are shown over the current screen without hiding anything, and their
    /// callbacks are handed unchanged to the screen scripts.
    /// </summary>
    public void GoToScreenB1a(Action onCloseCallback = null, Action onOkCallback = null)
    {
        screenB1a.GetComponent<ScreenB1aScript>().Show(onCloseCallback, onOkCallback);
    }

    public void GoToScreenB1b(GameObject previousScreen, Action onCloseCallback = null)
    {
        screenB1b.GetComponent<ScreenB1bScript>().Show(previousScreen, onCloseCallback);
    }

    public void GoToScreenB1c(int requiredHeart, GameObject previousScreen, Action onCloseCallback = null, Action onRecoveredHeartCallback = null)
    {
        screenB1c.GetComponent<ScreenB1cScript>().Show(requiredHeart, previousScreen, onCloseCallback, onRecoveredHeartCallback);
    }

    public void GoToScreenB1d()
    {
        screenB1d.GetComponent<ScreenB1dScript>().Show();
    }

    public void GoToScreenB1e1(Message message, Action<string> OnClose)
    {
        screenB1e1.GetComponent<ScreenB1e1Script>().Show(message, OnClose);
    }

    public void GoToScreenB1e2(Message message, Action<string> OnClose)
    {
        screenB1e2.GetComponent<ScreenB1e2Script>().Show(message, OnClose);
    }

    public void GoToScreenB1e3(string message)
    {
        screenB1e3.GetComponent<ScreenB1e3Script>().Show(message);
    }

    public void GoToScreenB1f()
    {
        screenB1f.GetComponent<ScreenB1fScript>().Show();
    }

    public void GoToScreenB1g(Action<bool> callback)
    {
        screenB1g.GetComponent<ScreenB1gScript>().Show(callback);
    }

    // Go to anywhere within Story Playing
    public void GoToScreenD1a(Story story, GameObject previousScreenOfD1a = null)
    {
        // The stored return target changes only when a caller is passed, so calls made while
        // already inside a story keep the original target. The target is updated even when story
        // is null and the screens stay as they are. Show receives the parameter, which may be
        // null, not the stored field.
        if (previousScreenOfD1a != null) {
            this.previousScreenOfD1a = previousScreenOfD1a;
        }
        if (story == null)
        {
            ShowNotificationScreen(MyI18n.instance.__(MyI18n.STORY_DATA_IS_NULL));
            return;
        }
        HideAllScreens();
        screenD1a.GetComponent<ScreenD1aScript>().Show(story, previousScreenOfD1a);
    }

    /// <summary>
    /// C2C3 and C5C6 are only reactivated. Any other caller with a ScreenBaseScript has Show called
    /// on it before activation; for example, a B1 caller is shown through its script, while C2C3 is
    /// just switched back on.
    /// </summary>
    public void OnBackFromScreenD1a()
    {
        HideAllScreens();
        if (previousScreenOfD1a != null)
        {
            ScreenBaseScript screenBase = previousScreenOfD1a.GetComponent<ScreenBaseScript>();
            if (screenBase != null && !Utils.IsEqualInstance(previousScreenOfD1a, this.screenC2C3) && !Utils.IsEqualInstance(previousScreenOfD1a, this.screenC5C6))
            {
                screenBase.Show();
            }
            previousScreenOfD1a.SetActive(true);
        }
    }

    /// <summary>
    /// D1b is shown over the story screen without hiding it, and the int callback is passed through
    /// to ScreenD1bScript.
    /// </summary>
    public void GoToScreenD1b(List<Choice> choices, Action<int> callback)
    {
        screenD1b.GetComponent<ScreenD1bScript>().Show(choices, callback);
    }

    public void GoToScreenE1()
    {
        HideAllScreens();
        screenE1.GetComponent<ScreenE1Script>().Show();
    }

    public void GoToScreenE2a(GameObject previousScreenOfE2a, string sideStoryId)
    {
        this.previousScreenOfE2a = previousScreenOfE2a;
        HideAllScreens();
        screenE2a.GetComponent<ScreenE2aScript>().Show(sideStoryId);
    }

    /// <summary>
    /// After the caller is reactivated, E1's purchased side stories are refreshed only when E1 was
    /// the caller.
    /// </summary>
    public void OnBackFromScreenE2a()
    {
        HideAllScreens();
        if (this.previousScreenOfE2a != null)
        {
            this.previousScreenOfE2a.SetActive(true);
        }

        // Reset pseudo "refresh" equivalent
        if (Utils.IsEqualInstance(this.previousScreenOfE2a, this.screenE1))
        {
            this.screenE1.GetComponent<ScreenE1Script>().RefreshPurchasedSideStories();
        }
    }

    /// <summary>
    /// E2b is switched on directly, with no screen script Show call.
    /// </summary>
    public void GoToScreenE2b()
    {
        HideAllScreens();
        screenE2b.SetActive(true);
    }

    /// <summary>
    /// E2c overlays the current screen, and its bool callback goes straight to the screen script.
    /// </summary>
    public void GoToScreenE2c(Action<bool> callback)
    {
        screenE2c.GetComponent<ScreenE2cScript>().Show(callback);
    }

    /// <summary>
    /// F1 and F2 follow the same pattern as A4: the caller is stored here and restored by the
    /// matching OnBackFrom method.
    /// </summary>
    public void GoToScreenF1(GameObject previousScreenOfF1)
    {
        this.previousScreenOfF1 = previousScreenOfF1;

        HideAllScreens();
        screenF1.GetComponent<ScreenF1Script>().Show();
    }

    public void OnBackFromScreenF1()
    {
        HideAllScreens();
        if (this.previousScreenOfF1 != null)
        {
            this.previousScreenOfF1.SetActive(true);
        }
    }

    public void GoToScreenF1a()
    {
        screenF1a.GetComponent<ScreenF1aScript>().Show();
    }

    public void GoToScreenF2(GameObject previousScreenOfF2)
    {
        this.previousScreenOfF2 = previousScreenOfF2;
        HideAllScreens();
        screenF2.GetComponent<ScreenF2Script>().Show();
    }

    public void OnBackFromScreenF2()
    {
        HideAllScreens();
        if (this.previousScreenOfF2 != null)
        {
            this.previousScreenOfF2.SetActive(true);
        }
    }

    /// <summary>
    /// Opened by the maintenance check over the current screen; no screen is hidden.
    /// </summary>
    public void GoToScreenG()
    {
        this.screenG.SetActive(true);
    }

    public void GoToScreenC1()
    {
        HideAllScreens();
        this.screenC1.GetComponent<ScreenC1Script>().Show();
    }

    public void GoToScreenC2C3()
    {
        HideAllScreens();
        this.screenC2C3.GetComponent<ScreenC2C3Script>().Show();
    }

    /// <summary>
    /// Records the caller for OnBackFromScreenC4 before switching screens.
    /// </summary>
    public void GoToScreenC4(GameObject previousScreenOfC4)
    {
        this.previousScreenOfC4 = previousScreenOfC4;
        HideAllScreens();
        this.screenC4.GetComponent<ScreenC4Script>().Show();
    }

    /// <summary>
    /// Any caller with a ScreenBaseScript is shown through it and then activated. When the caller
    /// is B1, matched by instance ID, B1 also redisplays its messages.
    /// </summary>
    public void OnBackFromScreenC4()
    {
        HideAllScreens();
        if (this.previousScreenOfC4 != null)
        {
            ScreenBaseScript screenBase = this.previousScreenOfC4.GetComponent<ScreenBaseScript>();
            if (screenBase != null)
            {
                screenBase.Show();
            }
            this.previousScreenOfC4.SetActive(true);
        }

        if (this.previousScreenOfC4 != null && this.previousScreenOfC4.GetInstanceID() == this.screenB1.GetInstanceID())
        {
            screenB1.GetComponent<ScreenB1Script>().ShowMessages();
        }
    }

    public void OnBackFromScreenC5C6()
    {
        HideAllScreens();
        if (this.previousScreenOfC5C6 != null)
        {
            this.previousScreenOfC5C6.SetActive(true);
        }
    }

    /// <summary>
    /// Stores the caller for OnBackFromScreenC5C6 and passes the banner image and side story to the
    /// screen script.
    /// </summary>
    public void GoToScreenC5C6(GameObject previousScreenOfC5C6, UnityEngine.UI.Image bannerImage, SideStory sideStory)
    {
        this.previousScreenOfC5C6 = previousScreenOfC5C6;
        HideAllScreens();
        this.screenC5C6.GetComponent<ScreenC5C6Script>().Show(bannerImage, sideStory);
    }

    /// <summary>
    /// The three overloads show a full-screen image from a URL, a UI Image or a Texture; none of
    /// them hides the current screen.
    /// </summary>
    public void GoToScreenFullScreenImage(string imageUrl)
    {
        this.screenFullScreenImage.GetComponent<ScreenFullScreenImageScript>().Show(imageUrl);
    }

    public void GoToScreenFullScreenImage(UnityEngine.UI.Image image)
    {
        this.screenFullScreenImage.GetComponent<ScreenFullScreenImageScript>().Show(image);
    }

    public void GoToScreenFullScreenImage(Texture texture)
    {
        this.screenFullScreenImage.GetComponent<ScreenFullScreenImageScript>().Show(texture);
    }

    /// <summary>
    /// The callback receives a bool from the confirmation screen. screenConfirmation is not in the
    /// screens list, so HideAllScreens leaves it as it is.
    /// </summary>
    public void GoToScreenConfirmation(string title, string content, Action<bool> callback)
    {
        this.screenConfirmation.GetComponent<ScreenConfirmationScript>().Show(title, content, callback);
    }
}
