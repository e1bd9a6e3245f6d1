/*
 * Toggles an episode button between its normal and selected look and, on click, opens or closes
 * the linked story scroll view. The button's own selected state and the scroll view's active state
 * are tracked separately, and the click handler flips both.
 */
using UnityEngine;
using UnityEngine.UI;

public class EpisodeButtonScript : MonoBehaviour
{
    public Text text;
    public Button button;
    private bool isActive = false;
    /// <summary>
    /// Hex colour for the label in the unselected state; the selected state uses white.
    /// </summary>
    private string textButtonColor = "431308";
    void Start()
    {
       
    }

    void Update()
    {
       
    }

    public void SetText(string text) {
        this.text.text = text;
    }

    public void SetActive(bool isActive) {
        this.isActive = isActive;
        string url = "Sprites/Game/C-1.2.3.4.5.6/C-2/btn_epi_nomal";
        string activeUrl = "Sprites/Game/C-1.2.3.4.5.6/C-2/btn_epi_select";

        string newUrl = url;
        if (isActive) {
            newUrl = activeUrl;
            text.color = Color.white;
        } else {
            newUrl = url;
            text.color = MyUtils.Utils.HexToColor(textButtonColor);
        }
        button.image.sprite = Resources.Load<Sprite>(newUrl);
    }

    public bool IsActive() {
        return this.isActive;
    }

    /// <summary>
    /// Opening activates the scroll view before it triggers the scroll-on animation. Closing runs
    /// the scroll-off animation first and deactivates the view only after
    /// Constants.TIME_TO_CLOSE_SCROLL, so the animation plays on an active object.
    /// </summary>
    public void SetClickListener(GameObject storyContainerScrollView) {
        button.onClick.AddListener(delegate () {
            GameControllerScript.instance.screenC2C3.GetComponent<ScreenC2C3Script>().PlaySoundEffect(SoundResource.GetSeButtun02());
            bool isActive = IsActive();
            SetActive(!isActive);
            bool storyContainerIsActive = storyContainerScrollView.GetComponent<StoryContainerScrollViewScript>().IsActive();
            if (!storyContainerIsActive) {
                storyContainerScrollView.GetComponent<StoryContainerScrollViewScript>().SetActive(!storyContainerIsActive);
                storyContainerScrollView.GetComponent<Animator>().SetTrigger(Constants.ANIMATION_SCROLL_ON);
            } else {
                // The button stays disabled during the close delay, so a second click cannot start
                // another toggle before the scheduled deactivation runs.
                button.interactable = false;
                storyContainerScrollView.GetComponent<Animator>().SetTrigger(Constants.ANIMATION_SCROLL_OFF);
                Timer.Schedule(GameControllerScript.instance, Constants.TIME_TO_CLOSE_SCROLL, () =>
                {
                    storyContainerScrollView.GetComponent<StoryContainerScrollViewScript>().SetActive(!storyContainerIsActive);
                    button.interactable = true;
                });
            }
        });
    }
}
