/*
 * Dialog that shows the player's current kibidango progress as one of three sprites and lets the
 * player watch a rewarded video ad for a kibidango bonus, up to a daily limit. A granted reward
 * updates UserData, saves and syncs it, and redraws both this dialog and the count on screen B1.
 * Hiding also refreshes screen B1 and deactivates the object after the disappear animation.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine.UI;
using Newtonsoft.Json;

public class ScreenB1dScript : ScreenBaseScript{
	public Image currentKibidangoImage;
	private Sprite kibidangoSprite0;
	private Sprite kibidangoSprite1;
	private Sprite kibidangoSprite2;
	List<Sprite> kibidangoSprites= new List<Sprite>();
	public GameObject dialog;

	void Start () {
	}

	void Update () {
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			OnBack();
		}
	}

	private void LoadKibidangoResource(){
		// Sprites load only once per instance; later calls return at once because the list is
		// already filled.
		if (kibidangoSprites.Count > 0) {
			return;
		}
		string kibidangoPath0 = "Sprites/Game/B-1abcde/B-1-d/icon_kibidango_0";
		string kibidangoPath1 = "Sprites/Game/B-1abcde/B-1-d/icon_kibidango_1";
		string kibidangoPath2 = "Sprites/Game/B-1abcde/B-1-d/icon_kibidango_2";
		kibidangoSprite0 = Resources.Load<Sprite> (kibidangoPath0);
		kibidangoSprite1 = Resources.Load<Sprite> (kibidangoPath1);
		kibidangoSprite2 = Resources.Load<Sprite> (kibidangoPath2);
		kibidangoSprites.Clear ();
		kibidangoSprites.Add (kibidangoSprite0);
		kibidangoSprites.Add (kibidangoSprite1);
		kibidangoSprites.Add (kibidangoSprite2);
	}

	private void OnBack()
	{
		Debug.Log ("OnBack");
		Hide ();
	}

	private void RenderCurrentKibidangoAtB1(){
		ScreenB1Script screenB1Script = GameControllerScript.instance.screenB1.GetComponent<ScreenB1Script> ();
		screenB1Script.RenderCurrentKibidango ();
	}

	public void Hide(){
		PlaySoundEffect(SoundResource.GetSeButtunCancel());
		RenderCurrentKibidangoAtB1 ();
		dialog.GetComponent<Animator>().SetTrigger(Constants.ANIMATION_DIS_APPEAR);
		Timer.Schedule (this, Constants.ANIMATION_DIS_APPEAR_TIME, () => {
			gameObject.SetActive (false);
		});
	}

	public void Show(){
		// Loading must come before rendering, since rendering indexes into the sprite list.
		LoadKibidangoResource ();
		renderCurrentKibidango ();
		gameObject.SetActive (true);
        dialog.GetComponent<Animator>().SetTrigger(Constants.ANIMATION_APPEAR);
	}

	public void OnWatchVideoButtonClicked(){
        PlaySoundEffect(SoundResource.GetSeButtun02());
		int watchedVideoPerDay = UserData.instance.GetWatchedVideoPerDayCount();
		if (watchedVideoPerDay >= Constants.MAX_WATCH_VIDEO_PER_DAY) {
			GameControllerScript.instance.ShowNotificationScreen(MyI18n.instance.__(MyI18n.REACHED_MAX_WATCH_VIDEO_PER_DAY));
		} else {
			
			//For testing
			if (Application.platform == RuntimePlatform.OSXEditor) {
				OnRewarded();
				return;
			}
			// Only the rewarded callback grants the bonus; a failure shows its message, and
			// closing early gives nothing.
			AdmobController.instance.ShowRewardBasedVideo(
				onFailedMessage =>{
					Debug.Log("onFailedMessage: " + onFailedMessage);
					GameControllerScript.instance.ShowNotificationScreen(onFailedMessage);
				},
				onRewardedMessage =>{
					Debug.Log("onRewardedMessage: " + onRewardedMessage);
					OnRewarded();
				},
				onCloseWithoutRewardedMessage =>{
					Debug.Log("onCloseWithoutRewardedMessage: " + onCloseWithoutRewardedMessage);
				}
			);
			Debug.Log ("BonusKibodango: " + UserData.instance.kibidango);
		}
		
	}

	private void OnRewarded(){
		UserData.instance.BonusKibodango (Constants.HEART_1_PER_3);
		UserData.instance.IncreaseWatchedVideoPerDay ();
		UserData.instance.SaveAsJson ();
        UserData.instance.SyncDataToServer();
		Debug.Log ("BonusKibodango: " + UserData.instance.kibidango);
		RenderCurrentKibidangoAtB1 ();
		renderCurrentKibidango ();
	}

	private void renderCurrentKibidango(){
		int kibidangoLeft = UserData.instance.kibidangoLeft;
		Debug.Log("kibidangoLeft: " + UserData.instance.kibidangoLeft);
		// kibidangoLeft picks the sprite by position, so it must be 0, 1 or 2 to match the three
		// loaded sprites.
		currentKibidangoImage.sprite = kibidangoSprites [kibidangoLeft];
	}
}
