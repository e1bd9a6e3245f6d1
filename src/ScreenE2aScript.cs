/*
 * Shows one side story's detail page and handles buying and reading it. Show fetches the story by
 * id through RenderView, which stores it in sideStory, loads the thumbnail and picks the price or
 * read button sprite. The buy button opens the story if it is owned. Otherwise it starts a store
 * purchase on iOS and Android, while other platforms grant the story at once. A successful
 * purchase marks, saves and syncs ownership, then opens the E2c dialog, whose OK starts reading.
 */
using UnityEngine;
using UnityEngine.UI;
using MyUtils;
using UnityEngine.Purchasing;

public class ScreenE2aScript : ScreenBaseScript
{
    public Image thumbImage;
    public GameObject bottomContainer;
    public Image titleImage;

    /// <summary>
    /// Null until a RenderView fetch succeeds; the buy button does nothing while it is null.
    /// </summary>
    SideStory sideStory;

    public Button priceButton;
    void Start()
    {
        RenderUIOnIPX();
        RenderUIOnShortScreen();
    }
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
        // While the E2c dialog is open, Escape is left to that dialog instead of leaving this
        // screen.
        if (GameControllerScript.instance.screenE2c.activeSelf)
        {
            return;
        }
        GameControllerScript.instance.OnBackFromScreenE2a();
    }

    public void Show(string sideStoryId)
    {
        Debug.Log("sideStoryId: " + sideStoryId);
        // An empty id leaves the screen hidden and keeps any previously loaded story in sideStory.
        if (string.IsNullOrEmpty(sideStoryId))
        {
            return;
        }
        RenderView(sideStoryId);
        this.gameObject.SetActive(true);
    }

    public void OnBuyItemButtonClickWithSound()
    {
        PlaySoundEffect(SoundResource.GetSeButtun03());
        OnBuyItemButtonClick();
    }

    public void OnBuyItemButtonClick()
    {
        if (this.sideStory == null)
        {
            return;
        }
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            if (UserData.instance.IsPurchasedSideStory(this.sideStory._id))
            {
                ReadSideStory(this.sideStory, this.gameObject);
            }
            else
            {
                if (this.sideStory != null)
                {
                    // The store product id joins the package id, a fixed segment and the price.
                    // For example, price 120 gives "<packageId>.side_story.120", so each price
                    // tier maps to one store product.
                    var code = GameConfig.instance.packageId + ".side_story." + this.sideStory.price;
                    GameControllerScript.instance.ShowLoadingScreen();
                    Purchaser.instance.BuyProductID(code, (product) =>
                    {
                        HandelPurchasedSucsess(product);
                    }, (product, purchaseFailureReason) =>
                    {
                        HandelPurchasedFailed(product, purchaseFailureReason);
                    });
                }
            }
        }
        else
        {
            if (UserData.instance.IsPurchasedSideStory(this.sideStory._id))
            {
                ReadSideStory(this.sideStory, this.gameObject);
            }
            else
            {
                // On platforms other than iOS and Android the store is skipped and the story
                // counts as bought.
                HandelPurchasedSucsess(null);
            }
        }
    }

    public void OnPrologueClicked()
    {
        PlaySoundEffect(SoundResource.GetSeButtun02());
        ReadPrologueOfSideStory(this.sideStory, this.gameObject);
    }

    void ReadPrologueOfSideStory(SideStory sideStory, GameObject previousScreen)
    {
        // At least one prologue line is required; otherwise a data-missing notice is shown instead
        // of opening the reader.
        if (sideStory.prologueLines != null && sideStory.prologueLines.Count > 0)
        {
            ScreenB1Script screenB1 = GameControllerScript.instance.screenB1.GetComponent<ScreenB1Script>();
            screenB1.ReadPrologueOfSideStory(sideStory, this.gameObject);
        }
        else
        {
            GameControllerScript.instance.ShowNotificationScreen(MyI18n.instance.__(MyI18n.DATA_IS_MISSING));
        }
    }

    void ReadSideStory(SideStory sideStory, GameObject previousScreen)
    {
        if (sideStory.lines != null && sideStory.lines.Count > 0)
        {
            ScreenB1Script screenB1 = GameControllerScript.instance.screenB1.GetComponent<ScreenB1Script>();
            screenB1.ReadSideStory(sideStory, previousScreen);
        }
        else
        {
            GameControllerScript.instance.ShowNotificationScreen(MyI18n.instance.__(MyI18n.DATA_IS_MISSING));
        }
    }

    public void OnGotoF2Clicked()
    {
        GameControllerScript.instance.GoToScreenF2(this.gameObject);
    }

    void HandelPurchasedSucsess(Product product)
    {
        // Ownership is recorded, saved and synced before the dialog appears, so the read button
        // already shows if the player closes the dialog. The product argument is not used, and it
        // is null when this runs off-device.
        UserData.instance.MarkPurchasedSideStory(this.sideStory._id);
        UserData.instance.SaveAsJson();
        UserData.instance.SyncDataToServer();
        ShowPurchasedButton();
        GameControllerScript.instance.HideLoadingScreen();

        // Reading starts only when the dialog reports true; its close button does not call back at
        // all.
        GameControllerScript.instance.GoToScreenE2c((isOk) =>
        {
            if (isOk)
            {
                ReadSideStory(this.sideStory, this.gameObject);
            }
        }
        );
    }

    void HandelPurchasedFailed(Product product, PurchaseFailureReason purchaseFailureReason)
    {
        GameControllerScript.instance.HideLoadingScreen();
        GameControllerScript.instance.ShowNotificationScreen(MyI18n.instance.__(MyI18n.PURCHASE_FAILED));
    }

    void ShowPurchasedButton()
    {
        Sprite newSprite = Resources.Load<Sprite>("Sprites/Game/E-1.2/E-2/btn_readextrastory");
        priceButton.image.sprite = newSprite;
    }

    void RenderView(string sideStoryId)
    {
        GameControllerScript.instance.ShowLoadingScreen();
        // Cleared first so the previous story's thumbnail is not shown while the fetch runs.
        this.thumbImage.sprite = null;
        SideStory.instance.Get(GameControllerScript.instance, sideStoryId, (httpError, sideStory) =>
        {
            if (httpError != null)
            {
                GameControllerScript.instance.HideLoadingScreen();
                GameControllerScript.instance.ShowNotificationScreen(httpError.message);
            }
            else if (sideStory != null)
            {
                this.sideStory = sideStory;
                if (!string.IsNullOrEmpty(sideStory.imageUrl))
                {
                    // The spinner covers the thumbnail until the image arrives, and the loading
                    // screen is hidden in that same callback.
                    var spinner = SpinnerLoadingManager.instance.Show(this, this.thumbImage.gameObject);
                    new FileHelper().DownLoadImageAndSaveOrGetIfExist(GameControllerScript.instance, Constants.HOST + sideStory.imageUrl, (sprite) =>
                    {
                        this.thumbImage.sprite = sprite;
                        spinner.SetActive(false);
                        GameControllerScript.instance.HideLoadingScreen();
                    });
                }
                else
                {
                    this.thumbImage.sprite = null;
                    GameControllerScript.instance.HideLoadingScreen();
                }

                // The button art depends on ownership. An unowned story loads a sprite named by
                // its price, for example btn_buyextrastory_120 for price 120, so each price needs
                // a matching sprite under Resources.
                if (UserData.instance.IsPurchasedSideStory(sideStoryId))
                {
                    ShowPurchasedButton();
                }
                else
                {
                    Sprite newSprite = Resources.Load<Sprite>("Sprites/Game/E-1.2/E-2/btn_buyextrastory_" + sideStory.price);
                    priceButton.image.sprite = newSprite;
                }


            }
            else
            {
                GameControllerScript.instance.HideLoadingScreen();
                GameControllerScript.instance.ShowNotificationScreen(MyI18n.instance.__(MyI18n.CANNOT_PARSE_DATA_RESPONSE_FROM_SERVER));
            }
        });
    }

    void RenderUIOnShortScreen()
    {
        // When Utils.Is0403ScreenRatio holds, the title is hidden and the price button is moved up
        // by 110 to fit.
        if (MyUtils.Utils.Is0403ScreenRatio())
        {
            titleImage.gameObject.SetActive(false);
            MyUtils.Utils.MoveUp(priceButton.gameObject, 110);
        }
    }
}
