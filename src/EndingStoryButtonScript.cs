/*
 * Shows an ending-story button as locked or unlocked and, once it is unlocked, wires it to open
 * the normal or the special ending story. SetType must be called before SetLock, because SetLock
 * picks both the sprite and the click action from the stored type.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndingStoryButtonScript : MonoBehaviour
{
    public static string ENDING_NORMAL = "ENDING_NORMAL";
    public static string ENDING_SPECIAL = "ENDING_SPECIAL";
    public Button button;
    /// <summary>
    /// Empty until SetType is called; SetLock treats any value other than ENDING_NORMAL, including
    /// empty, as the special ending.
    /// </summary>
    private string type = "";
    void Start()
    {
       
    }

    void Update()
    {
       
    }

    public void SetType(string type)
    {
        this.type = type;
    }

    /// <summary>
    /// A locked button only gets the locked sprite and keeps whatever click listeners it already
    /// had. An unlocked button gets the done sprite and a fresh listener.
    /// </summary>
    public void SetLock(bool isLock) {

        string normalBtnUrl = "Sprites/Game/C-1.2.3.4.5.6/btn_normalend_done";
        string normalBtnLockUrl = "Sprites/Game/C-1.2.3.4.5.6/btn_normalend_yet";
        string specialBtnUrl = "Sprites/Game/C-1.2.3.4.5.6/btn_specialend_done";
        string specialBtnLockUrl = "Sprites/Game/C-1.2.3.4.5.6/btn_specialend_yet";

        string url = normalBtnUrl;
        if (isLock) {
            if (type == ENDING_NORMAL) {
                url = normalBtnLockUrl;
            } else {
                url = specialBtnLockUrl;
            }
        } else {
            if (type == ENDING_NORMAL) {
                url = normalBtnUrl;
                SetClickListener(ENDING_NORMAL);
            } else {
                url = specialBtnUrl;
                SetClickListener(ENDING_SPECIAL);
            }
        }

        button.image.sprite = Resources.Load<Sprite>(url);
    }

    private void SetClickListener(string type) {
        // Clearing first means repeated SetLock(false) calls leave exactly one listener, so one
        // click opens the story once.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(delegate () {
            GameControllerScript.instance.screenC2C3.GetComponent<ScreenC2C3Script>().PlaySoundEffect(SoundResource.GetSeButtun02());
            ScreenB1Script screenB1Script = GameControllerScript.instance.screenB1.GetComponent<ScreenB1Script>();
            if (type == ENDING_NORMAL) {
                screenB1Script.ReadEndingStory(false, GameControllerScript.instance.screenC2C3);
            } else if (type == ENDING_SPECIAL) {
                screenB1Script.ReadEndingStory(true, GameControllerScript.instance.screenC2C3);
            }
        });
    }
}
