/*
 * Reuses the two-tab screen for a single side story. Show stores the side story and copies the
 * banner sprite. It builds a one-episode, one-story MainStory from a JSON template tagged with the
 * side story id, so the story tab lists only that entry. The inherited Show may still fetch the
 * main story, but the empty RenderViews override keeps that result out of the tabs. The image tab
 * requests images by this side story's last-read line, or renders an empty list when the story has
 * no CG url.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScreenC5C6Script : ScreenC2C3Script
{
    public Image banner;

	MainStory mainStoryWithOneStory;

	/// <summary>
	/// Parsed again on every ResetViews, so the side story id set on it never carries over between
	/// stories.
	/// </summary>
	string jsonStringC5C6 = "{\"episodes\" : [{\"_id\": 1, \"stories\": [{\"_id\": 1, \"name\": \"1\"}]}]}";
	List<string> imagesC5C6 = new List<string>();
	SideStory sideStory;

	// Use this for initialization
	void Start()
	{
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
    /// Unlike the base screen, this does not call base.OnBack. The cancel sound plays even when the
    /// full-screen image blocks leaving.
    /// </summary>
    protected override void OnBack()
	{
        PlaySoundEffect(SoundResource.GetSeButtunCancel());

        // Prevent paralel click home button and back to screen C1
        if (GameControllerScript.instance.screenFullScreenImage.activeSelf)
        {
            return;
        }

        Debug.Log("OnBack");
		ResetViews();
		GameControllerScript.instance.OnBackFromScreenC5C6();
	}

	private void ResetViews()
	{
		ActiveTabs(STORIES_TAB);
		mainStoryWithOneStory = JsonHelper.ToObject<MainStory>(jsonStringC5C6);
		// Requires sideStory to have been set by Show.
		mainStoryWithOneStory.episodes[0].stories[0].sideStoryId = sideStory._id;

		storyTab.GetComponent<StoryTabContentScript>().RenderViews(mainStoryWithOneStory);
	}

	public override void OnCGImagesTabClicked()
	{
		PlaySoundEffect(SoundResource.GetSeButtun02());

		// A side story without a CG url renders an empty list without making a request.
		if (String.IsNullOrEmpty(sideStory.cgImageUrl))
		{
			imageTab.GetComponent<ImageTabContentScript>().RenderViews(new List<string>());
			ActiveTabs(CG_IMAGES_TAB);
		}
		else 
		{
            GetCGImagesByLine();
			ActiveTabs(CG_IMAGES_TAB);
		}
	}

	public override void RenderViews(){}

	public void Show(Image image, SideStory sideStory)
	{
		base.Show();
		Debug.Log("Show sideStory: " + sideStory._id);
		gameObject.SetActive(true);
		this.sideStory = sideStory;
		banner.sprite = image.sprite;
		ResetViews();
    }

	/// <summary>
	/// A read story shows its CG url prefixed with Constants.HOST, or nothing if the url is empty.
	/// An unread story shows the lock placeholder.
	/// </summary>
	private void ShowCGImageOfSideStory()
	{
		imagesC5C6.Clear();
		if (UserData.instance.IsReadedSideStory(sideStory._id))
        {
			if (!String.IsNullOrEmpty(sideStory.cgImageUrl))
			{            
				imagesC5C6.Add(Constants.HOST + sideStory.cgImageUrl);
			}
		}
		else 
		{
            imagesC5C6.Add("Sprites/Game/C-1.2.3.4.5.6/C-3/thmb_still_lock");
		}

		Debug.Log("Show CG image of side story: ");
		if (imagesC5C6.Count > 0)
		{
			Debug.Log("this.imagesC5C6[0]" + imagesC5C6[0]);
		}

		imageTab.GetComponent<ImageTabContentScript>().RenderViews(imagesC5C6);
	}

    private void GetCGImagesByLine()
    {
        imageTab.GetComponent<ImageTabContentScript>().ClearViews();

        int lastReadedLineId = UserData.instance.GetLastReadedSideStoryLineId(sideStory._id);
        
        GameControllerScript.instance.ShowLoadingScreen();

        SideStory.instance.GetCGImagesByLine(GameControllerScript.instance, sideStory._id, lastReadedLineId, (HttpError httpError, List<string> CGImages) =>
        {
            // Cleared before the error check, so an error leaves only the lock placeholder added
            // below.
            imagesC5C6.Clear();
            if (httpError != null)
            {
                GameControllerScript.instance.ShowNotificationScreen(httpError.message);
            }
            else
            {
                foreach (string url in CGImages)
                {
                    if (!String.IsNullOrEmpty(url.Trim()))
                    {
                        imagesC5C6.Add(url);
                    }
                }
            }

            // Check count = 0, display still_lock
            if (imagesC5C6.Count == 0)
            {
                imagesC5C6.Add("Sprites/Game/C-1.2.3.4.5.6/C-3/thmb_still_lock");
            }

            GameControllerScript.instance.HideLoadingScreen();
            imageTab.GetComponent<ImageTabContentScript>().RenderViews(imagesC5C6);
        });
    }
}
