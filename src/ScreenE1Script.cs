/*
 * Lists side stories as banner buttons in a vertical layout. Start clears existing banners,
 * fetches the list from the server and builds one banner per entry. Each banner's click opens
 * screen E2a for that story, and its bought state comes from UserData. The loading screen stays up
 * until every banner has downloaded its image or turned out to have none, which a shared counter
 * tracks. RefreshPurchasedSideStories re-reads purchase state for banners already built.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScreenE1Script : ScreenBaseScript
{
    public GameObject content;
    VerticalLayoutGroup verticalLayoutGroup;
    // Start is called before the first frame update
    void Start()
    {
        verticalLayoutGroup = content.GetComponent<VerticalLayoutGroup>();
        RenderUIOnIPX();
        RenderSideStories();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {

            OnBack();

        }
    }

    public void RefreshPurchasedSideStories()
    {
        // Every Button under content is treated as a banner, so each must carry a
        // SideStoryBannerScript whose sideStory is set.
        Button[] bannerButtons = content.transform.GetComponentsInChildren<Button>();
        for (var i = 0; i < bannerButtons.Length; i++)
        {
            var bannerButton = bannerButtons[i];
            var bannerScript = bannerButton.GetComponent<SideStoryBannerScript>();
            var sideStory = bannerScript.sideStory;
            if (UserData.instance.IsPurchasedSideStory(sideStory._id))
            {
                bannerScript.SetBought(true);
            }
            else
            {
                bannerScript.SetBought(false);
            }
        }
    }

    void RenderSideStories()
    {
        GameControllerScript.instance.ShowLoadingScreen();

    // Old banners are removed so entries from an earlier render do not stay next to the new ones.
    Button[] bannerButtons = content.transform.GetComponentsInChildren<Button>();
    for (var i = 0; i < bannerButtons.Length; i++)
    {
      var bannerButton = bannerButtons[i];
      Destroy(bannerButton.gameObject);
    }

    SideStory.instance.List(this, (httpError, allSideStories) =>
    {
      if (httpError != null)
      {
        GameControllerScript.instance.HideLoadingScreen();
        GameControllerScript.instance.ShowNotificationScreen(httpError.message);
      }
      else if (allSideStories != null)
      {
        // An empty list still has to dismiss the loading screen, because no banner callback will
        // run to do it.
        if (allSideStories.Count == 0)
        {
          GameControllerScript.instance.HideLoadingScreen();
          return;
        }

        // The image callbacks and the no-image branch share this counter, and whichever brings it
        // to allSideStories.Count hides the loading screen. For example, with 3 stories where the
        // second has no banner, the counter reaches 1 during the loop and reaches 3 only after
        // both downloads return.
        int loadedCount = 0;
        for (var i = 0; i < allSideStories.Count; i++)
        {
          var sideStory = allSideStories[i];

          var prefab = Resources.Load("Prefabs/E1/SideStoryBanner") as GameObject;
          var bannerInstantiate = GameObject.Instantiate(prefab, new Vector3(0, 0, 0), Quaternion.identity);
                    // Starts as not bought; the real state is applied in the image callback, so a
                    // banner without an image keeps this state until RefreshPurchasedSideStories
                    // runs.
                    bannerInstantiate.GetComponent<SideStoryBannerScript>().SetBought(false);
                    bannerInstantiate.transform.SetParent(verticalLayoutGroup.transform, false);
                    bannerInstantiate.GetComponent<SideStoryBannerScript>().SetSideStory(sideStory);
          if (!string.IsNullOrEmpty(sideStory.bannerUrl))
          {
            var bannerImage = bannerInstantiate.GetComponent<Image>();
                        // Left blank until the download callback supplies the sprite.
                        bannerImage.sprite = null;
            new FileHelper().DownLoadImageAndSaveOrGetIfExist(GameControllerScript.instance, Constants.HOST + sideStory.bannerUrl, (sprite) =>
            {

              bannerImage.sprite = sprite;
                                var bannerScript = bannerInstantiate.GetComponent<SideStoryBannerScript>();
                                Debug.Log("sideStory._id : " + sideStory._id);
                                if (UserData.instance.IsPurchasedSideStory(sideStory._id))
                                {
                                    bannerScript.SetBought(true);
                                }
                                else
                                {
                                    bannerScript.SetBought(false);
                                }
              loadedCount++;
              if (loadedCount == allSideStories.Count)
              {
                GameControllerScript.instance.HideLoadingScreen();
              }
            });
          }
          else
          {
                        loadedCount++;
                        if (loadedCount == allSideStories.Count)
                        {
                            GameControllerScript.instance.HideLoadingScreen();
                        }
                        Debug.Log("sideStory._id : " + sideStory._id + " Do not have image banner");
          }


          // sideStory is declared inside the loop body, so each listener captures its own entry,
          // not the last one.
          bannerInstantiate.GetComponent<Button>().onClick.AddListener(() =>
          {
            Debug.Log("RenderEventsBanerView : " + sideStory._id);
            PlaySoundEffect(SoundResource.GetSeButtun02());
            GameControllerScript.instance.GoToScreenE2a(this.gameObject, sideStory._id);
          });

          if (loadedCount == allSideStories.Count)
          {
            GameControllerScript.instance.HideLoadingScreen();
          }
        }

      }
      else
      {
        // When there is neither an error nor a list, it is reported as a connection failure.
        GameControllerScript.instance.HideLoadingScreen();
        GameControllerScript.instance.ShowNotificationScreen(MyI18n.instance.__(MyI18n.CANNOT_CONNECT_TO_SERVER));
      }
    });
  }

  public override void Show()
  {
    base.Show();
    this.gameObject.SetActive(true);
  }

  protected override void OnBack()
  {
    base.OnBack();
    Debug.Log("OnBack");
    GameControllerScript.instance.GoToScreenB1();
  }
}
