/*
 * Wraps Firebase Realtime Database access behind one shared instance. Init checks dependencies and
 * captures the root reference, and ReadOnce, Save and OnValueChanged then work on paths relative
 * to that root. Each operation reports back through a callback with a FirebaseQueryStatus, plus
 * raw JSON for reads and change events.
 */
using Firebase.Database;
using Firebase.Unity.Editor;
using System;
using UnityEngine;

public class FirebaseManager
{
    /// <summary>
    /// DEVICES_PATH is built from ROOT_PATH during static initialization, which runs in textual
    /// order, so assigning ROOT_PATH later leaves DEVICES_PATH unchanged.
    /// </summary>
    public static string ROOT_PATH = "/WONDER_LAND";
    public static string DEVICES_PATH = ROOT_PATH + "/devices";
    public static FirebaseManager instance = new FirebaseManager();

    private DatabaseReference rootReference;
    /// <summary>
    /// Holds one callback shared by every ValueChanged subscription; each OnValueChanged call
    /// replaces it, so the newest callback receives events from all paths subscribed so far.
    /// </summary>
    private Action<FirebaseQueryStatus, string> onValueChangedCallback;

    private FirebaseManager() { }

    /// <summary>
    /// Must finish with Completed before ReadOnce, Save or OnValueChanged run, because they all
    /// dereference rootReference, which is only assigned here. The callback gets Faulted when the
    /// dependency status is anything other than Available.
    /// </summary>
    public void Init(Action<FirebaseQueryStatus> callback)
    {
        Firebase.FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task => {
            var dependencyStatus = task.Result;
            if (dependencyStatus == Firebase.DependencyStatus.Available)
            {
                // The database URL is taken from the GameConfig instance's field and set before
                // the root reference is read.
                Firebase.FirebaseApp.DefaultInstance.SetEditorDatabaseUrl(GameConfig.instance.firebaseDatabaseUrl);
                this.rootReference = FirebaseDatabase.DefaultInstance.RootReference;
                Debug.Log("FirebaseApp.DefaultInstance init success");
                callback(FirebaseQueryStatus.Completed);
            }
            else
            {
                Debug.LogError(System.String.Format(
                    "Could not resolve all Firebase dependencies: {0}", dependencyStatus));
                callback(FirebaseQueryStatus.Faulted);
            }
        });
    }

    /// <summary>
    /// On error the callback gets Faulted with null; otherwise it gets Completed with the
    /// snapshot's raw JSON, which FirebaseOnEvent treats as no record when it is null or empty.
    /// </summary>
    public void ReadOnce(string path, Action<FirebaseQueryStatus, string> callback)
    {
        rootReference.Child(path).GetValueAsync().ContinueWith(task => {
            if (task.IsFaulted)
            {
                Debug.Log("ReadOnce IsFaulted: " + task.Exception.Message);
                callback(FirebaseQueryStatus.Faulted, null);
            }
            else if (task.IsCompleted)
            {
                Debug.Log("ReadOnce IsCompleted");
                DataSnapshot snapshot = task.Result;
                Debug.Log("ReadOnce IsCompleted snapshot: " + snapshot);
                if (snapshot != null)
                {
                    string json = snapshot.GetRawJsonValue();
                    Debug.Log("ReadOnce IsCompleted json: " + json);
                    callback(FirebaseQueryStatus.Completed, json);
                }
                else
                {
                    callback(FirebaseQueryStatus.Completed, null);
                }
            }
        });
    }

    /// <summary>
    /// Writes raw JSON at the path, replacing the value stored there; the callback reports only
    /// Faulted or Completed, with no data.
    /// </summary>
    public void Save(string path, string jsonData, Action<FirebaseQueryStatus> callback)
    {
        rootReference.Child(path).SetRawJsonValueAsync(jsonData).ContinueWith(task => {
            if (task.IsFaulted)
            {
                callback(FirebaseQueryStatus.Faulted);
            }
            else if (task.IsCompleted)
            {
                callback(FirebaseQueryStatus.Completed);
            }
        });
    }

    /// <summary>
    /// Uses += on the child's event, so calling this again for the same path adds another handler,
    /// and each one invokes the shared callback.
    /// </summary>
    public void OnValueChanged(string path, Action<FirebaseQueryStatus, string> callback)
    {
        this.onValueChangedCallback = callback;
        this.rootReference.Child(path).ValueChanged += this.HandleValueChanged;
    }

    /// <summary>
    /// A database error is reported as Faulted with null; otherwise the current snapshot's raw JSON
    /// is passed with Completed.
    /// </summary>
    public void HandleValueChanged(object sender, ValueChangedEventArgs args)
    {
        if (args.DatabaseError != null)
        {
            Debug.LogError(args.DatabaseError.Message);
            this.onValueChangedCallback(FirebaseQueryStatus.Faulted, null);
            return;
        }

        if (this.onValueChangedCallback != null)
        {
            this.onValueChangedCallback(FirebaseQueryStatus.Completed, args.Snapshot.GetRawJsonValue());
        }
    }
}
