/*
 * Fetches event banners from the server and lays them out as a row of clickable banners that
 * drifts left every frame. ShowEvents starts the request, and RenderBannerEvents rebuilds the
 * children and reveals the view only when at least one banner arrived. Two or more banners go into
 * the moving horizontal layout, while a single banner is centred in a separate container. A click
 * opens either a side story screen or an external link.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EventsScrollViewScript : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so other scripts reach the most recently awakened instance through it.
    /// </summary>
    public static EventsScrollViewScript instance;
    public GameObject content;
    public GameObject container;
    private ScrollRect eventContainerScrollRect;
    private HorizontalLayoutGroup horizontalLayoutGroup;
    private float scrollStep = 0.05f;
    private bool isScrollingToRight = true;
    private float speed = 50f;

    private int eventsNumber = 5;
    void Awake()
    {
        instance = this;
    }
    void Start()
    {
        // Hidden at start; RenderBannerEvents turns it back on once it has banners to show.
        this.gameObject.SetActive(false);
        eventContainerScrollRect = GetComponent<ScrollRect>();
        horizontalLayoutGroup = content.GetComponent<HorizontalLayoutGroup>();
    }

    void Update()
    {
        Move();
    }

    private void RenderBannerEvents(List<EventBanner> events) {
        foreach (Button eventButton in content.transform.GetComponentsInChildren<Button>())
        {
            // Old banners are destroyed under both parents, so a refresh never shows stale entries
            // next to new ones.
            Destroy(eventButton.gameObject);      
        }

        foreach (Button eventButton in container.transform.GetComponentsInChildren<Button>())
        {
            Destroy(eventButton.gameObject);
        }

        if (events.Count >= 2) {

            // Exactly two banners are repeated to make four, for example A,B becomes A,B,A,B,
            // which gives the moving row more entries. This changes the caller's list in place.
            if (events.Count == 2) {
                events.Add(events[0]);
                events.Add(events[1]);
            }

            for (int i = 0; i < events.Count; i++)
            {
                CreateEventBannerView(events[i]);
            }
        } else if (events.Count == 1) {
            CreateOneEventBannerView(events[0]);
        }

        // With an empty list the view stays hidden.
        if (events.Count > 0) {
            this.gameObject.SetActive(true);
        }
    }

    private void CreateEventBannerView(EventBanner eventBanner) {
        GameObject buttonPrefab = Resources.Load("Prefabs/B1/EventBannerButton") as GameObject;
        GameObject eventButton = Instantiate(buttonPrefab, new Vector3(0, 0, 0), Quaternion.identity);
        Image panelImage = eventButton.GetComponent<Image>();
        panelImage.sprite = null;
        // The sprite stays null until the download or cached load calls back, so the button is
        // created at once and its image is filled in later.
        if (!string.IsNullOrEmpty(eventBanner.imageUrl))
        {
            string fileUrl = Constants.HOST + eventBanner.imageUrl;
            new FileHelper().DownLoadImageAndSaveOrGetIfExist(GameControllerScript.instance, fileUrl, (sprite) =>
            {
                panelImage.sprite = sprite;
            });
        }
        
        eventButton.transform.SetParent(horizontalLayoutGroup.transform, false);
        eventButton.GetComponent<EventBannerScript>().SetParentTransform(horizontalLayoutGroup.transform);
        eventButton.GetComponent<EventBannerScript>().SetOnClickEvent(delegate{
            OnBannerClicked(eventBanner);
        });
    }

    private void CreateOneEventBannerView(EventBanner eventBanner) {
        GameObject buttonPrefab = Resources.Load("Prefabs/B1/EventBannerButton") as GameObject;
        GameObject eventButton = Instantiate(buttonPrefab, new Vector3(0, 0, 0), Quaternion.identity);
        Image panelImage = eventButton.GetComponent<Image>();
        panelImage.sprite = null;

        if (!string.IsNullOrEmpty(eventBanner.imageUrl))
        {
            string fileUrl = Constants.HOST + eventBanner.imageUrl;
            new FileHelper().DownLoadImageAndSaveOrGetIfExist(GameControllerScript.instance, fileUrl, (sprite) =>
            {
                panelImage.sprite = sprite;
            });
        }

        eventButton.transform.SetParent(container.transform, false);
        eventButton.GetComponent<EventBannerScript>().SetParentTransform(container.transform);
        // Centre anchors place the lone banner in the middle of container.
        eventButton.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f,0.5f);
        eventButton.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f,0.5f);

        eventButton.GetComponent<EventBannerScript>().SetOnClickEvent(delegate{
            OnBannerClicked(eventBanner);
        });
    }

    private void OnBannerClicked(EventBanner eventBanner) {
        Debug.Log("BannerEventClicked title: " + eventBanner.title);
        Debug.Log("BannerEventClicked SideStoryId: " + eventBanner.sideStory);
        GameControllerScript.instance.screenB1.GetComponent<ScreenB1Script>().PlaySoundEffect(SoundResource.GetSeButtun02());
        // A side story id takes priority over a link; with neither, the click only plays the
        // sound.
        if (string.IsNullOrEmpty(eventBanner.sideStory)) {
            if (!string.IsNullOrEmpty(eventBanner.link)) {
                MyUtils.Utils.OpenLink(eventBanner.link);
            }
        } else {
            GameControllerScript.instance.GoToScreenE2a(GameControllerScript.instance.screenB1, eventBanner.sideStory);
        }
    }

    private void  AutoScroll() {
        if (eventContainerScrollRect.horizontalNormalizedPosition >= 1) {
            eventContainerScrollRect.horizontalNormalizedPosition = 0;
        }

        if (isScrollingToRight) {
            eventContainerScrollRect.horizontalNormalizedPosition += scrollStep * Time.deltaTime;
        } else {
            eventContainerScrollRect.horizontalNormalizedPosition -= scrollStep * Time.deltaTime;
        }
    }

    private void Move() {
        // Shifts content left by speed units per second of frame time. Nothing here wraps it back,
        // so it keeps drifting for as long as Update runs.
        content.transform.Translate(Vector3.left * speed * Time.deltaTime);
    }

    public void ShowEvents() {
        GetEvents();
    }

    private void GetEvents() {
        EventBanner.instance.List(GameControllerScript.instance, (httpError, events) =>
        {
            // A null list leaves the existing banners and visibility unchanged; httpError itself
            // is not inspected.
            if (events != null)
            {
                RenderBannerEvents(events);
            }
        });
    }
}
