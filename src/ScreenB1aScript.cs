/*
 * Dialog that shows the player's kibidango count and, on OK, spends it to restore hearts through
 * UserData.RecoverStrength. Show stores the close and OK callbacks for the next button press. Hide
 * plays the disappear animation, deactivates the object after the animation time, then runs an
 * optional callback. When hearts are already at the maximum, OK only closes the dialog and opens
 * screen B1f.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using Newtonsoft.Json;

public class ScreenB1aScript : ScreenBaseScript{
	public Text kibidangoText;
	public GameObject dialog;
	private Action onCloseCallback;
	private Action onOkCallback;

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
		// Refreshes the count on screen B1 at once, while deactivation waits for the timer.
		RenderCurrentKibidangoAtB1 ();
	}


	public void Show(Action onCloseCallback = null, Action onOkCallback = null){
		this.onCloseCallback = onCloseCallback;
		this.onOkCallback = onOkCallback;
		kibidangoText.text = UserData.instance.kibidango + string.Empty;
		gameObject.SetActive (true);
        dialog.GetComponent<Animator>().SetTrigger(Constants.ANIMATION_APPEAR);
        gameObject.transform.SetSiblingIndex(100);
	}

	public void OnOkbutton(){
        PlaySoundEffect(SoundResource.GetSeButtun02());
		int currentHeart = UserData.instance.heart;

		if (currentHeart >= Constants.MAX_HEART) {
			Hide(() => {
				if(onOkCallback != null) onOkCallback();
				GameControllerScript.instance.GoToScreenB1f();
			});
			//We don't need to do anything relate to HeartContainerScript.instance.RenderHearts();
		} else {
			UserData.instance.RecoverStrength ();
			Hide(() => {
				if(onOkCallback != null) onOkCallback();
			});
			// Hearts are redrawn right after recovery, before the closing animation ends and
			// before the OK callback runs.
			HeartContainerScript.instance.RenderHearts(UserData.instance.heart, UserData.instance.heartLeft);
		}
	}

	public void OnCloseButtonClicked(){
        PlaySoundEffect(SoundResource.GetSeButtunCancel());
		Hide(() => {
			if(onCloseCallback != null) onCloseCallback();
		});
	}

	private void RenderCurrentKibidangoAtB1(){
		ScreenB1Script screenB1Script = GameControllerScript.instance.screenB1.GetComponent<ScreenB1Script> ();
		screenB1Script.RenderCurrentKibidango ();
	}
}
