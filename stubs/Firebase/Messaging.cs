// Stand-in for Firebase Cloud Messaging (Firebase.Messaging): topic subscriptions are only logged;
// no push service runs here, so no message arrives.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Messaging
{
    public class FirebaseMessage
    {
        public string From;
    }

    public class MessageReceivedEventArgs : EventArgs
    {
        public FirebaseMessage Message;
    }

    public static class FirebaseMessaging
    {
#pragma warning disable 67
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;
#pragma warning restore 67

        public static Task SubscribeAsync(string topic)
        {
            Debug.Log("Firebase messaging stand-in: subscribed to " + topic);
            return Task.CompletedTask;
        }
    }
}
