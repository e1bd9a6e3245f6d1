/*
 * Builds the story tab. For each episode of a MainStory it adds an episode button followed by a
 * story scroll view, then normal and special ending buttons, all under one vertical layout. The
 * button and scroll view lists fill in step, so index i of one pairs with index i of the other
 * when click listeners are wired. Later calls refresh lock states, reset scroll positions or clear
 * everything; a static instance points at the most recently awakened component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoryTabContentScript : MonoBehaviour
{
    public GameObject content;
    VerticalLayoutGroup verticalLayoutGroup;

    List<GameObject> storyContainerScrollViews = new List<GameObject>();
    List<GameObject> episodeButtons = new List<GameObject>();

    private GameObject normalEndingStoryButton;
    private GameObject specialEndingStoryButton;

    private MainStory mainStory;

    /// <summary>
    /// Assigned in Awake, so with several instances it holds whichever woke last.
    /// </summary>
    public static StoryTabContentScript instance;

    void Awake()
    {
        instance = this;       
    }

    public void RefreshStoryImages()
    {
        foreach(GameObject storyContainerScrollView in storyContainerScrollViews)
        {
            storyContainerScrollView.GetComponent<StoryContainerScrollViewScript>().RefreshStoryImages();
        }
    }

    public void RenderViews(MainStory mainStory)
    {
        // A null story keeps the previous mainStory and leaves the views untouched.
        if (mainStory != null)
        {
            this.mainStory = mainStory;
        }
        else {
            return;
        }

        verticalLayoutGroup = content.GetComponent<VerticalLayoutGroup>();

        RenderEpisodes();
    }

    /// <summary>
    /// GetComponentsInChildren skips inactive objects by default, so hidden scroll views are
    /// reached through the tracked lists instead; both lists are emptied at the end, while Destroy
    /// itself takes effect at the end of the frame.
    /// </summary>
    public void ClearViews()
    {
        //clear all buttons
        Button[] buttons = content.transform.GetComponentsInChildren<Button>();
        foreach (Button button in buttons)
        {
            Destroy(button.gameObject);
        }

        //clear all scroll rect
        ScrollRect[] scrollRects = content.transform.GetComponentsInChildren<ScrollRect>();
        foreach(ScrollRect scrollRect in scrollRects)
        {
            Destroy(scrollRect.gameObject);
        }

        //clear all episode button
        EpisodeButtonScript[] episodeButtons = content.transform.GetComponentsInChildren<EpisodeButtonScript>();
        foreach(EpisodeButtonScript episodeButton in episodeButtons)
        {
            Destroy(episodeButton.gameObject);
        }

        //clear all ending button
        EndingStoryButtonScript[] endingStoryButtons = content.transform.GetComponentsInChildren<EndingStoryButtonScript>();
        foreach (EndingStoryButtonScript endingStoryButton in endingStoryButtons)
        {
            Destroy(endingStoryButton.gameObject);
        }

        foreach(GameObject episodeButton in this.episodeButtons)
        {
            Destroy(episodeButton);
        }
        foreach(GameObject storyContainerScrollView in storyContainerScrollViews)
        {
            Destroy(storyContainerScrollView);
        }

        this.episodeButtons.Clear();
        this.storyContainerScrollViews.Clear();
    }

    public void DeactiveScroll()
    {
        foreach(GameObject storyContainerScrollView in storyContainerScrollViews)
        {
            storyContainerScrollView.SetActive(false);
        }
    }

    public void SetButtonInteractable()
    {
        foreach(GameObject episodeButton in episodeButtons)
        {
            episodeButton.GetComponent<EpisodeButtonScript>().button.interactable = true;
        }
    }

    private void RenderEpisodes()
    {
        // Clearing first stops rebuilds from duplicating views. Ending buttons must exist before
        // RefreshEndingButton, and both lists must be full before listeners are paired.
        ClearViews();

        for (int i=0; i< mainStory.episodes.Count; i++)
        {
            RenderStory(i);
        }

        RenderEndingStoryButton();
        RefreshEndingButton();
        HandelEpisodeButtonClicked();
    }

    private void HandelEpisodeButtonClicked()
    {
        for(int i=0; i< episodeButtons.Count; i++)
        {
            // Pairs button i with scroll view i; this holds because RenderStory appends to both
            // lists in the same call.
            episodeButtons[i].GetComponent<EpisodeButtonScript>().SetClickListener(storyContainerScrollViews[i]);
        }
    }

    private void RenderStory(int index)
    {
        RenderEpisodeButton(index);
        RenderStoryContainerScrollView(index);
    }

    /// <summary>
    /// Both ending buttons come from one prefab, start locked and are appended after all episodes;
    /// they are hidden when there is exactly one episode.
    /// </summary>
    private void RenderEndingStoryButton()
    {
        GameObject prefab = Resources.Load("Prefabs/C2C3/StoryTab/EndingStoryButton") as GameObject;
        GameObject normalEndingStoryButtonInstant = Instantiate(prefab, new Vector3(0, 0, 0), Quaternion.identity);
        EndingStoryButtonScript normalEndingStoryButtonScript = normalEndingStoryButtonInstant.GetComponent<EndingStoryButtonScript>();
        normalEndingStoryButtonInstant.transform.SetParent(verticalLayoutGroup.transform, false);

        normalEndingStoryButtonScript.SetType(EndingStoryButtonScript.ENDING_NORMAL);
        normalEndingStoryButtonScript.SetLock(true);
        this.normalEndingStoryButton = normalEndingStoryButtonInstant;

        GameObject specialEndingStoryButtonInstant = Instantiate(prefab, new Vector3(0, 0, 0), Quaternion.identity);
        specialEndingStoryButtonInstant.transform.SetParent(verticalLayoutGroup.transform, false);
        EndingStoryButtonScript specialEndingStoryButtonScript = specialEndingStoryButtonInstant.GetComponent<EndingStoryButtonScript>();

        specialEndingStoryButtonScript.SetType(EndingStoryButtonScript.ENDING_SPECIAL);
        specialEndingStoryButtonScript.SetLock(true);
        this.specialEndingStoryButton = specialEndingStoryButtonInstant;

        if (mainStory.episodes.Count == 1)
        {
            this.specialEndingStoryButton.SetActive(false);
            this.normalEndingStoryButton.SetActive(false);
        }
        else {
            this.specialEndingStoryButton.SetActive(true);
            this.normalEndingStoryButton.SetActive(true);
        }
        
    }

    private void RenderEpisodeButton(int index)
    {
        GameObject prefab = Resources.Load("Prefabs/C2C3/StoryTab/EpisodeButton") as GameObject;
        GameObject episodeButtonInstant = Instantiate(prefab, new Vector3(0, 0, 0), Quaternion.identity);
        // Labels are one-based, e.g. index 0 shows EPISODE 1.
        episodeButtonInstant.GetComponent<EpisodeButtonScript>().SetText("EPISODE " + (index + 1));
        episodeButtonInstant.GetComponent<EpisodeButtonScript>().SetActive(false);

        episodeButtonInstant.transform.SetParent(verticalLayoutGroup.transform, false);
        episodeButtons.Add(episodeButtonInstant);
    }

    private void RenderStoryContainerScrollView(int index)
    {
        List<Story> stories = mainStory.episodes[index].stories;
        GameObject prefab = Resources.Load("Prefabs/C2C3/StoryTab/StoryContainerScrollView") as GameObject;
        GameObject storyContainerScrollViewInstant = Instantiate(prefab, new Vector3(0, 0, 0), Quaternion.identity);
        // The coroutine is started on this component, not the scroll view, so it keeps running
        // after the view is deactivated two lines below; the first row is built before
        // StartCoroutine returns.
        IEnumerator enumerator = storyContainerScrollViewInstant.GetComponent<StoryContainerScrollViewScript>().RenderStories(stories);
        StartCoroutine(enumerator);
        storyContainerScrollViewInstant.GetComponent<StoryContainerScrollViewScript>().SetActive(false);
        storyContainerScrollViewInstant.transform.SetParent(verticalLayoutGroup.transform, false);
        this.storyContainerScrollViews.Add(storyContainerScrollViewInstant);
    }

    public void ResetView()
    {
        // Fires the click handler of every episode button that reports itself active, running
        // whatever listener SetClickListener attached.
        foreach(GameObject episodeButtonGO in episodeButtons)
        {
            EpisodeButtonScript episodeButtonScript = episodeButtonGO.GetComponent<EpisodeButtonScript>();
            Button button = episodeButtonScript.button;
            
            if (episodeButtonScript.IsActive())
            {
                button.onClick.Invoke();
            }
        }

        foreach (GameObject storyContainerScrollView in storyContainerScrollViews)
        {
            ScrollRect scrollRect = storyContainerScrollView.GetComponent<ScrollRect>();
            // A vertical normalized position of 1 is the top of the scroll range.
            scrollRect.verticalNormalizedPosition = 1;
        }

        RefreshEndingButton();
    }

    /// <summary>
    /// Requires RenderEndingStoryButton to have run, since both button fields are set there; each
    /// lock follows the matching UserData unlock flag.
    /// </summary>
    public void RefreshEndingButton()
    {
        normalEndingStoryButton.GetComponent<EndingStoryButtonScript>().SetLock(!UserData.instance.IsUnlockedNormalEnding());
        specialEndingStoryButton.GetComponent<EndingStoryButtonScript>().SetLock(!UserData.instance.IsUnlockedSpecialEnding());
    }
}
