/*
 * Drives a two-tab screen that shows the main story list in one tab and CG image thumbnails in the
 * other. Show switches to the story tab and then either fetches the main story through GetData or
 * re-renders the copy cached in the mainStory field. Opening the image tab requests image urls
 * based on the user's last-read line ids. It drops blank urls and pads the list with a
 * locked-thumbnail sprite path before handing it to the image tab content. Each server request
 * shows the shared loading screen and hides it in its callback, and errors go to the notification
 * screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;
using Firebase;
using Firebase.Database;

public class ScreenC2C3Script : ScreenBaseScript
{
	public Button storyButtonTab;
	public Button imageButtonTab;
	public GameObject imageTab;
	public GameObject storyTab;

	/// <summary>
	/// Stays null until GetData succeeds, and Show uses null here to decide whether to fetch again
	/// instead of re-rendering.
	/// </summary>
	private MainStory mainStory = null;

    string jsonStringC2C3 = "{\"episodes\":[{\"_id\": 1, \"stories\": [{\"_id\": 1}, {\"_id\": 2}, {\"_id\": 3}, {\"_id\": 4}, {\"_id\": 5}, {\"_id\": 6}, {\"_id\": 7}, {\"_id\": 8}, {\"_id\": 9}, {\"_id\": 10}, {\"_id\": 11}, {\"_id\": 12}, {\"_id\": 13}, {\"_id\": 14}, {\"_id\": 15}, {\"_id\": 16}, {\"_id\": 17}, {\"_id\": 18}, {\"_id\": 19}]}, {\"__id\": 2, \"stories\": [{\"_id\": 1}, {\"_id\": 2}, {\"_id\": 3}, {\"_id\": 4}, {\"_id\": 5}, {\"_id\": 6}, {\"_id\": 7}, {\"_id\": 8}, {\"_id\": 9}, {\"_id\": 10}, {\"_id\": 11}, {\"_id\": 12}, {\"_id\": 13}, {\"_id\": 14}, {\"_id\": 15}, {\"_id\": 16}, {\"_id\": 17}, {\"_id\": 18}, {\"_id\": 19}]}, {\"__id\": 3, \"stories\": [{\"_id\": 1}, {\"_id\": 2}, {\"_id\": 3}, {\"_id\": 4}, {\"_id\": 5}, {\"_id\": 6}, {\"_id\": 7}, {\"_id\": 8}, {\"_id\": 9}, {\"_id\": 10}, {\"_id\": 11}, {\"_id\": 12}, {\"_id\": 13}, {\"_id\": 14}, {\"_id\": 15}, {\"_id\": 16}, {\"_id\": 17}, {\"_id\": 18}, {\"_id\": 19}]}, {\"_id\": 4, \"stories\": [{\"_id\": 1}, {\"_id\": 2}, {\"_id\": 3}, {\"_id\": 4}, {\"_id\": 5}, {\"_id\": 6}, {\"_id\": 7}, {\"_id\": 8}, {\"_id\": 9}, {\"_id\": 10}, {\"_id\": 11}, {\"_id\": 12}, {\"_id\": 13}, {\"_id\": 14}, {\"_id\": 15}, {\"_id\": 16}, {\"_id\": 17}, {\"_id\": 18}, {\"_id\": 19}]}, {\"_id\": 5, \"stories\": [{\"_id\": 1}, {\"_id\": 2}, {\"_id\": 3}, {\"_id\": 4}, {\"_id\": 5}, {\"_id\": 6}, {\"_id\": 7}, {\"_id\": 8}, {\"_id\": 9}, {\"_id\": 10}, {\"_id\": 11}, {\"_id\": 12}, {\"_id\": 13}, {\"_id\": 14}, {\"_id\": 15}, {\"_id\": 16}, {\"_id\": 17}, {\"_id\": 18}, {\"_id\": 19}]}]}";
    /// <summary>
    /// Reused by both image requests and cleared only on success, so after an error callback the
    /// previous contents are rendered again.
    /// </summary>
    List<string> imagesC2C3 = new List<string>();
    protected int STORIES_TAB = 1; // Value Should match with index in Children of Tabs component
    protected int CG_IMAGES_TAB = 2; // Value Should match with index in Children of Tabs component
    /// <summary>
    /// Minimum number of thumbnails GetCGImagesByLine shows, counting lock placeholders.
    /// </summary>
    int MAX_STILL_IMAGE_COUNT = 6;

    // Use this for initialization
    void Start()
	{
        RenderUIOnIPX();
    }

	// Update is called once per frame
	void Update()
	{
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnBack();
        }
    }

	/// <summary>
	/// Requests images for the user's current episode and story. When the main story is being
	/// re-read, it substitutes Constants.MAX_EPISODE and MAX_STORY_IN_EPISODE. Unlike
	/// GetCGImagesByLine, it appends exactly one lock placeholder after the urls.
	/// </summary>
	private void GetCGImages()
	{
		int episodeId = UserData.instance.currentEpisodeId;
		int storyId = UserData.instance.currentStoryId;

        if (UserData.instance.isReadingMainStoryAgain) 
		{
			episodeId = Constants.MAX_EPISODE;
			storyId = Constants.MAX_STORY_IN_EPISODE;
		}		

		GameControllerScript.instance.ShowLoadingScreen();

		MainStory.instance.GetCGImages(GameControllerScript.instance, episodeId, storyId, (HttpError httpError, List<string> CGImages) => 
		{			
			if (httpError != null)
			{
				GameControllerScript.instance.ShowNotificationScreen(httpError.message);
            }
            else
            {
                imagesC2C3.Clear();
                foreach (string url in CGImages)
                {
                    // Trimming means whitespace-only entries are skipped and never take a
                    // thumbnail slot.
                    if (!String.IsNullOrEmpty(url.Trim()))
                    {
                        imagesC2C3.Add(url);
                    }
                }

                imagesC2C3.Add("Sprites/Game/C-1.2.3.4.5.6/C-3/thmb_still_lock");
            }

            imageTab.GetComponent<ImageTabContentScript>().RenderViews(imagesC2C3);
            GameControllerScript.instance.HideLoadingScreen();			
		});
	}

	/// <summary>
	/// Clears the image tab before the request so old thumbnails are not visible while loading. It
	/// sends the last-read line ids for the main story, normal ending and special ending, and
	/// re-reading the main story sends -1 for the main story line.
	/// </summary>
	private void GetCGImagesByLine()
    {
        imageTab.GetComponent<ImageTabContentScript>().ClearViews();

        int mainStoryLineId = UserData.instance.lastReadedMainStoryLineId;
		int normalEndingLineId = UserData.instance.lastReadedNormalEndingLineId;
		int specialEndingLineId = UserData.instance.lastReadedSpecialEndingLineId;

        if (UserData.instance.isReadingMainStoryAgain)
        {
            mainStoryLineId = -1;
        }

        GameControllerScript.instance.ShowLoadingScreen();

        MainStory.instance.GetCGImagesByLine(GameControllerScript.instance, mainStoryLineId, normalEndingLineId, specialEndingLineId, (HttpError httpError, List<string> CGImages) =>
        {
            if (httpError != null)
            {
                GameControllerScript.instance.ShowNotificationScreen(httpError.message);                
            }
            else
            {
                imagesC2C3.Clear();
                foreach (string url in CGImages)
                {
                    if (!String.IsNullOrEmpty(url.Trim()))
                    {
                        imagesC2C3.Add(url);
                    }
                }

                // With 2 usable urls this gives 6 - 2 = 4 lock placeholders. With 6 or more it is
                // zero or negative, so the loop adds none.
                int addStillImageCount = MAX_STILL_IMAGE_COUNT - imagesC2C3.Count;
                for (int i = 0; i < addStillImageCount; ++i)
                {
                    imagesC2C3.Add("Sprites/Game/C-1.2.3.4.5.6/C-3/thmb_still_lock");
                }
            }

            GameControllerScript.instance.HideLoadingScreen();
            imageTab.GetComponent<ImageTabContentScript>().RenderViews(imagesC2C3);
        });
    }

    void ClearViews()
    {
        storyTab.GetComponent<StoryTabContentScript>().ClearViews();
        imageTab.GetComponent<ImageTabContentScript>().ClearViews();
    }

	/// <summary>
	/// The story tab is activated before loading, so the screen always opens on stories. Both tabs
	/// are cleared before a first fetch so stale content is not visible. SetButtonInteractable runs
	/// right away, before any fetch started here has returned.
	/// </summary>
	public override void Show()
	{
		base.Show();
		gameObject.SetActive(true);
		ActiveTabs(STORIES_TAB);

		if (mainStory == null) 
		{
			ClearViews();
			GetData();
		}
		else
		{
			RenderViews();
		}

		StoryTabContentScript.instance.SetButtonInteractable();
	}

	/// <summary>
	/// base.OnBack runs even when the guard below then stops the return to C1.
	/// </summary>
	protected override void OnBack()
	{
        base.OnBack();
        
		// Prevent paralel click home button and back to screen C1
        if (GameControllerScript.instance.screenFullScreenImage.activeSelf ||
			GameControllerScript.instance.screenB1a.activeSelf ||
			GameControllerScript.instance.screenB1b.activeSelf ||
			GameControllerScript.instance.screenB1c.activeSelf)
        {
            return;
        }

        Debug.Log("OnBack");
		GameControllerScript.instance.GoToScreenC1();
		StoryTabContentScript.instance.DeactiveScroll();
	}

	private void ResetViews()
	{
		ActiveTabs(STORIES_TAB);
		storyTab.GetComponent<StoryTabContentScript>().RenderViews(mainStory);
	}

    /// <summary>
    /// The loading screen is hidden before the outcome is checked, so every exit path releases it.
    /// A null story without an HTTP error is treated as a parse failure. Only a successful result
    /// is cached and rendered.
    /// </summary>
    private void GetData()
    {
		GameControllerScript.instance.ShowLoadingScreen();

		// The lambda parameter shadows the field, which is why the assignment below needs this.
		MainStory.instance.Get(GameControllerScript.instance, (HttpError httpError, MainStory mainStory) => {
            GameControllerScript.instance.HideLoadingScreen();

			if (httpError != null)
			{
				GameControllerScript.instance.ShowNotificationScreen(httpError.message);

                return;
            }

            if (mainStory == null)
            {
                Debug.Log("Json Convert Error");
				GameControllerScript.instance.ShowNotificationScreen(MyI18n.instance.__(MyI18n.CANNOT_PARSE_DATA_RESPONSE_FROM_SERVER));

                return;
            }

			this.mainStory = mainStory;
            RenderViews();
        });
    }

	public void OnStoryTabClicked()
	{
        PlaySoundEffect(SoundResource.GetSeButtun02());
		ActiveTabs(STORIES_TAB);
	}

	/// <summary>
	/// Virtual so a derived screen can change the image source. The tab switches immediately, while
	/// the request it starts is still pending.
	/// </summary>
	public virtual void OnCGImagesTabClicked()
	{
        PlaySoundEffect(SoundResource.GetSeButtun02());

        ShouldGetCGImages();
		ActiveTabs(CG_IMAGES_TAB);
	}

	/// <summary>
	/// Sprites are reloaded from Resources on every call. An index matching neither tab constant
	/// changes nothing.
	/// </summary>
	protected void ActiveTabs(int index)
	{
		if (index == STORIES_TAB)
		{
            storyButtonTab.image.sprite = Resources.Load<Sprite>("Sprites/Game/C-1.2.3.4.5.6/C-2/story_tab_on");
            imageButtonTab.image.sprite = Resources.Load<Sprite>("Sprites/Game/C-1.2.3.4.5.6/C-2/CG_tab_off");
			SetActiveImageTab(false);
			SetActiveStoryTab(true);
		}
		else if (index == CG_IMAGES_TAB)
		{
            storyButtonTab.image.sprite = Resources.Load<Sprite>("Sprites/Game/C-1.2.3.4.5.6/C-2/story_tab_off");
            imageButtonTab.image.sprite = Resources.Load<Sprite>("Sprites/Game/C-1.2.3.4.5.6/C-2/CG_tab_on");
			SetActiveImageTab(true);
			SetActiveStoryTab(false);
		}		
	}

	private void ShouldGetCGImages()
	{
		GetCGImagesByLine();
	}

	private void SetActiveStoryTab(bool isActive)
	{
		storyTab.SetActive(isActive);
	}

	private void SetActiveImageTab(bool isActive)
	{
		imageTab.SetActive(isActive);
	}

	/// <summary>
	/// Virtual, and a derived screen can override it with an empty body so the inherited fetch
	/// draws nothing.
	/// </summary>
	public virtual void RenderViews()
	{
		GameControllerScript.instance.ShowLoadingScreen();
		storyTab.GetComponent<StoryTabContentScript>().RenderViews(mainStory);
		GameControllerScript.instance.HideLoadingScreen();
	}
}
