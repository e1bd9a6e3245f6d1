/*
 * Album menu. Escape or the back button returns to B1 after the cancel sound. The two buttons play
 * a click and open the main story album or, passing this screen's object, the side story screen.
 */
using UnityEngine;


public class ScreenC1Script : ScreenBaseScript
{
    // Use this for initialization
    void Start()
    {
        // Uses the base RenderUIOnIPX, which moves body.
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
        GameControllerScript.instance.GoToScreenB1();
    }

    public void OnMainStoryClicked()
    {
        PlaySoundEffect(SoundResource.GetSeButtun02());
        GameControllerScript.instance.GoToScreenC2C3();
    }

    public void OnSideStoryClicked()
    {
        PlaySoundEffect(SoundResource.GetSeButtun02());
        GameControllerScript.instance.GoToScreenC4(this.gameObject);
    }

    public override void Show()
    {
        base.Show();
        this.gameObject.SetActive(true);
    }
}
