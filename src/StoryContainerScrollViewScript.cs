/*
 * Builds one episode's story grid inside a scroll view. RenderStories is a coroutine that clears
 * old rows and adds rows of five story cells, one row per frame, padding the last row with
 * transparent blanks. Each real cell gets a Story, an icon chosen by voice and CG flags, and a
 * locked or unlocked state compared with UserData progress. Unlocked cells get a click listener
 * that either fetches a side story from the server or reads a main story, charging hearts for
 * stories not yet reached. RefreshStoryImages reapplies lock states to the tracked cells.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoryContainerScrollViewScript : MonoBehaviour
{
    public GameObject content;
    /// <summary>
    /// Cached from content at the start of RenderStories; RenderRow needs it to parent new rows.
    /// </summary>
    VerticalLayoutGroup verticalLayoutGroup;

    /// <summary>
    /// Only real story cells are tracked here, not blank padding, so RefreshStoryImages never looks
    /// up a Story on a blank.
    /// </summary>
    List<GameObject> storyImages = new List<GameObject>();
    private int numberStoriesInRow = 5;

    /// <summary>
    /// Mirrors the last value passed to SetActive, not the GameObject's live state.
    /// </summary>
    bool isActive;

    public void RefreshStoryImages()
    {
        foreach (GameObject storyImage in storyImages)
        {
            SetStatus(storyImage);
        }
    }

    public void SetActive(bool isActive)
    {
        this.isActive = isActive;
        gameObject.SetActive(isActive);
    }

    public bool IsActive()
    {
        return this.isActive;
    }

    public IEnumerator RenderStories(List<Story> stories)
    {
        //clear all buttons
        Button[] buttons = content.transform.GetComponentsInChildren<Button>();
        // Destroy takes effect at the end of the frame, so the old objects still exist while the
        // first new row is added.
        foreach (Button button in buttons)
        {
            Destroy(button.gameObject);
        }
        storyImages.Clear();

        //clear all horizontal layout groups
        HorizontalLayoutGroup[] horizontalLayoutGroups = content.transform.GetComponentsInChildren<HorizontalLayoutGroup>();
        foreach (HorizontalLayoutGroup horizontalLayoutGroup in horizontalLayoutGroups)
        {
            Destroy(horizontalLayoutGroup.gameObject);
        }

        verticalLayoutGroup = content.GetComponent<VerticalLayoutGroup>();

        // Zero stories takes this branch and renders no rows.
        if (stories.Count % numberStoriesInRow == 0) //if stories fill whole rows
        {
            for (int i = 0; i < stories.Count; i += numberStoriesInRow)
            {
                RenderRow(stories.GetRange(i, numberStoriesInRow));
                // Yielding after each row spreads the work over frames; the first row is built
                // synchronously when the coroutine is started.
                yield return null;
            }
        }
        else //if the last row is only partly filled
        {
            // E.g. 12 stories: evenNumber is 10, giving two full rows, and leftPartNumber is 2 for
            // a final row built without a yield.
            int evenNumber = (stories.Count / numberStoriesInRow) * numberStoriesInRow;
            int leftPartNumber = stories.Count - evenNumber;

            for (int i = 0; i < evenNumber; i += numberStoriesInRow)
            {
                RenderRow(stories.GetRange(i, numberStoriesInRow));
                yield return null;
            }

            //render last row
            RenderRow(stories.GetRange(evenNumber, leftPartNumber));
        }
    }

    /// <summary>
    /// Loads the row prefab, parents it under the vertical layout and strips any buttons it already
    /// carries before filling it with new cells.
    /// </summary>
    private void RenderRow(List<Story> stories)
    {
        GameObject prefab = Resources.Load("Prefabs/C2C3/StoryTab/Row") as GameObject;
        GameObject rowInstant = Instantiate(prefab, new Vector3(0, 0, 0), Quaternion.identity);
        rowInstant.transform.SetParent(verticalLayoutGroup.transform, false);

        Button[] buttons = rowInstant.transform.GetComponentsInChildren<Button>();

        foreach (Button button in buttons)
        {
            Destroy(button.gameObject);
        }

        RenderStoriesInRow(stories, rowInstant);
    }

    private void RenderStoriesInRow(List<Story> stories, GameObject row)
    {
        HorizontalLayoutGroup horizontalLayoutGroup = row.GetComponent<HorizontalLayoutGroup>();

        Sprite storyVoiceSprite = Resources.Load<Sprite>("Sprites/Game/C-1.2.3.4.5.6/C-2/icon_story_c");
        Sprite storyCgVoiceSprite = Resources.Load<Sprite>("Sprites/Game/C-1.2.3.4.5.6/C-2/icon_story_d");

        foreach (Story story in stories)
        {
            GameObject prefab = Resources.Load("Prefabs/C2C3/StoryTab/StoryImage") as GameObject;
            GameObject storyImageInstant = Instantiate(prefab, new Vector3(0, 0, 0), Quaternion.identity);
            storyImageInstant.transform.SetParent(horizontalLayoutGroup.transform, false);

            //setup story image
            storyImageInstant.GetComponent<StoryImageScript>().SetText("" + story.name);
            storyImageInstant.GetComponent<StoryImageScript>().SetStory(story);
            storyImageInstant.GetComponent<StoryImageScript>().SetActive(true);

            Image image = storyImageInstant.GetComponent<Image>();
            // Non-voice stories keep the prefab sprite; voice stories get the C icon, and voice
            // stories with a CG image are switched to the D icon.
            if (story.isVoice)
                image.sprite = storyVoiceSprite;

            if(story.isVoice && story.IsHasCGImage())
                image.sprite = storyCgVoiceSprite;

            // Status is applied before tracking, so a cell is locked or unlocked from the moment
            // it appears.
            SetStatus(storyImageInstant);
            storyImages.Add(storyImageInstant);
        }

        //add blank space to stories
        int blankFieldNumber = numberStoriesInRow - stories.Count;
        for (int j = 0; j < blankFieldNumber; j++)
        {
            GameObject prefab = Resources.Load("Prefabs/C2C3/StoryTab/StoryImage") as GameObject;
            GameObject storyImageInstant = Instantiate(prefab, new Vector3(0, 0, 0), Quaternion.identity);
            storyImageInstant.transform.SetParent(horizontalLayoutGroup.transform, false);

            //setup story image
            storyImageInstant.GetComponent<StoryImageScript>().SetText("");
            storyImageInstant.GetComponent<StoryImageScript>().SetActive(true);

            Color color = storyImageInstant.GetComponent<Image>().color;
            color.a = 0;
            storyImageInstant.GetComponent<Image>().color = color;
        }
    }

    /// <summary>
    /// When rereading or having finished everything, all stories open; otherwise earlier episodes
    /// open, later ones lock, and in the current episode only ids below currentStoryId open. E.g.
    /// at episode 2, story 5, story 4 of episode 2 opens and story 5 stays locked.
    /// </summary>
    private void SetStatus(GameObject storyImageInstant)
    {
        Story story = storyImageInstant.GetComponent<StoryImageScript>().GetStory();

        if (UserData.instance.IsReadingMainStoryAgain() || UserData.instance.IsReadingMainStoryDoneAll())
        {
            storyImageInstant.GetComponent<StoryImageScript>().SetActive(true);
            SetClickListenerForStory(storyImageInstant);
        }
        else
        {
            if (story.episodeId > UserData.instance.currentEpisodeId)
            {
                storyImageInstant.GetComponent<StoryImageScript>().SetActive(false);
            }
            else if (story.episodeId < UserData.instance.currentEpisodeId)
            {
                storyImageInstant.GetComponent<StoryImageScript>().SetActive(true);
                SetClickListenerForStory(storyImageInstant);
            }
            else
            {
                if (story.identification >= UserData.instance.currentStoryId)
                {
                    storyImageInstant.GetComponent<StoryImageScript>().SetActive(false);
                }
                else
                {
                    storyImageInstant.GetComponent<StoryImageScript>().SetActive(true);
                    SetClickListenerForStory(storyImageInstant);
                }
            }
        }
    }

    private void SetClickListenerForStory(GameObject storyImageInstant)
    {
        Story story = storyImageInstant.GetComponent<StoryImageScript>().GetStory();
        Button button = storyImageInstant.GetComponent<Button>();
        // Clearing first stops repeated RefreshStoryImages calls from stacking duplicate handlers
        // on the same button.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() =>
        {
            GameControllerScript.instance.screenC2C3.GetComponent<ScreenC2C3Script>().PlaySoundEffect(SoundResource.GetSeButtun02());

            if (!String.IsNullOrEmpty(story.sideStoryId)) //sideStoryId is not null -> call API getSideStory
            {
                // Side stories open with screenC5C6 as the previous screen, main stories with
                // screenC2C3.
                ReadSideStory(story.sideStoryId, GameControllerScript.instance.screenC5C6);
            }
            else
            {
                ReadStory(story, GameControllerScript.instance.screenC2C3);
            }
        });
    }

    public void ReadStory(Story story, GameObject previousScreen)
    {
        int episodeId = story.episodeId;
        int storyId = story.identification;
        bool isReadingMainStoryDoneAll = UserData.instance.IsReadingMainStoryDoneAll();
        bool isReadingMainStoryAgain = UserData.instance.IsReadingMainStoryAgain();

        Debug.Log("Episode ID: " + episodeId + " : Story ID: " + storyId);

        ScreenB1Script screenB1Script = GameControllerScript.instance.screenB1.GetComponent<ScreenB1Script>();
        // Because && binds tighter than ||, a story is free when its episode is earlier, when it
        // is earlier in the current episode, or when all stories are finished or being reread.
        if (episodeId < UserData.instance.currentEpisodeId
            || ( (episodeId == UserData.instance.currentEpisodeId) && 
                 (storyId < UserData.instance.currentStoryId) || 
                 (isReadingMainStoryDoneAll || isReadingMainStoryAgain) ) )  //read story in the past
        {
            screenB1Script.ReadStory(story, previousScreen, 0);
        }
        else
        {
            // Otherwise the heart cost comes from ScreenB1Script and is passed along when enough
            // hearts are held.
            int requiredHeart = screenB1Script.GetRequiredHeart(story);

            if (UserData.instance.heart >= requiredHeart)
            {
                screenB1Script.ReadStory(story, previousScreen, requiredHeart);
            }
            else
            {
                AskForHeart(requiredHeart, story, previousScreen);
            }
        }
    }

    /// <summary>
    /// Opens screen B1c to get more hearts. Its second callback re-checks the count and either
    /// reads the story at full cost or calls AskForHeart again, so the prompt repeats until hearts
    /// suffice or the first callback, which does nothing, is taken.
    /// </summary>
    private void AskForHeart(int requiredHeart, Story story, GameObject previousScreen)
    {
        ScreenB1Script screenB1Script = GameControllerScript.instance.screenB1.GetComponent<ScreenB1Script>();

        // Makes the method a no-op when hearts already cover the cost.
        if (UserData.instance.heart >= requiredHeart)
        {
            return;
        }

        GameControllerScript.instance.GoToScreenB1c(requiredHeart, previousScreen, () =>
        {
            return;
        }, () =>
        {
            Debug.Log("Current Heart : " + UserData.instance.heart);
            if (UserData.instance.heart >= requiredHeart)
            {
                screenB1Script.ReadStory(story, previousScreen, requiredHeart);
            }
            else
            {
                int needMoreHeartNumber = requiredHeart - UserData.instance.heart;
                Debug.Log("Need More Heart: " + needMoreHeartNumber);
                AskForHeart(requiredHeart, story, previousScreen);
            }
        });
    }

    private void ReadSideStory(string sideStoryId, GameObject previousScreen)
    {
        GetSideStory(sideStoryId, previousScreen);
    }

    private void GetSideStory(string sideStoryId, GameObject previousScreen)
    {
        GameControllerScript.instance.ShowLoadingScreen();

        // The loading screen is hidden as the first step of the callback, before any of three
        // outcomes: an HTTP error message, a parse-failure message on a null side story, or
        // reading the side story through ScreenB1Script.
        SideStory.instance.Get(GameControllerScript.instance, sideStoryId, (httpError, sideStory) =>
        {
            GameControllerScript.instance.HideLoadingScreen();

            if (httpError != null)
            {
                GameControllerScript.instance.ShowNotificationScreen(httpError.message);
            }
            else
            {
                if (sideStory != null)
                {
                    ScreenB1Script screenB1Script = GameControllerScript.instance.screenB1.GetComponent<ScreenB1Script>();
                    screenB1Script.ReadSideStory(sideStory, previousScreen);
                }
                else
                {
                    GameControllerScript.instance.ShowNotificationScreen(MyI18n.instance.__(MyI18n.CANNOT_PARSE_DATA_RESPONSE_FROM_SERVER));
                }
            }
        });
    }
}
