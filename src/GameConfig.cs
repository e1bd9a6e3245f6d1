/*
 * Fetches a game configuration JSON from the server and acts on it: a version mismatch opens
 * screen A1a and a set maintenance flag opens screen G. Each check sends its own request through
 * GetGameConfig, which runs HttpManager's coroutine on the passed MonoBehaviour, so that object
 * must stay active until the reply arrives. The fields of the shared instance hold the local
 * values that are compared with the fetched copy.
 */
using RotaryHeart.Lib.SerializableDictionary;
using System;
using UnityEngine;
using UnityEngine.Networking;

public class GameConfig
{
    private string URL = Constants.HOST + "/api/game_config";

    public static GameConfig instance = new GameConfig();

    public string androidCurrentVersion = "1.0";
    public string iosCurrentVersion = "1.0";
    public bool maintain;
    public string packageId = "com.example.toulab";
    public string bundleId = "com.example.toulab";
    public string firebaseDatabaseUrl = "https://your-project-id.firebaseio.com/";

    /// <summary>
    /// Any difference triggers A1a, not just an older local version: with a local "1.0", a server
    /// value of either "1.1" or "0.9" opens it. Platforms other than iOS and Android, such as the
    /// editor, compare both versions. Request errors are ignored and no screen changes.
    /// </summary>
    public void CompareVersion(MonoBehaviour context)
    {
        GetGameConfig(context, (HttpError httpError, GameConfig gameConfig) => {
            if (httpError == null)
            {
                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    if (this.iosCurrentVersion != gameConfig.iosCurrentVersion)
                    {
                        GameControllerScript.instance.GoToScreenA1a();
                    }
                }
                else if (Application.platform == RuntimePlatform.Android) {
                    if (this.androidCurrentVersion != gameConfig.androidCurrentVersion)
                    {
                        GameControllerScript.instance.GoToScreenA1a();
                    }
                }
                else
                {
                    if (this.androidCurrentVersion != gameConfig.androidCurrentVersion || this.iosCurrentVersion != gameConfig.iosCurrentVersion)
                    {
                        GameControllerScript.instance.GoToScreenA1a();
                    }
                }
            }
        });
    }

    /// <summary>
    /// Only a fetched config with maintain set to true opens G; a failed request leaves the current
    /// screen in place.
    /// </summary>
    public void CheckIsMaintain(MonoBehaviour context)
    {
        GetGameConfig(context, (HttpError httpError, GameConfig gameConfig) => {
            if (httpError == null)
            {
                if (gameConfig.maintain)
                {
                    GameControllerScript.instance.GoToScreenG();
                }
            }
        });
    }

    /// <summary>
    /// On error the error body is parsed as HttpError and the config is null. On success a new
    /// GameConfig is parsed and the error is null, so callers only need to test httpError.
    /// </summary>
    private void GetGameConfig(MonoBehaviour context, Action<HttpError, GameConfig> callback)
    {
        context.StartCoroutine(HttpManager.instance.Get(URL, (string jsonError, string jsonData) => {
            if (jsonError != null)
            {
                Debug.Log("GameConfig Get Error");
                HttpError httpError = JsonUtility.FromJson<HttpError>(jsonError);
                callback(httpError, null);
            }
            else
            {
                Debug.Log("GameConfig Get Success");
                GameConfig gameConfigFromJsonData = JsonUtility.FromJson<GameConfig>(jsonData);
                callback(null, gameConfigFromJsonData);
            }
        }));
    }
}
