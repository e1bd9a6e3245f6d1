/*
 * Runs the home screen. Start adjusts the layout, lists events, loads the kibidango animation
 * frames and fits the background. Each Show reloads hearts and the sound button, loads the main
 * story once, then fetches the message list, and loops the animation. Reading a main story goes
 * OnMainStoryClick → GetRequiredHeart → ReadStory or AskForHeart → GetStoryData →
 * GetStoryResources → GoToScreenD1a, where the heart is spent and the saved position moves on;
 * side stories and prologues enter at GetStoryResources with no cost. Shared state lives in the
 * UserData and GameState singletons, and GameState.mainStory must be loaded for the cached story
 * path and the heart label.
 */
using Firebase.Messaging;
using MyUtils;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Linq;
using System;
using System.Collections.Generic;

public class ScreenB1Script : ScreenBaseScript
{
    public Image backgroundImage;
    public AspectRatioFitter backgroundImageAspectRatioFitter;
    public GameObject top;
    public GameObject bottom;
    public GameObject center;
    public GameObject eventsContainer;
    public GameObject charactersScrollContent;
    public Text heartRequiredText;
    public Text badgeKibidangoText;
    public Button storySoundButton;
    public Button soundButton;        
    private RenderTexture renderTexture;

    public GameObject kibdangoImages;
    /// <summary>
    /// Taken from kibdangoImages in PrepareKibidangoTextures; RenderKibidangoImage writes each
    /// frame into it.
    /// </summary>
    private RawImage kibdangoRawImage;
    /// <summary>
    /// Animation frames in asset-name order; stays empty until PrepareKibidangoTextures runs.
    /// </summary>
    private List<Texture2D> kibidangoTextures = new List<Texture2D>();

    /// <summary>
    /// Cost of a voiced story or an ending story; ordinary main stories cost MIN_HEART_REQUIRED.
    /// </summary>
    public const int MAX_HEART_REQUIRED = 5;
    public const int MIN_HEART_REQUIRED = 1;
    /// <summary>
    /// Heart count requested before an ending story, which equals MAX_HEART_REQUIRED when an ending
    /// is not yet free.
    /// </summary>
    private const int MAX_HEART = 5;
    /// <summary>
    /// Cost of a free read: replays, finished endings, side stories and prologues.
    /// </summary>
    private const int NOT_REQUIRED_HEART = 0;

    void Start()
    {
        RenderUIOnIPX();
        EventsScrollViewScript.instance.ShowEvents();
        PrepareKibidangoTextures();
        RenderBackgroundImage();
    }


    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnBack();
        }
    }

    /// <summary>
    /// OnEnable runs on every activation, including the SetActive(true) in Show, so the badge,
    /// heart label and cached messages refresh on each visit.
    /// </summary>
    void OnEnable()
    {
        RenderCurrentKibidango();
        RenderHeartRequired();
        ShowMessages();
    }

    private void RenderBackgroundImage()
    {
        // The fitter ratio is the sprite's width over height; a 1080×1920 sprite gives 0.5625, and
        // the aspect mode below decides which side of the rect follows it.
        backgroundImageAspectRatioFitter.aspectRatio = backgroundImage.sprite.rect.width / backgroundImage.sprite.rect.height;
        if (Utils.Is0403ScreenRatio())
        {
            backgroundImageAspectRatioFitter.aspectMode = AspectRatioFitter.AspectMode.WidthControlsHeight;
        }
        else
        {
            backgroundImageAspectRatioFitter.aspectMode = AspectRatioFitter.AspectMode.HeightControlsWidth;
        }
    }

    private void PrepareKibidangoTextures()
    {
        this.kibdangoRawImage = kibdangoImages.gameObject.GetComponent<RawImage>();
        // Every Texture2D under Resources/Images/kibidangos becomes one frame.
        Texture2D[] textures = Resources.LoadAll<Texture2D>("Images/kibidangos");
        kibidangoTextures = new List<Texture2D>(textures);
        // Sorted by name so frames play in a fixed order; the default string order puts "k10"
        // before "k2", so frame names need the same digit count.
        kibidangoTextures = kibidangoTextures.OrderBy(p => p.name).ToList();
    }

    /// <summary>
    /// Shows one frame every 0.025 s and, after the last one, waits an extra 1.35 s before starting
    /// over. With 3 frames: frame 0, wait; frame 1, wait; frame 2, index wraps to 0, wait 1.35 +
    /// 0.025 s. With no frames the loop only waits and never touches the image.
    /// </summary>
    private IEnumerator RenderKibidangoImage()
    {

        Debug.Log("RenderKibidangoImage : " + kibidangoTextures.Count);

        var index = 0;
        while (true)
        {
            // Guards the indexer when the list is empty, since the index is then never in range.
            if (index < kibidangoTextures.Count)
            {
                this.kibdangoRawImage.texture = kibidangoTextures[index];
            }
            index++;
            if (index >= kibidangoTextures.Count)
            {
                index = 0;
                yield return new WaitForSeconds(1.35f);
            }
            yield return new WaitForSeconds(0.025f);
        }
    }

    public void RenderCurrentKibidango()
    {
        this.badgeKibidangoText.text = UserData.instance.kibidango + string.Empty;
    }

    /// <summary>
    /// base.Show starts the white-out effect, and the activation below fires OnEnable.
    /// </summary>
    public override void Show()
    {
        base.Show();
        ReloadUI();
        this.gameObject.SetActive(true);

        // The message list is fetched only from GetMainStory's callback, which runs only when the
        // main story is not cached yet.
        GetMainStory(()=> {
            GetListMessageFromServer();
        });

        // Each Show starts a fresh run of the animation coroutine.
        StartCoroutine(RenderKibidangoImage());
    }

    public void OnShopButtonClicked()
    {
        PlaySoundEffect(SoundResource.GetSeButtun01());
        GameControllerScript.instance.GoToScreenF1(this.gameObject);
    }


    /// <summary>
    /// Has the same signature as the base RenderUIOnIPX and hides it, so Start moves top, bottom,
    /// center and events here instead of the base body.
    /// </summary>
    public void RenderUIOnIPX()
    {
        if (Utils.Is1608ScreenRatio())
        {
            Utils.MoveDown(top, 100f);
        }

        MarginBottomForIPX();
    }

    void MarginBottomForIPX()
    {
        var marginBottom = 50f;
        if (Utils.Is1608ScreenRatio())
        {
            // Only the iPhone player and the macOS editor get the 50-unit lift; other platforms
            // keep these objects where they are.
            if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXEditor)
            {
                Utils.MoveUp(bottom, marginBottom);
                Utils.MoveUp(center, marginBottom);
                Utils.MoveUp(eventsContainer, marginBottom);
            }
        }
    }

    public void ReloadUI()
    {
        // Redraws the character background, hearts and sound button sprite from current state.
        CharactersScrollViewScript.instance.LoadBackgroundImage();
        HeartContainerScript.instance.RenderHearts();
        UpdateSoundButton(soundButton);
    }

    protected override void OnBack()
    {
        // The base plays the cancel sound first, even when the overlay check below stops the
        // navigation.
        base.OnBack();

        Debug.Log("OnBack");
        // While any of these overlays is active, Escape does not leave the home screen.
        if (GameControllerScript.instance.screenB1a.activeSelf ||
            GameControllerScript.instance.screenB1b.activeSelf ||
            GameControllerScript.instance.screenB1c.activeSelf ||
            GameControllerScript.instance.screenB1d.activeSelf ||
            GameControllerScript.instance.screenB1e1.activeSelf ||
            GameControllerScript.instance.screenB1e2.activeSelf ||
            GameControllerScript.instance.screenB1f.activeSelf ||
            GameControllerScript.instance.screenNotification.activeSelf)
        {
            return;
        }
        GameControllerScript.instance.GoToScreenA1();
        // Going back to A1 also switches the music to Bgm01.
        PlayBGM(SoundResource.GetBgm01());
    }

    private void GetStoryData(int episodeId, int storyId, GameObject previousScreen, int requiredHeart)
    {
        // The loading screen stays up after a successful fetch; GetStoryResources shows it again
        // and hides it once the files are ready.
        GameControllerScript.instance.ShowLoadingScreen();
        MainStory.instance.GetStoryData(GameControllerScript.instance, episodeId, storyId, (httpError, story) =>
        {
            if (httpError != null)
            {
                GameControllerScript.instance.HideLoadingScreen();
                GameControllerScript.instance.ShowNotificationScreen(httpError.message);
            }
            else if (story == null)
            {
                Debug.Log("Json Convert Error");
                GameControllerScript.instance.HideLoadingScreen();
                GameControllerScript.instance.ShowNotificationScreen(MyI18n.instance.__(MyI18n.CANNOT_PARSE_DATA_RESPONSE_FROM_SERVER));
            }
            else
            {
                GetStoryResources(story, previousScreen, requiredHeart);
            }
        });
    }

    private void GetStoryResources(Story story, GameObject previousScreen, int requiredHeart)
    {
        // Clearing storyResourceUpdatedOnServer first leaves it holding only the file names of
        // this story that CheckIfFileUpdatedOnServer marks as newer on the server.
        GameControllerScript.instance.ShowLoadingScreen();

        GameState.instance.storyResourceUpdatedOnServer.Clear();

        // A story with no image and no sound names goes straight to the reader without
        // downloading.
        if ((story.imageResources != null && story.imageResources.Count>0) || (story.soundResources!=null && story.soundResources.Count>0))
        {

            List<string> filesUrl = new List<string>();

            if (story.imageResources!=null)
            {
                foreach (var resImage in story.imageResources)
                {
                    // The same resource name builds both the server URL and the local
                    // persistentDataPath that is checked for a cached copy.
                    var fileUrl = Constants.IMAGE_RESOURCE_PATH + resImage;
                    var filePath = Application.persistentDataPath + "/" + resImage;

                    // A name counts as an image if it contains ".png" or ".jpg" anywhere; other
                    // names are skipped without a download.
                    if (resImage.Contains(".png") || resImage.Contains(".jpg"))
                    {
                        if (!FileHelper.IsExists(filePath))
                        {
                            // Dedupes so a name listed twice is downloaded once.
                            if (!filesUrl.Contains(fileUrl))
                            {
                                filesUrl.Add(fileUrl);
                            }
                        }
                        else
                        {
                            // A cached file is queued again only when server metadata says it is
                            // newer.
                            CheckIfFileUpdatedOnServer(story, filePath, resImage, filesUrl, fileUrl);
                        }
                    }
                  
                }
            }

            if (story.soundResources != null)
            {
                foreach (var resSound in story.soundResources)
                {
                    var fileUrl = Constants.SOUND_RESOURCE_PATH + resSound;
                    var filePath = Application.persistentDataPath + "/" + resSound;

                    // Only names containing ".mp3" are treated as sounds.
                    if (resSound.Contains(".mp3"))
                    {
                        if (!FileHelper.IsExists(filePath))
                        {
                            if (!filesUrl.Contains(fileUrl))
                            {
                                filesUrl.Add(fileUrl);
                            }
                        }
                        else
                        {
                            CheckIfFileUpdatedOnServer(story, filePath, resSound, filesUrl, fileUrl);
                        }
                    }
                    
                }
            }

            // Only missing or outdated files are downloaded. A failed download shows an error and
            // never reaches GoToScreenD1a, so no heart is spent.
            if (filesUrl.Count > 0)
            {
                FileHelper fileHelper = new FileHelper();
                fileHelper.DownloadFiles(filesUrl, GameControllerScript.instance, (isSuccess, message) =>
                {
                    GameControllerScript.instance.HideLoadingScreen();
                    if (isSuccess)
                    {
                        GoToScreenD1a(story, previousScreen, requiredHeart);
                    }
                    else
                    {
                        GameControllerScript.instance.ShowNotificationScreen(MyI18n.instance.__(MyI18n.DOWNLOAD_DATA_ERROR));
                    }
                });
            }
            else
            {
                GameControllerScript.instance.HideLoadingScreen();
                GoToScreenD1a(story, previousScreen, requiredHeart);
            }       
        }
        else
        {
            GameControllerScript.instance.HideLoadingScreen();
            GoToScreenD1a(story, previousScreen, requiredHeart);
        }
    }


    /// <summary>
    /// Turns the local file's last write time into UTC milliseconds and queues the URL when the
    /// server's lastModified is larger, e.g. local 1,000 and server 2,000. The server time starts
    /// equal to the local time, so a file with no metadata entry, or an equal time, is kept.
    /// </summary>
    private void CheckIfFileUpdatedOnServer(Story story, string filePath, string fileName, List<string> filesUrl, string fileUrl)
    {
        DateTime lastWriteTime = System.IO.File.GetLastWriteTime(filePath).ToUniversalTime();
        double lastWriteTimeMiliseconds = Utils.GetMilliseconds(lastWriteTime);
        double lastWriteTimeMillisecondsOnServer = lastWriteTimeMiliseconds;

        if (story.filesMetaData != null && story.filesMetaData.ContainsKey(fileName))
        {
            lastWriteTimeMillisecondsOnServer = story.filesMetaData[fileName].lastModified;
        }

        Debug.Log("CHECK IF FILE UPDATED ON SERVER: " + filePath);
        Debug.Log("lastWriteTimeMiliseconds on device: " + lastWriteTimeMiliseconds);
        Debug.Log("lastWriteTimeMiliseconds on server: " + lastWriteTimeMillisecondsOnServer);

        if (lastWriteTimeMillisecondsOnServer > lastWriteTimeMiliseconds)
        {
            Debug.Log("this file UPDATED on server: " + filePath);
            if (!filesUrl.Contains(fileUrl))
            {
                filesUrl.Add(fileUrl);
                // The name is recorded only when its URL is first queued, so duplicates are not
                // listed twice.
                GameState.instance.storyResourceUpdatedOnServer.Add(fileName);
            }
        }
    }

    /// <summary>
    /// The heart is spent and progress moves on after the reader screen is opened, so earlier
    /// failures cost nothing. The heart display is then redrawn with the new values.
    /// </summary>
    private void GoToScreenD1a(Story story, GameObject previousScreen, int requiredHeart)
    {
        GameControllerScript.instance.GoToScreenD1a(story, previousScreen);

        UserData.instance.UseHeart(requiredHeart);
        HeartContainerScript.instance.RenderHearts(UserData.instance.heart, UserData.instance.heartLeft);
        // Advances the saved position only when this story matches it, then refreshes the story
        // tab.
        RefreshStoryImage(story);
    }

    public void ReadEndingStory()
    {
        // Scores at or above HAPPY_ENDING_SCORE get the special ending; the rest get the normal
        // one.
        bool isHappyEnding = false;
        if (UserData.instance.score >= Constants.HAPPY_ENDING_SCORE)
        {
            Debug.Log("ReadEndingStory: Happy");
            isHappyEnding = true;
        }
        else
        {
            Debug.Log("ReadEndingStory: Normal");
            isHappyEnding = false;
        }
        ReadEndingStory(isHappyEnding, this.gameObject);
    }


    public void ReadEndingStory(bool isHappyEnding, GameObject previousScreen)
    {
        // Hidden in GetEndingStoryDone whichever ending was requested.
        GameControllerScript.instance.ShowLoadingScreen();
        if (isHappyEnding)
        {
            MainStory.instance.GetSpecialEndingStoryData(GameControllerScript.instance, (httpError, story) => {
                GetEndingStoryDone(httpError, story, isHappyEnding, previousScreen);
            });
        }
        else
        {
            MainStory.instance.GetNormalEndingStoryData(GameControllerScript.instance, (httpError, story) => {
                GetEndingStoryDone(httpError, story, isHappyEnding, previousScreen);
            });
        }
    }

    private void GetEndingStoryDone(HttpError httpError, Story story, bool isHappyEnding, GameObject previousScreen)
    {
        GameControllerScript.instance.HideLoadingScreen();
        // The story is checked before the error, so a returned story is used even if an error came
        // with it.
        if (story != null)
        {
            // Both flags must be set before GetRequiredHeart, which reads them to pick the
            // ending's cost.
            story.isEndingStory = true;
            story.isSpecialEnding = isHappyEnding;
            
            var requredHeart = GetRequiredHeart(story);
            if (UserData.instance.heart < requredHeart)
            {
                // An ending costs either 0 or MAX_HEART_REQUIRED, so when hearts are short the
                // request for MAX_HEART asks for exactly the ending's cost.
                AskForHeart(MAX_HEART, previousScreen, () =>
                {
                    GetStoryResources(story, previousScreen, requredHeart);
                    // The ending is marked done as soon as the download starts, not when it
                    // finishes, so later GetRequiredHeart calls for that ending return 0.
                    NotRequireHeartWhenStartReadingEndingOnce(story);
                });
            }
            else
            {
                GetStoryResources(story, previousScreen, requredHeart);
                NotRequireHeartWhenStartReadingEndingOnce(story);
            }
        }
         else if (httpError != null)
        {
            GameControllerScript.instance.ShowNotificationScreen(httpError.message);
        }
        else
        {
            GameControllerScript.instance.ShowNotificationScreen(MyI18n.instance.__(MyI18n.CANNOT_CONNECT_TO_SERVER));
        }
    }

    /// <summary>
    /// Sets the done flag of the ending type this story carries, which makes that ending free from
    /// then on.
    /// </summary>
    private void NotRequireHeartWhenStartReadingEndingOnce(Story story)
    {
        if (story.isSpecialEnding)
        {
            UserData.instance.isReadingSpecialEndingStoryDoneAll = true;
        } else
        {
            UserData.instance.isReadingNormalEndingStoryDoneAll = true;
        }
    }

    private void RestartReadingMainStory()
    {
        Debug.Log("RestartReadingMainStory");
        // B1g returns the user's answer; only a confirmed restart resets progress and opens the
        // first story again through OnMainStoryClick.
        GameControllerScript.instance.GoToScreenB1g((isOk) => {
            if (isOk)
            {
                UserData.instance.ResetUserProcessData();
                OnMainStoryClick(this.gameObject);
            }
        });
    }


    public void OnAddHeart()
    {
        PlaySoundEffect(SoundResource.GetSeButtun02());

        int kibidangoNumber = UserData.instance.kibidango;
        // With kibidango in stock B1a opens; with none, B1b opens with this screen passed along.
        if (kibidangoNumber > 0)
        {
            GameControllerScript.instance.GoToScreenB1a(null, null);
        } else
        {
            GameControllerScript.instance.GoToScreenB1b(this.gameObject, null);
        }
    }

    /// <summary>
    /// Starts at 1, rises to 5 for voiced or ending stories, and drops to 0 while the main story is
    /// replayed. The ending block then decides alone: 0 if that ending type is already done, else
    /// 5. So a replay's voiced story costs 0, but an unfinished ending still costs 5 during a
    /// replay.
    /// </summary>
    public int GetRequiredHeart(Story story)
    {
        int requiredHeart = MIN_HEART_REQUIRED;

        if (story.isVoice || story.isEndingStory)
        {
            requiredHeart = MAX_HEART_REQUIRED;
        }
        
        if (UserData.instance.IsReadingMainStoryAgain())
        {
            requiredHeart = NOT_REQUIRED_HEART;
        }

        if (story.isEndingStory)
        {
            if (story.isSpecialEnding)
            {
                if (UserData.instance.isReadingSpecialEndingStoryDoneAll)
                {
                    requiredHeart = NOT_REQUIRED_HEART;
                }
                else
                {
                    requiredHeart = MAX_HEART_REQUIRED;
                }
            }
            else
            {
                if (UserData.instance.isReadingNormalEndingStoryDoneAll)
                {
                    requiredHeart = NOT_REQUIRED_HEART;
                }
                else
                {
                    requiredHeart = MAX_HEART_REQUIRED;
                }
            }
            
        }
        
        return requiredHeart;
    }


    /// <summary>
    /// Ids are 1-based: episode 2, story 3 reads episodes[1].stories[2]. Without a loaded main
    /// story, or with a null entry, the cost is MIN_HEART_REQUIRED.
    /// </summary>
    public int GetRequiredHeart(int episodeId, int storyId)
    {
        if (GameState.instance.mainStory != null)
        {
            var story = GameState.instance.mainStory.episodes[episodeId - 1].stories[storyId - 1];
            if (story != null)
            {
                return GetRequiredHeart(story);
            }
        }
        return MIN_HEART_REQUIRED;
    }

    public void OnMainStoryClick(GameObject previousScreen)
    {
        PlaySoundEffect(SoundResource.GetSeButtun03());

        // A null previousScreen becomes this screen, so the reader always has a screen to hand
        // back to.
        if (previousScreen == null)
        {
            previousScreen = this.gameObject;
        }

        // The order matters: a pending reset comes before the ending check, and both come before
        // the current story.
        if (UserData.instance.isNeedResetUserProcessData)
        {
            RestartReadingMainStory();
            return;
        }

        if (UserData.instance.IsReadingMainStoryDoneAll())
        {
            ReadEndingStory();
            return;
        }

        int episodeId = UserData.instance.currentEpisodeId;
        int storyId = UserData.instance.currentStoryId;

        if (GameState.instance.mainStory != null)
        {
            // A loaded but empty main story is reported as missing data instead of being indexed.
            if (GameState.instance.mainStory.episodes.Count == 0)
            {
                GameControllerScript.instance.ShowNotificationScreen(MyI18n.instance.__(MyI18n.DATA_IS_MISSING));
                return;
            }

            var story = GameState.instance.mainStory.episodes[episodeId - 1].stories[storyId - 1];
            if (story != null)
            {
                var requiredHeart = GetRequiredHeart(story);

                if (UserData.instance.heart >= requiredHeart)
                {
                    ReadStory(story, previousScreen, requiredHeart);
                }
                else
                {
                    // Opens the heart screen and reads the story once enough hearts are available.
                    AskForHeart(requiredHeart, story, previousScreen);
                }
                return;
            }
        }

        // Reached when the main story is not loaded or the current entry is null; the story then
        // comes from the server.
        GameControllerScript.instance.ShowLoadingScreen();
        MainStory.instance.GetStory(GameControllerScript.instance, episodeId, storyId, (httpError, story) => {
            GameControllerScript.instance.HideLoadingScreen();
            HandelGetStoryDone(httpError, story, previousScreen);
        });
    }

    /// <summary>
    /// Moves the saved position one story forward only if this story is the current one. After the
    /// last story of an episode it goes to STORY_ID_BEGIN_IN_EPISODE of the next episode; past
    /// MAX_EPISODE it stays on the last story of the last episode. The result is saved locally and
    /// synced to the server.
    /// </summary>
    private void SaveCurrentStoryEpisode(Story story)
    {
        if (UserData.instance.currentEpisodeId == story.episodeId && UserData.instance.currentStoryId == story.identification)
        {
            UserData.instance.currentStoryId++;
            if (UserData.instance.currentStoryId > Constants.MAX_STORY_IN_EPISODE)
            {
                UserData.instance.currentStoryId = Constants.STORY_ID_BEGIN_IN_EPISODE;
                UserData.instance.currentEpisodeId++;
                if (UserData.instance.currentEpisodeId > Constants.MAX_EPISODE)
                {
                    UserData.instance.currentStoryId = Constants.MAX_STORY_IN_EPISODE;
                    UserData.instance.currentEpisodeId = Constants.MAX_EPISODE;
                }
            }

            UserData.instance.SaveAsJson();
            UserData.instance.SyncDataToServer();
        }
    }

    private void AskForHeart(int requiredHeart, Story story, GameObject previousScreen)
    {
        // With enough hearts there is nothing to ask for, and this overload returns without
        // reading the story.
        if (UserData.instance.heart >= requiredHeart)
        {
            return;
        }

        // The first callback does nothing. The second checks the hearts again and either reads the
        // story or reopens the heart screen, so the request repeats until there are enough hearts.
        GameControllerScript.instance.GoToScreenB1c(requiredHeart, previousScreen, () => {

        }, () =>
        {
            Debug.Log("Current Heart : " + UserData.instance.heart);

            if (UserData.instance.heart >= requiredHeart)
            {
                ReadStory(story, previousScreen, requiredHeart);
            }
            else
            {
                var needMoreHeart = requiredHeart - UserData.instance.heart;
                Debug.Log("Need More Heart: " + needMoreHeart);
                AskForHeart(requiredHeart, story, previousScreen);
            }
        });
    }

    /// <summary>
    /// Same loop as the overload above, but runs onDone instead of reading a story; a null onDone
    /// is allowed and skipped.
    /// </summary>
    private void AskForHeart(int requiredHeart, GameObject previousScreen, Action onDone)
    {
        if (UserData.instance.heart >= requiredHeart)
        {
            return;
        }

        GameControllerScript.instance.GoToScreenB1c(requiredHeart, previousScreen, () => {

        }, () =>
        {
            Debug.Log("Current Heart : " + UserData.instance.heart);

            if (UserData.instance.heart >= requiredHeart)
            {
                if (onDone != null)
                {
                    onDone();
                }
            }
            else
            {
                var needMoreHeart = requiredHeart - UserData.instance.heart;
                Debug.Log("Need More Heart: " + needMoreHeart);
                AskForHeart(requiredHeart, previousScreen, onDone);
            }
        });
    }

    private void RefreshStoryImage(Story story)
    {
        SaveCurrentStoryEpisode(story);

        // The story tab is refreshed only when an instance exists.
        if (StoryTabContentScript.instance != null)
        {
            StoryTabContentScript.instance.RefreshStoryImages();
        }
    }

    private void HandelGetStoryDone(HttpError httpError, Story story, GameObject previousScreen)
    {
        if (httpError != null)
        {
            GameControllerScript.instance.HideLoadingScreen();
            GameControllerScript.instance.ShowNotificationScreen(httpError.message);
        }
        else if (story == null)
        {
            Debug.Log("Json Convert Error");
            GameControllerScript.instance.HideLoadingScreen();
            GameControllerScript.instance.ShowNotificationScreen(MyI18n.instance.__(MyI18n.CANNOT_PARSE_DATA_RESPONSE_FROM_SERVER));
        }
        else
        {
            // The cost is worked out after the fetch; ReadStory opens the heart screen if hearts
            // are short.
            var requiredHeart = this.GetRequiredHeart(story);
            ReadStory(story, previousScreen, requiredHeart);
        }
    }

    /// <summary>
    /// Unlike AskForHeart, the heart screen opened here gets null callbacks, so nothing reads the
    /// story once hearts are added.
    /// </summary>
    public void ReadStory(Story story, GameObject previousScreen, int requiredHeart = MIN_HEART_REQUIRED)
    {
        int episodeId = story.episodeId;
        int storyId = story.identification;

        if (UserData.instance.heart >= requiredHeart)
        {
            GetStoryData(episodeId, storyId, previousScreen, requiredHeart);
        }
        else
        {
            GameControllerScript.instance.GoToScreenB1c(requiredHeart, previousScreen, null, null);
        }
    }


    /// <summary>
    /// Wraps the side story's lines, resources and metadata in a Story with only sideStoryId set as
    /// an id, so SaveCurrentStoryEpisode does not match it to the saved position.
    /// </summary>
    public void ReadSideStory(SideStory sideStory, GameObject previousScreen)
    {
        Debug.Log("ReadSideStory: sideStory ID: " + sideStory._id);
        
        var story = new Story();
        story.sideStoryId = sideStory._id;
        story.lines = sideStory.lines;
        story.imageResources = sideStory.imageResources;
        story.soundResources = sideStory.soundResources;
        story.filesMetaData = sideStory.filesMetaData;

        GetStoryResources(story, previousScreen, NOT_REQUIRED_HEART);
    }

    /// <summary>
    /// Same as ReadSideStory but uses the prologue lines and resources, sets isPrologueStory and
    /// keeps the side story's filesMetaData.
    /// </summary>
    public void ReadPrologueOfSideStory(SideStory sideStory, GameObject previousScreen)
    {
        Debug.Log("ReadPrologueOfSideStory : sideStory ID: " + sideStory._id);

        var story = new Story();
        story.isPrologueStory = true;
        story.lines = sideStory.prologueLines;
        story.imageResources = sideStory.prologueImageResources;
        story.soundResources = sideStory.prologueSoundResources;
        story.filesMetaData = sideStory.filesMetaData;

        GetStoryResources(story, previousScreen, NOT_REQUIRED_HEART);
    }

    public void OnAlbumStoryClick()
    {
        PlaySoundEffect(SoundResource.GetSeButtun01());
        GameControllerScript.instance.GoToScreenC1();
    }

    public void OnGetKibidangClick()
    {
        PlaySoundEffect(SoundResource.GetSeButtun02());

        int watchedVideoPerDayCount = UserData.instance.GetWatchedVideoPerDayCount();
        // Once the daily count reaches MAX_WATCH_VIDEO_PER_DAY, a notice is shown instead of the
        // video screen.
        if (watchedVideoPerDayCount >= Constants.MAX_WATCH_VIDEO_PER_DAY)
        {
            GameControllerScript.instance.ShowNotificationScreen(MyI18n.instance.__(MyI18n.REACHED_MAX_WATCH_VIDEO_PER_DAY));
        } else
        {
            GameControllerScript.instance.GoToScreenB1d();
        }
    }

    public void UnderDevelopment()
    {
        GameControllerScript.instance.UnderDevelopment();
    }

    public void OnEventButtonClick()
    {
        PlaySoundEffect(SoundResource.GetSeButtun01());
        GameControllerScript.instance.GoToScreenE1();
    }


    public void OnSoundButtonClick(Button soundButton)
    {
        PlaySoundEffect(SoundResource.GetSeButtun02());

        SoundControllerScript.instance.Switch();

        UpdateSoundButton(soundButton);
    }


    /// <summary>
    /// Refreshes the sound settings, then sets the button's Image to the on or off sprite. Both
    /// sprites are loaded from Resources on every call.
    /// </summary>
    public void UpdateSoundButton(Button soundButton)
    {
        SoundControllerScript.instance.UpdateSetting();

        var soundOn = Resources.Load<Sprite>("Sprites/Game/B-1/btn_sound_on");
        var soundOff = Resources.Load<Sprite>("Sprites/Game/B-1/btn_sound_off");

        bool isEnable = SoundControllerScript.instance.IsEnabled();
        if (isEnable)
        {
            soundButton.GetComponent<Image>().sprite = soundOn;
        }
        else
        {
            soundButton.GetComponent<Image>().sprite = soundOff;
        }
    }

    private void GetMessageFromServer()
    {
        Message.instance.Get(this, (httpError, message) => {
            if (httpError != null)
            {
                GameControllerScript.instance.ShowNotificationScreen(httpError.message);
            }
            else
            {
                // Opens the message with a close callback that does nothing.
                ShowMessage(message, (string msg) =>
                {

                });
            }
        });
    }

    private void GetListMessageFromServer()
    {
        Message.instance.List(this, (httpError, messages) => {
            // The list is stored in GameState before the error check, so ShowMessages works on
            // whatever this call returned.
            GameState.instance.messages = messages;
            if (httpError != null)
            {
                GameControllerScript.instance.ShowNotificationScreen(httpError.message);
            }
            else if (messages.Count > 0)
            {
                Debug.Log("GetListMessageFromServer :" + messages[0]._id);
                ShowMessages(messages);
            } else
            {
                AdmobController.instance.ShowBanner();
            }
        });
    }

    /// <summary>
    /// The banner stays hidden while stored messages are waiting and is shown when there are none.
    /// </summary>
    public void ShowMessages()
    {
        if (GameState.instance.messages != null && GameState.instance.messages.Count > 0)
        {
            AdmobController.instance.HideBanner();
            ShowMessages(GameState.instance.messages);
        } else
        {
            AdmobController.instance.ShowBanner();
        }
    }

    /// <summary>
    /// In both callers the list is GameState.instance.messages itself, so each removal also empties
    /// the shared list. With two messages: A shows; on close, after 0.5 s A is removed; B shows; on
    /// close B is removed, the count is 0, the banner shows, and the next call returns on the empty
    /// list.
    /// </summary>
    private void ShowMessages(List<Message> messages)
    {
        if (messages.Count <= 0)
        {
            return;
        }

        ShowMessage(messages[0], (string msg) =>
        {
            Debug.Log("ShowMessage");

            Timer.Schedule(this, 0.5f, () => {

                messages.RemoveAt(0);
                if (GameState.instance.messages.Count == 0)
                {
                    AdmobController.instance.ShowBanner();
                }

                ShowMessages(messages);
            });
        });
    }

    private void ShowMessage(Message message, Action<string> OnClose)
    {
        Debug.Log("ShowMessage ID:" + message._id);

        // A message already marked read closes at once with null, so the chain in ShowMessages
        // moves on without opening a screen.
        if (GameState.instance.IsReadedMessage(message._id))
        {
            OnClose(null);
            return;
        }

        // Marked read before its screen opens, so a later ShowMessages pass skips it.
        GameState.instance.MarkReadedMessage(message._id);

        if (message != null)
        {
            // Messages with no image URL open B1e2; the others open B1e1.
            if (string.IsNullOrEmpty(message.imageUrl))
            {
                GameControllerScript.instance.GoToScreenB1e2(message, OnClose);
            }
            else
            {
                GameControllerScript.instance.GoToScreenB1e1(message, OnClose);
            }
        }
    }


    private void GetMainStory(Action onDone)
    {
        // A cached main story only redraws the label and returns without calling onDone.
        if (GameState.instance.mainStory != null)
        {
            RenderHeartRequired();
            return;
        }

        GameControllerScript.instance.ShowLoadingScreen();
        MainStory.instance.Get(GameControllerScript.instance, (httpError, mainStory) => {
            GameControllerScript.instance.HideLoadingScreen();
            if (httpError != null)
            {
                GameControllerScript.instance.ShowNotificationScreen(httpError.message);
            }
            else if (mainStory == null)
            {
                Debug.Log("Json Convert Error");
                GameControllerScript.instance.ShowNotificationScreen(MyI18n.instance.__(MyI18n.CANNOT_PARSE_DATA_RESPONSE_FROM_SERVER));
            }
            else
            {
                GameState.instance.mainStory = mainStory;
                if (mainStory.episodes.Count > 0)
                {
                    RenderHeartRequired();
                }
            }

            // Runs after every outcome of the fetch, including errors and parse failures.
            if (onDone != null)
            {
                onDone();
            }
        });
    }

    /// <summary>
    /// Writes the current story's heart cost to the label: 5 for a voiced story or a finished main
    /// story, otherwise 1, and 0 during a replay or once any ending is done. Without a loaded main
    /// story it shows "_".
    /// </summary>
    private void RenderHeartRequired()
    {
        if (GameState.instance.mainStory != null)
        {
            if (GameState.instance.mainStory.episodes.Count == 0)
            {
                return;
            }

            var episodeId = UserData.instance.currentEpisodeId;
            var storyId = UserData.instance.currentStoryId;

            var story = GameState.instance.mainStory.episodes[episodeId - 1].stories[storyId - 1];
            // The story-voice button is visible only when the current story is voiced.
            storySoundButton.gameObject.SetActive(story != null && story.isVoice);

            var isReadingMainStoryDoneAll = UserData.instance.IsReadingMainStoryDoneAll();
            var isReadingEndingStoryDoneAll = UserData.instance.isReadingNormalEndingStoryDoneAll || UserData.instance.isReadingSpecialEndingStoryDoneAll;
            var isReadingMainStoryAgain = UserData.instance.IsReadingMainStoryAgain();

            if ((story != null && story.isVoice) || isReadingMainStoryDoneAll)
            {
                heartRequiredText.text = MAX_HEART_REQUIRED + string.Empty;
            }
            else
            {
                heartRequiredText.text = MIN_HEART_REQUIRED + string.Empty;
            }

            if (isReadingEndingStoryDoneAll)
            {
                var endingStory = GameState.instance.mainStory.episodes[0].stories[0];
                heartRequiredText.text = endingStory.isVoice ? (string.Empty + MAX_HEART_REQUIRED) : (string.Empty + MIN_HEART_REQUIRED);
            }

            // Checked last, so a replay or a finished ending overrides every earlier value with 0.
            if (isReadingMainStoryAgain || isReadingEndingStoryDoneAll)
            {
                heartRequiredText.text = NOT_REQUIRED_HEART + string.Empty;
            }
        }
        else
        {
            heartRequiredText.text = "_";
        }
    }
}
