/*
 * A static side story screen: its read and prologue buttons both open D1a with no story and this
 * screen as the return target, the F2 button opens the policy screen, and Escape returns to E1.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenE2bScript : ScreenBaseScript
{
    void Start()
    {
        RenderUIOnIPX();

    }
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
        GameControllerScript.instance.GoToScreenE1();
    }

    public void OnReadButtonClick()
    {
        GameControllerScript.instance.GoToScreenD1a(null, this.gameObject);
    }

    public void OnPrologueClicked()
    {
        GameControllerScript.instance.GoToScreenD1a(null, this.gameObject);
    }

    public void OnGotoF2Clicked()
    {
        GameControllerScript.instance.GoToScreenF2(this.gameObject);
    }
}
