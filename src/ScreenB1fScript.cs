/*
 * Dialog that ScreenB1a opens when hearts are already full. OK and hide both close it with the
 * disappear animation, differing only in their sound. Because the class derives straight from
 * MonoBehaviour, it plays those sounds through screen B1's ScreenB1Script.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Newtonsoft.Json;

public class ScreenB1fScript : MonoBehaviour{
	public GameObject dialog;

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

	public void Hide(){
		dialog.GetComponent<Animator>().SetTrigger(Constants.ANIMATION_DIS_APPEAR);
		Timer.Schedule (this, Constants.ANIMATION_DIS_APPEAR_TIME, () => {
			gameObject.SetActive (false);
		});
	}

	public void Show(){
		gameObject.SetActive (true);
        dialog.GetComponent<Animator>().SetTrigger(Constants.ANIMATION_APPEAR);
	}

	public void OnOkbutton(){
		GameControllerScript.instance.screenB1.GetComponent<ScreenB1Script> ().PlaySoundEffect (SoundResource.GetSeButtun02());
		Hide ();
	}

	public void OnHideButtonClicked(){
		GameControllerScript.instance.screenB1.GetComponent<ScreenB1Script> ().PlaySoundEffect (SoundResource.GetSeButtunCancel());
		Hide ();
	}
}
