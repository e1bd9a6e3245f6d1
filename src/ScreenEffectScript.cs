/*
 * Full-screen overlay that fades an image's alpha for black-out or white-out transitions, then
 * deactivates itself and runs the caller's onDone callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenEffectScript : MonoBehaviour
{
    public Image image;

    private const float DEFAULT_DURATION = 1f;

    /// <summary>
    /// Read when the timer fires, not when the timer was scheduled, so a later Show replaces the
    /// callback of a fade still running.
    /// </summary>
    private System.Action onDone = null;

    void Start()
    {
        
    }

    void Update()
    {
        
    }

    public void Show(string effectName, System.Action onDone = null, float duration = DEFAULT_DURATION)
    {
        gameObject.SetActive(true);
        this.onDone = onDone;

        // Names are compared ignoring case; any other name, null included, skips the fade and
        // calls onDone at once, leaving the object active.
        if (string.Compare(effectName, EffectName.BLACK_OUT, true) == 0)
        {
            this.BlackOutEffect(duration);
        }
        else if (string.Compare(effectName, EffectName.WHITE_OUT, true) == 0)
        {
            this.WhiteOutEffect(duration);
        }
        else {
            if (onDone != null)
                onDone();
        }
    }

    public void BlackOutEffect(float duration)
    {
        ChangeImageAlpha(0, 1, duration);
    }

    public void WhiteOutEffect(float duration)
    {
        ChangeImageAlpha(1, 0, duration);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    private void ChangeImageAlpha(float alphaBegin, float alphaEnd, float duration)
    {
        image.canvasRenderer.SetAlpha(alphaBegin);
        image.CrossFadeAlpha(alphaEnd, duration, false);

        // Waits 0.2 s beyond the fade length before hiding, e.g. 1.2 s for the default 1 s.
        Timer.Schedule(this, duration + 0.2f, () =>
        {
            gameObject.SetActive(false);

            if (onDone != null)
                onDone();
        });
    }
}
