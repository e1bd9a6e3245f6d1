/*
 * Confirmation dialog: Show stores a callback and plays the appear animation. OK hides the dialog
 * and calls the callback with true, while close only hides it, so the callback never receives
 * false here. Listeners are added once in Start, each button is optional, and Escape is not
 * handled.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using Newtonsoft.Json;

public class ScreenB1gScript : MonoBehaviour{
	private Action<bool> callback;
	public Button okButton;
	public Button closeButton;
	public GameObject dialog;

	void Start () {
		Bind ();
	}

	void Update () {

	}

	private void Hide(){
		dialog.GetComponent<Animator>().SetTrigger(Constants.ANIMATION_DIS_APPEAR);
		Timer.Schedule (this, Constants.ANIMATION_DIS_APPEAR_TIME, () => {
			gameObject.SetActive (false);
		});
	}

	private void Bind(){
		if (okButton != null) {
			okButton.onClick.AddListener (() => {
				OnOkButtonClicked ();
			});
		}
		if (closeButton != null) {
			closeButton.onClick.AddListener (() => {
				Hide();
			});
		}
	}

	private void OnOkButtonClicked()
	{
		Hide ();
		if (callback != null) {
			callback (true);
		}
	}

	public void Show(Action<bool> callback){
		this.callback = callback;
		gameObject.SetActive (true);
        dialog.GetComponent<Animator>().SetTrigger(Constants.ANIMATION_APPEAR);
	}
}
