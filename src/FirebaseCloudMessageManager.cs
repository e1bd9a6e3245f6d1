/*
 * Push notifications go through one shared instance: Init hooks a handler that logs each message's
 * sender, and Subscribe requests a topic subscription and logs it.
 */
using Firebase.Messaging;
using UnityEngine;

/// <summary>
/// Push notifications: logs what arrives and subscribes to topics.
/// </summary>
public class FirebaseCloudMessageManager
{
    public static FirebaseCloudMessageManager instance = new FirebaseCloudMessageManager();

    private FirebaseCloudMessageManager() { }

    public void Init()
    {
        FirebaseMessaging.MessageReceived += (sender, args) => Debug.Log("Push message from: " + args.Message.From);
    }

    public void Subscribe(string topic)
    {
        FirebaseMessaging.SubscribeAsync(topic);
        Debug.Log("Subscribed to " + topic);
    }
}
