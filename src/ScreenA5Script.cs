/*
 * Screen that returns to screen A1 on Escape or its back button. Show and OnBackButtonClicked hide
 * the base members with new, so calls made through a ScreenBaseScript reference run the base
 * versions.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Newtonsoft.Json;

public class ScreenA5Script : ScreenBaseScript{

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
		GameControllerScript.instance.GoToScreenA1 ();
	}

    public new void Show(){
		base.Show ();
		gameObject.SetActive (true);
	}

    public void OnBackButtonClicked()
	{
        OnBack();
	}

}
