/*
 * Message dialog that shows a message's title, body, link and optional banner image, with a
 * do-not-show-again checkbox and an optional side-story button. Show fills the UI from a Message
 * and cuts title and body to a short preview. It skips the dialog entirely, calling OnClose at
 * once, when the message was marked earlier. Tapping title or body opens the full text on screen
 * B1e3, and OK hides the dialog, calls OnClose, then saves and syncs UserData.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using Newtonsoft.Json;

public class ScreenB1e1Script : MonoBehaviour{
	public Image bannerImage;
	public RawImage bannerImageRaw;
	public Button checkedButton;
	public Button noneCheckedButton;
	public Button linkButton;
	public Text title;
	public Text content;
	public Text linkText;
	public Text linkTextUnderLine;
	public Image checkboxImage;
	public Button sideStoryButton;
	public Button okButton;
	public GameObject bottom;
	public GameObject dialog;
	private Message message;
	private Action<string> OnClose;
	private bool isCheckedCheckBox;
	private bool isSetUiForIphoneX;
	private GameObject spinnerInstantiate;
	private string moreString = "...";
	/// <summary>
	/// A preview line holds this many characters; the body preview keeps at most two lines, the
	/// title one.
	/// </summary>
	private int maxCharacterOfOneLine = 16;
	private bool needToMoveUpMessage = true;

	void Start () {
		Bind ();
	}

	void Update () {
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			OnBack();
		}
	}

	public void ReloadUI(){
		isCheckedCheckBox = false;
		RenderCheckBox ();
	}

	private void OnBack()
	{
		//Do not allow back to handle back on the full message screen.
		if (GameControllerScript.instance.screenB1e3.activeSelf) {
			return;
		}
		Debug.Log ("OnBack");
		OnOkButtonClicked ();
	}

	private void Bind(){
		content.GetComponent<Button> ().onClick.AddListener (() => {
			SoundControllerScript.instance.PlaySoundEffect(SoundResource.GetSeButtun02());
			DisplayFullMessage(message.content);
		});

		title.GetComponent<Button> ().onClick.AddListener (() => {
			SoundControllerScript.instance.PlaySoundEffect(SoundResource.GetSeButtun02());
			DisplayFullMessage(message.title);
		});


		checkedButton.onClick.AddListener (() => {
			OnDoNotShowAgainClick();
		});

		noneCheckedButton.onClick.AddListener (() => {
			OnDoNotShowAgainClick();
		});

		linkButton.onClick.AddListener (() => {
			OnLinkClicked();
		});


		sideStoryButton.onClick.AddListener (() => {
			SoundControllerScript.instance.PlaySoundEffect(SoundResource.GetSeButtun02());
			OnGoToSideStoryButtonClicked();
		});


		okButton.onClick.AddListener (() => {
			SoundControllerScript.instance.PlaySoundEffect(SoundResource.GetSeButtun02());
			OnOkButtonClicked();
		});
	}

	public void Hide(){
		dialog.GetComponent<Animator>().SetTrigger(Constants.ANIMATION_DIS_APPEAR);
		Timer.Schedule (this, Constants.ANIMATION_DIS_APPEAR_TIME, () => {
			gameObject.SetActive (false);
		});
	}

	private void DisplayContentText(){
		string text = content.text;
		string displayText = text;
		// Only text longer than two lines' worth (32 characters) is shortened; shorter text stays
		// as is even with several lines. Example: a 40-character body with no line break becomes
		// its first 32 characters plus "...".
		if (text.Length > maxCharacterOfOneLine * 2) {
			text = content.text.Substring (0, maxCharacterOfOneLine * 2);
			string[] texts = text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
			Debug.Log ("text: " + text);
			Debug.Log ("texts: " + texts.Length);
			foreach(string t in texts){
				Debug.Log("t: " + t);
			}
			// Keeps two lines, unless the first is over 16 characters, which is then kept alone;
			// otherwise a second line over 16 is cut to 16. Example: "Hello", a newline, then 26
			// characters shows "Hello", a newline, the first 16 of those characters, and "...".
			if (texts.Length >= 2) {
				displayText = texts [0] + "\n" + texts [1];
				if (texts [0].Length > maxCharacterOfOneLine) {
					displayText = texts [0];
				} else if (texts [1].Length > maxCharacterOfOneLine) {
					texts [1] = texts [1].Substring (0, maxCharacterOfOneLine);
					displayText = texts [0] + "\n" + texts [1];
				}
				displayText += moreString;
			} else {
				displayText = text + moreString;
			}

		}
		content.text = displayText;
	}

	private void DisplayTitleText(){
		string text = title.text;
		string displayText = text;
		// Example: a 20-character title becomes its first 16 characters plus "...", 19 in all.
		if (text.Length > maxCharacterOfOneLine) {
			displayText = text.Substring (0, maxCharacterOfOneLine);
			displayText += moreString;
		}
		title.text = displayText;
	}

	public void DisplayFullMessage(string text){
		Debug.Log ("Full message: " + text);
		GameControllerScript.instance.GoToScreenB1e3 (text.Trim ());
	}

	public void Show(Message message, Action<string> OnClose){
		// Resets the checkbox to unchecked for every message shown.
		ReloadUI ();
		this.message = message;
		this.OnClose = OnClose;
		title.text = message.title.Trim ();
		content.text = message.content.Trim ();
		linkText.text = message.linkText.Trim ();
		checkboxImage.gameObject.SetActive (message.isShowCheckbox);
		sideStoryButton.gameObject.SetActive (message.isShowSideStoryButton);
		DisplayContentText ();
		DisplayTitleText ();
		string underLine = String.Empty;
		bool isNumber = false;
		// Builds the underline from the raw, untrimmed link text: one underscore per digit, two
		// per other character.
		for (int i = 0; i < message.linkText.Length; i++) {
			int digit = 0;
			if (int.TryParse (message.linkText [i] + "", out digit)) {
				underLine += "_";
				isNumber = true;
			} else {
				underLine += "__";
			}
		}
		// With any digit, one extra underscore is added; otherwise removing "_x" drops one.
		// Example: "Go" gives "____", then "___"; "a1" gives "___", then "____"; empty text gives
		// nothing.
		if (isNumber == true) {
			underLine += "_";
		} else {
			underLine += "x";
			underLine = underLine.Replace ("_x", String.Empty);
			underLine = underLine.Replace ("x", String.Empty);
		}
		linkTextUnderLine.text = underLine;
		RenderCheckBox ();
		if (!string.IsNullOrEmpty (message.imageUrl)) {
			string endpoint = Constants.HOST + message.imageUrl;
			// Clears the previous banner so it does not show while the new image downloads; the
			// spinner is created once and reused.
			bannerImage.sprite = null;
			bannerImageRaw.texture = null;
			if (spinnerInstantiate == null) {
				spinnerInstantiate = SpinnerLoadingManager.instance.Show (this, bannerImageRaw.gameObject);
			} else {
				spinnerInstantiate.SetActive (true);
			}
			new FileHelper ().DownLoadImageAndSaveOrGetTextureIfExist (GameControllerScript.instance, endpoint, (Texture texture) => {
				bannerImageRaw.texture = texture;
				spinnerInstantiate.SetActive (false);
			});

			//Iphone X
			if (MyUtils.Utils.Is1608ScreenRatio () && isSetUiForIphoneX == false && bottom != null) {
				MyUtils.Utils.MoveUp (bottom, 220f);
				isSetUiForIphoneX = true;
			}

			if (MyUtils.Utils.Is0403ScreenRatioRight () && needToMoveUpMessage == true) {
				MyUtils.Utils.MoveUp (dialog, 220);
				if (bottom != null) {
					MyUtils.Utils.MoveDown (bottom, 110);
				}
				needToMoveUpMessage = false;
			}

			if (MyUtils.Utils.Is0302SreenRatio () && needToMoveUpMessage == true) {
				MyUtils.Utils.MoveUp (dialog, 220);
				if (bottom != null) {
					MyUtils.Utils.MoveDown (bottom, 80);
				}
				needToMoveUpMessage = false;
			}

		}

		

		// A message marked as prevented is not shown; OnClose still runs at once.
		if(!UserData.instance.IsPreventMessage(message._id)){
			gameObject.SetActive (true);
			dialog.GetComponent<Animator>().SetTrigger(Constants.ANIMATION_APPEAR);
		} else {
			OnClose(null);
		}
	}

	/// <summary>
	/// Each click writes the block mark to UserData at once. It is saved on OK (or back).
	/// </summary>
	private void OnDoNotShowAgainClick()
	{
		SoundControllerScript.instance.PlaySoundEffect(SoundResource.GetSeButtun02());
		isCheckedCheckBox = !isCheckedCheckBox;
		if (isCheckedCheckBox) {
			UserData.instance.MarkPreventMessage (message._id);
		} else {
			UserData.instance.UnMarkPreventMessage (message._id);
		}
		RenderCheckBox ();
	}

	private void RenderCheckBox(){
		if (isCheckedCheckBox) {
			checkedButton.gameObject.SetActive (true);
			noneCheckedButton.gameObject.SetActive (false);
		} else {
			noneCheckedButton.gameObject.SetActive (true);
			checkedButton.gameObject.SetActive (false);
		}

	}

	

	public void OnOkButtonClicked()
	{
		Hide ();
		// OnClose runs before the save, so callers act before UserData is written.
		if (OnClose != null) {
			OnClose(null);
		}
		UserData.instance.SaveAsJson ();
		UserData.instance.SyncDataToServer(GameControllerScript.instance);
	}

	public void OnGoToSideStoryButtonClicked()
	{
		Hide ();
		GameControllerScript.instance.GoToScreenE1 ();
	}

	public void OnLinkClicked()
	{
		Debug.Log ("Open Link: ");
		MyUtils.Utils.OpenLink (message.webUrl);
	}

}
