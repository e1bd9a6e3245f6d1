/*
 * Static screen whose only behavior is going back: Escape or its back button calls OnBack, which
 * hands control to the game controller's OnBackFromScreenA4.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Newtonsoft.Json;

public class ScreenA4Script : ScreenBaseScript{

	// Use this for initialization
	void Start () {
		RenderUIOnIPX();

	}

	// Update is called once per frame
	void Update () {
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			OnBack();
		}
	}

    protected override void OnBack()
	{
        base.OnBack();
		Debug.Log ("OnBack");
		GameControllerScript.instance.OnBackFromScreenA4();
	}

    public override void OnBackButtonClicked()
	{
        OnBack();
	}

}
