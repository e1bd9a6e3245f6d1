/*
 * Dialog that compares the hearts required with the player's current hearts and offers the shop, a
 * recovery path, or closing. Recovery hides this dialog and opens dialog B1a when the player has
 * any kibidango, or dialog B1b otherwise. It hands on the callbacks stored by Show so they fire
 * from whichever dialog follows.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using Newtonsoft.Json;

public class ScreenB1cScript : ScreenBaseScript{
	public Text requiredHeartText;
	public Text currentHeartText;
	public Text marksText;
	public GameObject dialog;
	private GameObject previousScreen;
	private Action onCloseCallback;
	private Action onRecoveredHeartCallback;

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

	public void Show(int requiredHeart, GameObject previousScreen, Action onCloseCallback = null, Action onRecoveredHeartCallback = null){
		this.previousScreen = previousScreen;
		this.onCloseCallback = onCloseCallback;
		this.onRecoveredHeartCallback = onRecoveredHeartCallback;
		requiredHeartText.text = requiredHeart + string.Empty;
		currentHeartText.text = UserData.instance.HeartDisplay ();
		// Places the marks label after the heart text, whose width depends on HeartDisplay's
		// format: text with both "/" and "+" puts it at x 100, "/" alone at 25, and neither at
		// -20.
		if (currentHeartText.text.Contains ("/")) {
			if (currentHeartText.text.Contains ("+")) {
				marksText.GetComponent<RectTransform> ().localPosition = new Vector2 (100, 0);
			} else {
				marksText.GetComponent<RectTransform> ().localPosition = new Vector2 (25f, 0);
			}
		} else {
			marksText.GetComponent<RectTransform> ().localPosition = new Vector2 (-20f, 0);
		}
		gameObject.SetActive (true);
        dialog.GetComponent<Animator>().SetTrigger(Constants.ANIMATION_APPEAR);
        gameObject.transform.SetSiblingIndex(100);
	}

	public void OnShopButtonClicked(){
        PlaySoundEffect(SoundResource.GetSeButtun02());
		GameControllerScript.instance.GoToScreenF1 (previousScreen);
	}

	public void OnRecoverButtonClicked(){
        PlaySoundEffect(SoundResource.GetSeButtun02());
		Hide ();
		if (UserData.instance.kibidango > 0) {
			// B1a receives the recovery callback as its OK callback, so it fires after hearts are
			// restored.
			GameControllerScript.instance.GoToScreenB1a (onCloseCallback, onRecoveredHeartCallback);
		} else {
			// B1b takes only the close callback, plus previousScreen so its OK can open the shop
			// with it.
			GameControllerScript.instance.GoToScreenB1b (this.previousScreen, onCloseCallback);
		}
	}

	public void OnCloseButtonClicked(){
        PlaySoundEffect(SoundResource.GetSeButtunCancel());
		Hide (() => {
			if(onCloseCallback != null) onCloseCallback();
		});
	}
}
