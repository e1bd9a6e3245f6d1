/*
 * Shows five character pictures in a horizontal scroll view that always settles on one of five
 * pages, and remembers the chosen page. Page n (1 to 5) sits at normalized position (n - 1) / 4,
 * so the pages are at 0, 0.25, 0.5, 0.75 and 1. A drag end, Next, Previous or the restore in Start
 * picks the page, and each one writes it to UserData.screenB1BackgroundIndex, saves locally and
 * syncs to the server. RenderBackgroundImages downloads any missing picture files and then loads
 * them as textures into rawImages by position, calling onDone after the last one is loaded.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

using System;
using static MyUtils.Utils;

public class CharactersScrollViewScript : MonoBehaviour, IEndDragHandler
{
    ScrollRect scrollRect;

    /// <summary>
    /// Current page, 1-based. Previous and Next briefly set it to 0 or 6, and ChangeBackground
    /// turns those into 5 and 1.
    /// </summary>
    int currentIndex = 1;
    int imageCount = 5;

    int firstCurrentIndex = 1;

    /// <summary>
    /// Each name is the local file under persistentDataPath and also the tail of its download URL.
    /// Entry i fills rawImages[i], so rawImages needs at least this many entries.
    /// </summary>
    List<string> backgroundImages = new List<string>()
    {
        "chara_00.png",
        "chara_01.png",
        "chara_02.png",
        "chara_03.png",
        "chara_04.png"
    };

    public List<Image> images = new List<Image>();
    public List<RawImage> rawImages = new List<RawImage>();

    public GameObject charactersScrollContent;

    /// <summary>
    /// Set in Awake so other scripts can reach this component. If several instances exist, the last
    /// one to wake is the one kept.
    /// </summary>
    public static CharactersScrollViewScript instance;

    void Awake()
    {
        instance = this;
    }

    void SetWidthControlHeight()
    {
        foreach (RawImage image in rawImages)
        {
            PreserveAspectRatioRawImage(image, AspectRatioFitter.AspectMode.WidthControlsHeight);
        }
    }

    // Use this for initialization
    void Start()
    {
        // scrollRect must be set before LoadBackgroundImage, because ChangeBackground writes its
        // horizontalNormalizedPosition.
        scrollRect = GetComponent<ScrollRect>();

        scrollRect.onValueChanged.AddListener(OnValueChanged);

        RenderUIOnShortScreen();

        SetImageWidth();

        // Restoring the page goes through ChangeBackground, so starting up also saves and syncs
        // UserData.
        LoadBackgroundImage();

        // Runs after SetImageWidth, so each height follows the width that was just set.
        SetWidthControlHeight();
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Only files missing from persistentDataPath are downloaded, on the GameControllerScript
    /// coroutine host. If the download fails, a notification is shown and onDone is not called. If
    /// nothing is missing, the textures load straight away.
    /// </summary>
    public void RenderBackgroundImages(Action onDone)
    {
        List<string> downloadFileList = new List<string>();

        foreach (string imageLocalPath in backgroundImages)
        {
            string imageUrl = Constants.IMAGE_RESOURCE_PATH + imageLocalPath;

            if ( ! FileHelper.IsExists(Application.persistentDataPath + "/" + imageLocalPath) ) 
            {
                // A name listed twice is downloaded only once.
                if (!downloadFileList.Contains(imageUrl))
                {
                    downloadFileList.Add(imageUrl);
                }
            }
        }

        if (downloadFileList.Count > 0)
        {
            FileHelper fileHelper = new FileHelper();

            fileHelper.DownloadFiles(downloadFileList, GameControllerScript.instance, (isSuccess, message) => {
                // After all file downloaded
                if (isSuccess)
                {
                    SetBackgroundImages(onDone);
                }
                else
                {
                    GameControllerScript.instance.ShowNotificationScreen(MyI18n.instance.__(MyI18n.DOWNLOAD_DATA_ERROR));
                }
            });
        }
        else
        {
            SetBackgroundImages(onDone);
        }

    }

    /// <summary>
    /// Starts one asynchronous texture load per file. The callbacks may finish in any order, so a
    /// shared counter runs onDone once every callback has run.
    /// </summary>
    private void SetBackgroundImages(Action onDone)
    {
        int renderedImages = 0;

        for (int i = 0; i < backgroundImages.Count; i++)
        {
            string backgroundImage = backgroundImages[i];

            string imageFilePath = Application.persistentDataPath + "/" + backgroundImage;

            // A copy of i for the closure. A C# for-loop variable is shared by all iterations, so
            // every callback would otherwise see the final value. This local shadows the
            // currentIndex field and leaves it unchanged.
            int currentIndex = i;

            FileHelper fileHelper = new FileHelper();

            fileHelper.LoadTextureAsyn(this, imageFilePath, (texture) =>
            {
                RawImage image = rawImages[currentIndex];
                    
                image.texture = texture;

                PreserveAspectRatioRawImage(image, AspectRatioFitter.AspectMode.WidthControlsHeight);

                renderedImages++;

                if ((renderedImages == backgroundImages.Count) && onDone != null)
                {
                    onDone();
                }
            });
        }

    }

    /// <summary>
    /// Applies only when Is0403ScreenRatio() holds. Each image width becomes GetScreenWidth()
    /// divided by the scale, and the height is left at 0 for the aspect fitter to set. For example,
    /// a width of 1536 with a scale of 2 gives 768.
    /// </summary>
    void SetImageWidth()
    {
        if (Is0403ScreenRatio())
        {
            float scale = GetScale(Constants.REFERENCE_SCREEN, Constants.SCALER);

            foreach (RawImage image in rawImages)
            {
                // Set Width
                RectTransform rectTransform = image.GetComponent<RectTransform>();
                rectTransform.sizeDelta = new Vector2(GetScreenWidth() / scale, 0);
            }
        }
    }

    public void LoadBackgroundImage()
    {
        currentIndex = UserData.instance.screenB1BackgroundIndex;

        ChangeBackground();
    }

    public void OnValueChanged(Vector2 value)
    {
    }

    /// <summary>
    /// x is the negated world x of the content, so dragging toward later pages makes it grow. The
    /// branches are tested in order and the first match wins. With Screen.width 1080 (integer half
    /// 540), x = 700 gives page 2, and x = 1300 also gives page 2 because that branch comes before
    /// page 3's. If x lands exactly on a boundary such as 0 or 1080, no branch matches, and the
    /// unchanged page is saved.
    /// </summary>
    public void OnEndDrag(PointerEventData data)
    {
        var x = -scrollRect.content.transform.position.x;

        Debug.Log("Stopped dragging " + gameObject.name + "! xScroll: " + x);

        // Pulling back past the first page wraps round to the last page.
        if (x < 0f) // Middle last to First
        {
            Debug.Log("First");
            scrollRect.horizontalNormalizedPosition = 1.0f;
            currentIndex = 5;
        }
        else if (0f < x && x < Screen.width / 2)
        {
            scrollRect.horizontalNormalizedPosition = 0f;
            currentIndex = 1;
        }
        else if ((Screen.width / 2 < x  && x < Screen.width * 1.0f) || (Screen.width < x && x < (Screen.width * 2) - (Screen.width / 2)))
        {
            scrollRect.horizontalNormalizedPosition = 0.25f;
            currentIndex = 2;
        }
        else if ((Screen.width < x && x < Screen.width * 2f) || ((Screen.width * 2.0f) < x && x < (Screen.width * 3) - (Screen.width / 2)))
        {
            scrollRect.horizontalNormalizedPosition = 0.5f;
            currentIndex = 3;
        }
        else if ((Screen.width < x && x < Screen.width * 3.0f) || ((Screen.width * 2.0f) < x && x < (Screen.width * 4) - (Screen.width / 2)))
        {
            scrollRect.horizontalNormalizedPosition = 0.75f;
            currentIndex = 4;
        }
        else if (Screen.width * 2 < x && x < Screen.width * 4.0f)
        {
            scrollRect.horizontalNormalizedPosition = 1f;
            currentIndex = 5;
        }        
        else if (x > Screen.width * 4.0f)
        {
            scrollRect.horizontalNormalizedPosition = 0f;
            currentIndex = 1;
        }

        UserData.instance.screenB1BackgroundIndex = currentIndex;

        UserData.instance.SaveAsJson();
        UserData.instance.SyncDataToServer();
    }

    /// <summary>
    /// Moving forward from page 5 gives 6, which ChangeBackground turns into page 1.
    /// </summary>
    public void Next()
    {
        GameControllerScript.instance.screenB1.GetComponent<ScreenB1Script>().PlaySoundEffect(SoundResource.GetSeButtun02());

        currentIndex++;

        ChangeBackground();
    }

    /// <summary>
    /// Moving back from page 1 gives 0, which ChangeBackground turns into page 5.
    /// </summary>
    public void Previous()
    {
        GameControllerScript.instance.screenB1.GetComponent<ScreenB1Script>().PlaySoundEffect(SoundResource.GetSeButtun02());

        currentIndex--;

        ChangeBackground();
    }

    /// <summary>
    /// Maps the page to its normalized position. For example, page 3 gives 0.5. A value outside 0
    /// to 6 leaves the position as it is, but the value is still saved.
    /// </summary>
    void ChangeBackground()
    {
        if (currentIndex == 0)
        {
            scrollRect.horizontalNormalizedPosition = 1f;
            currentIndex = 5;
        }
        else if (currentIndex == 1)
        {
            scrollRect.horizontalNormalizedPosition = 0f;
        }
        else if (currentIndex == 2)
        {
            scrollRect.horizontalNormalizedPosition = 0.25f;
        }
        else if (currentIndex == 3)
        {
            scrollRect.horizontalNormalizedPosition = 0.5f;
        }
        else if (currentIndex == 4)
        {
            scrollRect.horizontalNormalizedPosition = 0.75f;
        }
        else if (currentIndex == 5)
        {
            scrollRect.horizontalNormalizedPosition = 1f;
        }
        else if (currentIndex == 6)
        {
            scrollRect.horizontalNormalizedPosition = 0f;
            currentIndex = 1;
        }

        UserData.instance.screenB1BackgroundIndex = currentIndex;

        UserData.instance.SaveAsJson();
        UserData.instance.SyncDataToServer();
    }

    /// <summary>
    /// Logs screen, panel and camera sizes. When Is0403ScreenRatio() holds, it also sets the
    /// content layout's top padding to 320.
    /// </summary>
    void RenderUIOnShortScreen()
    {
        Debug.Log("GetScreenWidth: " + GetScreenWidth());

        Debug.Log("GetScreenHeight: " + GetScreenHeight());

        Debug.Log("x: " + GameControllerScript.instance.screenB1.GetComponent<RectTransform>().rect.width);

        Debug.Log("y: " + GameControllerScript.instance.screenB1.GetComponent<RectTransform>().rect.height);

        Debug.Log("orthographicSize: " + Camera.main.orthographicSize);

        Debug.Log("aspect: " + Camera.main.aspect);

        // FIX screen 0403 padding cut
        if (Is0403ScreenRatio())
        {
            var horizontalLayoutGroup = charactersScrollContent.GetComponent<HorizontalLayoutGroup>();

            horizontalLayoutGroup.padding.top = 320;
        }


    }
}
