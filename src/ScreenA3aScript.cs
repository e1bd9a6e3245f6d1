/*
 * Dialog that displays the id and password passed to RenderUI; Show activates it and plays the
 * appear trigger, and both buttons play a sound and close it through Hide.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ScreenA3aScript : ScreenBaseScript
{
    public Text idTextValue;
    public Text passwordTextValue;
    public GameObject dialog;

    void Start()
    {
        
    }

    void Update()
    {
        
    }

    public void RenderUI(String idText, String passwordText)
    {
        idTextValue.text = idText;
        passwordTextValue.text = passwordText;
    }

    public void Show()
    {
        this.gameObject.SetActive(true);

        dialog.GetComponent<Animator>().SetTrigger(Constants.ANIMATION_APPEAR);
    }

    public void Hide()
    {
        dialog.GetComponent<Animator>().SetTrigger(Constants.ANIMATION_DIS_APPEAR);

        // The object is deactivated only after the disappear animation time, so the closing
        // animation can play first.
        Timer.Schedule(this, Constants.ANIMATION_DIS_APPEAR_TIME, () =>
        {
            this.gameObject.SetActive(false);
        });
    }

    public void OnCloseButtonClicked()
    {
        PlaySoundEffect(SoundResource.GetSeButtunCancel());

        Hide();
    }

    public void OnOkButtonClicked()
    {
        PlaySoundEffect(SoundResource.GetSeButtun02());

        Hide();
    }
}
