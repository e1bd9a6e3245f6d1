/*
 * Title screen behaviour. It fits the background sprite to the screen and starts a BGM. Each frame
 * it blinks the tap-to-start image through a small state machine driven by Timer callbacks. Taps
 * and buttons go to other screens through GameControllerScript, each with a matching sound.
 */
using UnityEngine;
using UnityEngine.UI;
using MyUtils;

public class ScreenA1Script : ScreenBaseScript
{
    public Image tapToStartImage;
    public Image backgroundImage;
    public AspectRatioFitter backgroundImageAspectRatioFitter;

    /// <summary>
    /// Starts at 1 so the first Update begins a fade-down; OnEnable resets it so blinking restarts
    /// whenever the screen is shown again.
    /// </summary>
    int tapToStartImageAlpha = 1; //-1: progress, 0: begin, 1: end

    void OnEnable()
    {
        this.tapToStartImageAlpha = 1;
    }

    void Start()
    {
        RenderBackgroundImage();
        PlayBGM(SoundResource.GetBgm01());
    }

    void Update()
    {
        BlinkTapToStartImage();
    }

    public void OnTapScreen()
    {
        Debug.Log("OnTapScreen");

        GameControllerScript.instance.GoToScreenB1();
        PlayBGM(SoundResource.GetBgm02());
        PlaySoundEffect(SoundResource.GetSeButtun03());
    }

    private void BlinkTapToStartImage()
    {
        // Setting -1 before scheduling stops later frames from restarting the fade; each half
        // fades for 1 s and waits 1.2 s, so one blink cycle lasts about 2.4 s.
        if (tapToStartImageAlpha == 1) //end -> begin
        {
            tapToStartImageAlpha = -1;
            tapToStartImage.CrossFadeAlpha(0.2f, 1.0f, false);

            Timer.Schedule(this, 1.2f, () =>
            {
                tapToStartImageAlpha = 0;
            });
        }

        if (tapToStartImageAlpha == 0) //begin -> end
        {
            tapToStartImageAlpha = -1;
            tapToStartImage.CrossFadeAlpha(1.0f, 1.0f, false);

            Timer.Schedule(this, 1.2f, () =>
            {
                tapToStartImageAlpha = 1;
            });
        }
    }

    private void RenderBackgroundImage()
    {
        // The aspect ratio comes from the sprite rect, e.g. 1920 by 1080 gives about 1.78; which
        // side drives the other depends on Utils.Is0403ScreenRatio.
        this.backgroundImageAspectRatioFitter.aspectRatio = backgroundImage.sprite.rect.width / backgroundImage.sprite.rect.height;

        if (Utils.Is0403ScreenRatio())
        {
            this.backgroundImageAspectRatioFitter.aspectMode = AspectRatioFitter.AspectMode.WidthControlsHeight;
        }
        else
        {
            this.backgroundImageAspectRatioFitter.aspectMode = AspectRatioFitter.AspectMode.HeightControlsWidth;
        }
    }

    public void OnPolicyButtonClicked()
    {
        PlaySoundEffect(SoundResource.GetSeButtun02());

        GameControllerScript.instance.GoToScreenA5();
        AdmobController.instance.ShowBanner();
    }

    public void OnSynDataButtonClicked()
    {
        PlaySoundEffect(SoundResource.GetSeButtun02());

        GameControllerScript.instance.GoToScreenA2();
        AdmobController.instance.ShowBanner();
    }    
}
