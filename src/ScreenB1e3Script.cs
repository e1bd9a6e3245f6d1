/*
 * Full-text message screen: Show sets the text and activates it, and Hide, also run on Escape,
 * plays the cancel sound and deactivates it at once, without an animation.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Newtonsoft.Json;

public class ScreenB1e3Script : MonoBehaviour{
	public Text messageText;
	public Button closeButton;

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
		SoundControllerScript.instance.PlaySoundEffect(SoundResource.GetSeButtunCancel());
		gameObject.SetActive (false);
	}

	public void Show(string message){
		messageText.text = message;
		gameObject.SetActive (true);
	}
}
