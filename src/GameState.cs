/*
 * Holds process-wide game state in one shared instance: read message ids, loaded messages, names
 * of story resources updated on the server and the main story. It also decides which ending to
 * unlock and writes that choice to UserData.
 */
using System.Collections.Generic;
using RotaryHeart.Lib.SerializableDictionary;
using UnityEngine;

public class GameState
{
    public static GameState instance = new GameState();

    public HashSet<string> readedMessageIds = new HashSet<string>();
    public List<Message> messages = new List<Message>();

    /* The server will return resources that updated/created/deleted */
    public List<string> storyResourceUpdatedOnServer = new List<string>();

    public MainStory mainStory;

    private GameState() { }

    // Return false if messageId already exists in readedMessageIds
    public bool MarkReadedMessage(string messageId)
    {
        // HashSet.Add returns true for the first mark of an id and false for any repeat, so a
        // caller can act once per message.
        return this.readedMessageIds.Add(messageId);
    }

    public bool IsReadedMessage(string messageId)
    {
        return this.readedMessageIds.Contains(messageId);
    }

    /// <summary>
    /// A score exactly equal to HAPPY_ENDING_SCORE counts as the happy ending. The flag is saved
    /// locally before it is synced to the server.
    /// </summary>
    public void UnlockEndingStory()
    {
        if (UserData.instance.score >= Constants.HAPPY_ENDING_SCORE)
        {
            Debug.Log("ReadEndingStory: Happy");
            UserData.instance.SetIsUnlockedSpecialEnding(true);
        }
        else
        {
            Debug.Log("ReadEndingStory: Normal");
            UserData.instance.SetIsUnlockedNormalEnding(true);
        }
        UserData.instance.SaveAsJson();
        UserData.instance.SyncDataToServer();
    }
}
