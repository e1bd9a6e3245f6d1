/*
 * Shop screen for buying kibidango in fixed amounts. Each button passes its amount. On iOS and
 * Android the matching store product is bought; other platforms grant the amount directly. Success
 * adds the amount to the balance, saves and syncs, then opens the F1a dialog, and failure shows a
 * purchase-failed notice.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class ScreenF1Script : ScreenBaseScript
{
    // Start is called before the first frame update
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

    public override void Show()
    {
        base.Show();
        this.gameObject.SetActive(true);
    }

    protected override void OnBack()
    {
        base.OnBack();
        // Escape is ignored here while the F1a dialog is active, so only that dialog responds.
        if (GameControllerScript.instance.screenF1a.activeSelf)
        {
            return;
        }
        Debug.Log("OnBack");
        GameControllerScript.instance.OnBackFromScreenF1();
    }

    public void OnBuyButtonClicked(int number)
    {
        PlaySoundEffect(SoundResource.GetSeButtun02());
        Debug.Log("OnBuyButtonClicked: " + number);

        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            // The product id ends with the amount; for example, 10 becomes
            // "<packageId>.kibidango.10", so each amount must exist as a store product.
            var code = GameConfig.instance.packageId + ".kibidango." + number;
            GameControllerScript.instance.ShowLoadingScreen();
            Purchaser.instance.BuyProductID(code, (product) =>
            {
                HandelPurchasedSucsess(number);
            }, (product, purchaseFailureReason) =>
            {
                HandelPurchasedFailed(product, purchaseFailureReason);
            });
        }
        else
        {
            HandelPurchasedSucsess(number);
        }
    }

    public void OnGotoF2Clicked()
    {
        GameControllerScript.instance.GoToScreenF2(this.gameObject);
    }

    void HandelPurchasedSucsess(int number)
    {
        // The amount is added as given; for example, a balance of 3 plus a pack of 10 gives 13.
        UserData.instance.kibidango += number;
        UserData.instance.SaveAsJson();
        UserData.instance.SyncDataToServer();

        GameControllerScript.instance.HideLoadingScreen();
        GameControllerScript.instance.GoToScreenF1a();
    }

    void HandelPurchasedFailed(Product product, PurchaseFailureReason purchaseFailureReason)
    {
        GameControllerScript.instance.HideLoadingScreen();
        GameControllerScript.instance.ShowNotificationScreen(MyI18n.instance.__(MyI18n.PURCHASE_FAILED));
    }
}
