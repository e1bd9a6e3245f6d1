/*
 * Registration screen: it clears and hides its form on every enable, checks the id and password
 * fields, and on a valid submit asks User.Create to register them. A successful response stores
 * the returned access token and uid in UserData, saves and syncs it, and moves on to screen A3a
 * with the entered credentials. A failure shows the server's message instead. Escape leads back to
 * screen A2.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Newtonsoft.Json;

public class ScreenA3Script : ScreenBaseScript{
	public Text idTextError;
	public Text passwordTextError;
	public InputField idInputField;
	public InputField passwordInputField;

	/// <summary>
	/// Runs each time the object is activated, so the form starts empty and without errors whenever
	/// the screen is shown, not only the first time.
	/// </summary>
	void OnEnable () {
		InitUI();
	}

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
		base.OnBack ();
		Debug.Log ("OnBack");
		GameControllerScript.instance.GoToScreenA2 ();
	}

	private void InitUI(){
		idTextError.gameObject.SetActive(false);//Visible = false to hide 
		passwordTextError.gameObject.SetActive(false);//Visible = false to hide 

		idInputField.text = string.Empty;
		passwordInputField.text = string.Empty;
	}

	/// <summary>
	/// Both fields are checked before returning, so each invalid field gets its own error. An error
	/// shown here stays visible until a live validator or InitUI hides it. Unlike the live
	/// validators, this also requires Latin text.
	/// </summary>
	public void ValidateForm(){
		PlaySoundEffect (SoundResource.GetSeButtun02 ());
		bool is_all_fill_valid = true;
		if ((idInputField.text.Length < Constants.MIN_LENGTH_ID) || (idInputField.text.Length > Constants.MAX_LENGTH_ID) || (!MyUtils.Utils.IsLatin(idInputField.text))) {
			is_all_fill_valid = false;
			idTextError.gameObject.SetActive(true);
		}
		if ((passwordInputField.text.Length < Constants.MIN_LENGTH_PASSWORD) || (passwordInputField.text.Length > Constants.MAX_LENGTH_PASSWORD) || (!MyUtils.Utils.IsLatin(passwordInputField.text))) {
			is_all_fill_valid = false;
			passwordTextError.gameObject.SetActive(true);
		}

		if (is_all_fill_valid) {
			GameControllerScript.instance.ShowLoadingScreen ();
            User user = new User(idInputField.text, passwordInputField.text);
            user.Create(this, delegate(HttpError httpError, User userResponse)
            {
                if (httpError == null)
                {
					Debug.Log("AccessToken: " + userResponse.accessToken);
					UserData.instance.accessToken = userResponse.accessToken;
					UserData.instance.uid = userResponse.uid;
					UserData.instance.SaveAsJson();
                    UserData.instance.SyncDataToServer(GameControllerScript.instance);
					GameControllerScript.instance.GoToScreenA3a (idInputField.text,passwordInputField.text);
                }
                else
                {
                    Debug.Log("Create User Failed: " + httpError.message);
                    GameControllerScript.instance.ShowNotificationScreen(httpError.message);
                }
                // Runs after either branch, so the loading screen shown before the request closes
                // whether registration succeeded or failed.
                GameControllerScript.instance.HideLoadingScreen();
            });

		}
	}

	public void ValidateIdInputField(){
		if ((idInputField.text.Length < Constants.MIN_LENGTH_ID) || (idInputField.text.Length > Constants.MAX_LENGTH_ID)) {
			idTextError.gameObject.SetActive(true);
		} else {
			idTextError.gameObject.SetActive(false);//Visible = false to hide 
		}
	}

	public void ValidatePasswordInputField(){
		if ((passwordInputField.text.Length < Constants.MIN_LENGTH_PASSWORD) || (passwordInputField.text.Length > Constants.MAX_LENGTH_PASSWORD)) {
			passwordTextError.gameObject.SetActive(true);
		} else {
			passwordTextError.gameObject.SetActive(false);//Visible = false to hide 
		}
	}

	public override void Show(){
		base.Show ();
		gameObject.SetActive (true);

	}

}
