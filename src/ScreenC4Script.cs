/*
 * Lists the side stories the user has purchased as clickable banners. Show calls
 * RenderSideStories, which removes the existing banner buttons and fetches all side stories. It
 * keeps those UserData marks as purchased and instantiates a banner prefab for each under the
 * content's vertical layout group. A banner with a url downloads its image asynchronously and
 * opens the C5C6 screen with that image on click. A banner without one shows a missing-data
 * notice. A counter of finished banners decides when the loading screen is hidden.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ScreenC4Script : ScreenBaseScript {
	public GameObject content;
	/// <summary>
	/// Set in Start, and new banners are parented to it inside the server callback, so it must be
	/// assigned by then.
	/// </summary>
	VerticalLayoutGroup verticalLayoutGroup;

    // Use this for initialization
    void Start() {
		verticalLayoutGroup = content.GetComponent<VerticalLayoutGroup>();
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

    protected override void OnBack()
	{
        base.OnBack();
        Debug.Log("OnBack");
		GameControllerScript.instance.OnBackFromScreenC4();
	}

	public override void Show()
	{
		base.Show();
		gameObject.SetActive(true);
		RenderSideStories();
	}

    /// <summary>
    /// Returns a new list in the input order, holding only stories that UserData reports as
    /// purchased.
    /// </summary>
    System.Collections.Generic.List<SideStory> PurchasedSideStories(System.Collections.Generic.List<SideStory> sideStories)
    {
        System.Collections.Generic.List<SideStory> purchasedSideStories = new System.Collections.Generic.List<SideStory>();
                
        foreach (SideStory sideStory in sideStories)
        {
            if (UserData.instance.IsPurchasedSideStory(sideStory._id))
            {
                purchasedSideStories.Add(sideStory);
            }
        }

        return purchasedSideStories;
    }

    void RenderSideStories()
	{
		GameControllerScript.instance.ShowLoadingScreen();

		// Removes the banners from an earlier Show so a repeat visit does not duplicate them.
		foreach (Button button in content.transform.GetComponentsInChildren<Button>())
		{
			Destroy(button.gameObject);
		}

        SideStory.instance.List(this, (HttpError httpError, System.Collections.Generic.List<SideStory> sideStories) => {
			if (httpError != null)
			{
				GameControllerScript.instance.HideLoadingScreen();				
				GameControllerScript.instance.ShowNotificationScreen(httpError.message);
			}
			else if (sideStories != null)
            {
				// Exits when nothing is purchased, which also covers an empty list.
				if (!IsPurchasedAnySideStory(sideStories)) {
					GameControllerScript.instance.HideLoadingScreen();	
					return;
				}

                if (sideStories.Count == 0)
				{
					GameControllerScript.instance.HideLoadingScreen();					
					return;
				}                

				// Filter purchased side story
                System.Collections.Generic.List<SideStory> purchasedSideStories = PurchasedSideStories(sideStories);

                // Counts banners that are finished: a banner without a url counts at once, one
                // with a url counts when its download returns. With 3 purchased stories and one
                // lacking a url, the loop leaves 1 and the downloads bring it to 3, so the last
                // download hides the loading screen. If all banners lack urls, the check at the
                // end of the final iteration hides it instead.
                int loadedSideStory = 0;
				for (int i = 0; i < purchasedSideStories.Count; i++)
				{
					SideStory purchasedSideStory = purchasedSideStories[i];
					GameObject bannerObject = UnityEngine.Resources.Load("Prefabs/E1/SideStoryBanner") as GameObject;
					GameObject bannerInstantiate = Instantiate(bannerObject, new Vector3(0, 0, 0), Quaternion.identity);
					// The banner is marked not bought until its image arrives, and the download
					// callback then sets it to true.
					bannerInstantiate.GetComponent<SideStoryBannerScript>().SetBought(false);
					bannerInstantiate.transform.SetParent(verticalLayoutGroup.transform, false);
					if (!String.IsNullOrEmpty(purchasedSideStory.bannerUrl))
                    {
						Image bannerImage = bannerInstantiate.GetComponent<Image>();
                        bannerImage.sprite = null;

                        new FileHelper().DownLoadImageAndSaveOrGetIfExist(this, Constants.HOST + purchasedSideStory.bannerUrl, (Sprite sprite) =>
                        {
                            ++loadedSideStory;                                
                            bannerImage.sprite = sprite;
                            bannerInstantiate.GetComponent<SideStoryBannerScript>().SetBought(true);

							if (loadedSideStory == purchasedSideStories.Count)
							{								
								GameControllerScript.instance.HideLoadingScreen();
							}
                        });
                        // purchasedSideStory is declared inside the loop, so each listener
                        // captures its own story.
                        bannerInstantiate.GetComponent<Button>().onClick.AddListener(() => {
				            Debug.Log("RenderEventsBanerView : " + purchasedSideStory._id);
                            PlaySoundEffect(SoundResource.GetSeButtun02());
				            GameControllerScript.instance.GoToScreenC5C6(gameObject, bannerImage, purchasedSideStory);
                        });
                    }
					else
					{
						++loadedSideStory;
                        bannerInstantiate.GetComponent<Button>().onClick.AddListener(() => {
                            GameControllerScript.instance.ShowNotificationScreen(MyI18n.instance.__(MyI18n.DATA_IS_MISSING));
                        });
					}

					if (loadedSideStory == purchasedSideStories.Count)
                    {
                        GameControllerScript.instance.HideLoadingScreen();
                    }
				}
			}
			else
			{
				GameControllerScript.instance.HideLoadingScreen();			
				GameControllerScript.instance.ShowNotificationScreen(MyI18n.instance.__(MyI18n.CANNOT_CONNECT_TO_SERVER));
			}
		});
	}

    /// <summary>
    /// Returns false for null or empty input and stops at the first purchased story.
    /// </summary>
    private bool IsPurchasedAnySideStory(System.Collections.Generic.List<SideStory> sideStories)
    {        
        bool isPurchasedAnySideStory = false;

        if (sideStories != null && sideStories.Count > 0)
        {
            for (int i = 0; i < sideStories.Count; i++)
            {
                SideStory sideStory = sideStories[i];

                if (UserData.instance.IsPurchasedSideStory(sideStory._id))
                {
                    isPurchasedAnySideStory = true;
                    break;
                }
            }
        }

        return isPurchasedAnySideStory;
    }
}
