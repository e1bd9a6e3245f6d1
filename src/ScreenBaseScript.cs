/*
 * Base class for the screen scripts. Show plays a white-out transition, OnBack plays the cancel
 * sound, and the play methods route music and effects through SoundControllerScript at fixed
 * volumes. Subclasses override Show and OnBack and call the base first.
 */
using UnityEngine;
using UnityEngine.UI;


public class ScreenBaseScript : MonoBehaviour
{
    public GameObject body;
    private float marginTop = 100f;

    private float durationWhenShowScreen = 0.35f;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Moves body down by marginTop when Is1608ScreenRatio is true; a subclass method with the same
    /// signature hides this one.
    /// </summary>
    public void RenderUIOnIPX()
    {
        
        if (MyUtils.Utils.Is1608ScreenRatio())
        {
            MyUtils.Utils.MoveDown(body, marginTop);
        }
    }

    public virtual void Show()
    {
        GameControllerScript.instance.screenEffect.GetComponent<ScreenEffectScript>().Show(EffectName.WHITE_OUT,null, durationWhenShowScreen);
    }

    protected virtual void OnBack()
    {
        PlaySoundEffect(SoundResource.GetSeButtunCancel());
    }

    public virtual void OnBackButtonClicked()
    {
        OnBack();
    }

    public virtual void PlayBGM(AudioClip audioClip)
    {
        // Music plays at volume 0.7 and effects at 1.
        SoundControllerScript.instance.PlayBGM(audioClip, 0.7f);
    }

    public virtual void PlaySoundEffect(AudioClip audioClip)
    {
        SoundControllerScript.instance.PlaySoundEffect(audioClip, 1f);
    }
}
