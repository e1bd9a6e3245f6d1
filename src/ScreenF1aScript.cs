/*
 * Dialog shown after a kibidango purchase. Show plays its appear animation, and close and Escape
 * hide it through the disappear animation and a timed deactivation. UseKibidango hides it,
 * switches to screen B1 and calls that screen's OnAddHeart.
 */
using UnityEngine;
using MyUtils;

public class ScreenF1aScript : ScreenBaseScript
{
    public GameObject dialog;
    // Start is called before the first frame update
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

    public void OnBack()
    {
        Debug.Log("OnBack");

        Hide();
    }

    public void Hide()
    {
        dialog.GetComponent<Animator>().SetTrigger(Constants.ANIMATION_DIS_APPEAR);
        Timer.Schedule(this, Constants.ANIMATION_DIS_APPEAR_TIME, () =>
        {
            gameObject.SetActive(false);
        });
    }

    public void OnCloseButtonClicked()
    {
        PlaySoundEffect(SoundResource.GetSeButtunCancel());
        Hide();
    }

    public void Show()
    {
        this.gameObject.SetActive(true);
        dialog.GetComponent<Animator>().SetTrigger(Constants.ANIMATION_APPEAR);
    }

    public void UseKibidango()
    {
        PlaySoundEffect(SoundResource.GetSeButtun02());
        // The hide is only scheduled, so the dialog fades out while B1 is already being shown.
        Hide();
        GameControllerScript.instance.GoToScreenB1();
        ScreenB1Script screenB1 = GameControllerScript.instance.screenB1.GetComponent<ScreenB1Script>();
        screenB1.OnAddHeart();
    }
}
