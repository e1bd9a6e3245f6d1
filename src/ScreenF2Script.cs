/*
 * Policy text screen that shows the Android or the iOS version of its text for the running
 * platform. The choice is refreshed each time Show is called, and Escape returns through the
 * controller's F2 back handler.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenF2Script : ScreenBaseScript
{
    public Text androidText;
    public Text iosText;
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

    protected override void OnBack()
    {
        base.OnBack();
        Debug.Log("OnBack");
        GameControllerScript.instance.OnBackFromScreenF2();
    }

    public override void Show()
    {
        base.Show();
        RenderTextPolicy();
        this.gameObject.SetActive(true);

    }

    void RenderTextPolicy()
    {
        // On any other platform, such as the editor, both texts keep the active state they already
        // had.
        if (Application.platform == RuntimePlatform.Android)
        {
            androidText.gameObject.SetActive(true);
            iosText.gameObject.SetActive(false);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            androidText.gameObject.SetActive(false);
            iosText.gameObject.SetActive(true);
        }
    }
}
