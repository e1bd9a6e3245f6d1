/*
 * Modal message dialog. Show sets the text, enables the close button and plays the appear
 * animation. Hide plays a cancel sound and the disappear animation, then deactivates the object
 * after a fixed delay.
 */
using MyUtils;
using UnityEngine;
using UnityEngine.UI;

public class ScreenNotificationScript : ScreenBaseScript
{
  public Text messageText;
  public Button closeButton;
  public GameObject dialog;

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

  private void OnBack()
  {
    Debug.Log("OnBack");
    Hide();
  }

  public void Hide()
  {
    PlaySoundEffect(SoundResource.GetSeButtunCancel());
    dialog.GetComponent<Animator>().SetTrigger(Constants.ANIMATION_DIS_APPEAR);
    Timer.Schedule(this, Constants.ANIMATION_DIS_APPEAR_TIME, () =>
    {
      gameObject.SetActive(false);
    });
  }

  public void Show(string message)
  {
    messageText.text = message;
    closeButton.gameObject.SetActive(true);
    this.gameObject.SetActive(true);
    dialog.GetComponent<Animator>().SetTrigger(Constants.ANIMATION_APPEAR);
  }

  public void ShowWithoutClose(string message)
  {
    Show(message);
    // This must come after Show, which re-enables the close button. Escape still closes the
    // dialog, because Update calls OnBack either way.
    closeButton.gameObject.SetActive(false);
  }
}
