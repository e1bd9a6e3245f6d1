/*
 * Confirmation dialog shown after a side story purchase. Show stores a callback and plays the
 * appear animation. OK hides the dialog and reports true, while close and Escape only hide it, so
 * the callback never receives false.
 */
using MyUtils;
using System;
using UnityEngine;
using UnityEngine.UI;

public class ScreenE2cScript : ScreenBaseScript
{
    private Action<bool> callback;

    public GameObject dialog;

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

    void OnBack()
    {
        Debug.Log("OnBack");
        Hide();
    }

    public void Hide()
    {
        dialog.GetComponent<Animator>().SetTrigger(Constants.ANIMATION_DIS_APPEAR);
        // Deactivation waits ANIMATION_DIS_APPEAR_TIME (0.42 s) so the disappear animation can
        // play before the object turns off.
        Timer.Schedule(this, Constants.ANIMATION_DIS_APPEAR_TIME, () =>
        {
            gameObject.SetActive(false);
        });
    }

    public void Show(Action<bool> callback)
    {
        this.gameObject.SetActive(true);
        dialog.GetComponent<Animator>().SetTrigger(Constants.ANIMATION_APPEAR);
        this.callback = callback;
    }

    public void OnOkbutton()
    {
        PlaySoundEffect(SoundResource.GetSeButtun02());
        Hide();
        if (this.callback != null)
        {
            callback(true);
        }
    }

    public void OnCloseButtonClicked()
    {
        PlaySoundEffect(SoundResource.GetSeButtunCancel());
        Hide();
    }
}
