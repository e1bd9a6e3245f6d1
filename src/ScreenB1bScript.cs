/*
 * Dialog with a close action and an OK action that opens shop screen F1, passing along the screen
 * that opened this dialog; OK does not hide the dialog itself. Closing plays the disappear
 * animation, deactivates the object after the animation time, then runs the stored close callback.
 * Show must run first, since it sets both the callback and the previous screen.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using Newtonsoft.Json;

public class ScreenB1bScript : ScreenBaseScript{
	private GameObject previousScreen;
	public GameObject dialog;
	private Action onCloseCallback;

	void Start () {
	}

	void Update () {
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			OnBack();
		}
	}

	private void OnBack()
	{
		Debug.Log ("OnBack");
		Hide ();
	}

	public void Hide(Action onHiden = null){
		dialog.GetComponent<Animator>().SetTrigger(Constants.ANIMATION_DIS_APPEAR);
		Timer.Schedule (this, Constants.ANIMATION_DIS_APPEAR_TIME, () => {
			gameObject.SetActive (false);
			if(onHiden != null) onHiden();
		});
	}

	public void Show(GameObject previousScreen, Action onCloseCallback = null){
		this.onCloseCallback = onCloseCallback;
		this.previousScreen = previousScreen;
		gameObject.SetActive (true);
        dialog.GetComponent<Animator>().SetTrigger(Constants.ANIMATION_APPEAR);
        gameObject.transform.SetSiblingIndex(100);
	}

	public void OnOkbutton(){
        PlaySoundEffect(SoundResource.GetSeButtun02());
		GameControllerScript.instance.GoToScreenF1 (previousScreen);
	}

	public void OnCloseButtonClicked(){
        PlaySoundEffect(SoundResource.GetSeButtunCancel());
		Hide (() => {
			if(onCloseCallback != null) onCloseCallback();
		});
	}
}
