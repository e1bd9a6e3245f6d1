/*
 * Data-sync login screen that checks id and password lengths against Constants bounds and shows
 * per-field error texts. On valid input it asks UserData to sync from the server while a loading
 * screen is up. A successful sync saves and reloads the user data, resets hearts from server time,
 * then moves to screen B1; errors and empty results show a notification instead. Escape or OnBack
 * returns to A1.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ScreenA2Script : ScreenBaseScript
{
    public Text idTextError;
    public Text passwordTextError;
    public InputField idInputField;
    public InputField passwordInputField;

    void OnEnable()
    {
        // Runs each time the screen is enabled, so errors are hidden and both fields cleared on
        // every visit.
        InitUI();
    }

    void Start()
    {
        RenderUIOnIPX();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnBack();
        }
    }

    protected override void OnBack()
    {
        base.OnBack();

        Debug.Log("OnBack");

        GameControllerScript.instance.GoToScreenA1();
    }

    private void InitUI()
    {
        idTextError.gameObject.SetActive(false);
        passwordTextError.gameObject.SetActive(false);
        idInputField.text = String.Empty;
        passwordInputField.text = String.Empty;
    }

    private void SyncDataFromServer(string uid, string password)
    {
        GameControllerScript.instance.ShowLoadingScreen();
        UserData.instance.SyncDataFromServer(uid, password, this, (httpError, userData) =>
        {
            GameControllerScript.instance.HideLoadingScreen();

            // The loading screen is hidden first, so every outcome below, error or success, is
            // shown without it.
            if (httpError != null)
            {
                GameControllerScript.instance.ShowNotificationScreen(httpError.message);
            }
            else
            {
                Debug.Log("SyncDataFromServer ->" + JsonUtility.ToJson(userData));

                // A null result with no HTTP error is reported as data already synchronized to
                // another device.
                if (userData == null)
                {
                    GameControllerScript.instance.ShowNotificationScreen(MyI18n.instance.__(MyI18n.SYNCHRONIZED_TO_ORHER_DEVICE));
                }
                else
                {
                    // Save comes before load, so LoadUserData reads the just-synced data; B1 opens
                    // only after the heart reset callback runs.
                    userData.SaveAsJson();
                    userData.LoadUserData();

                    GameControllerScript.instance.ResetHeartWithTimeFromServer(() =>
                    {
                        GameControllerScript.instance.GoToScreenB1();
                    });
                }
            }
        });
    }

    public void ValidateForm()
    {
        PlaySoundEffect(SoundResource.GetSeButtun02());

        // Both fields are checked before deciding, so each invalid field shows its error in one
        // press; this method only shows errors and never hides one, which is left to the per-field
        // validators.
        bool isNotValid = false;

        if (idInputField.text.Length < Constants.MIN_LENGTH_ID
            || idInputField.text.Length > Constants.MAX_LENGTH_ID)
        {
            isNotValid = true;
            idTextError.gameObject.SetActive(true);
        }

        if (passwordInputField.text.Length < Constants.MIN_LENGTH_PASSWORD
            || passwordInputField.text.Length > Constants.MAX_LENGTH_PASSWORD)
        {
            isNotValid = true;
            passwordTextError.gameObject.SetActive(true);
        }

        if (!isNotValid)
        {
            SyncDataFromServer(idInputField.text, passwordInputField.text);
        }
    }

    /// <summary>
    /// Per-field check that also clears the error once the length is back inside the min and max
    /// bounds, both inclusive.
    /// </summary>
    public void ValidateIdInputField()
    {
        if (idInputField.text.Length < Constants.MIN_LENGTH_ID
            || idInputField.text.Length > Constants.MAX_LENGTH_ID)
        {
            idTextError.gameObject.SetActive(true);
        }
        else
        {
            idTextError.gameObject.SetActive(false);
        }
    }

    public void ValidatePasswordInputField()
    {
        if (passwordInputField.text.Length < Constants.MIN_LENGTH_PASSWORD
            || passwordInputField.text.Length > Constants.MAX_LENGTH_PASSWORD)
        {
            passwordTextError.gameObject.SetActive(true);
        }
        else
        {
            passwordTextError.gameObject.SetActive(false);
        }
    }

    public override void Show()
    {
        base.Show();

        this.gameObject.SetActive(true);
    }

    public void OnRegisterButtonClicked()
    {
        PlaySoundEffect(SoundResource.GetSeButtun02());

        GameControllerScript.instance.GoToScreenA3();
    }
}
