using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Banner in a scrolling strip. Once its right edge leaves the screen on the left, it spawns one
/// copy of itself so the strip keeps filling, and is destroyed.
/// </summary>
public class EventBannerScript : MonoBehaviour
{

    private bool isOutOfScreen = false;
    private Transform parentTransform;

    private UnityAction onClickAction;

    void Start()
    {
    }

    void Update()
    {
        CheckIfVisiableOnScreen();
    }

    public void SetOnClickEvent(UnityAction action)
    {
        this.onClickAction = action;
        this.gameObject.GetComponent<Button>().onClick.AddListener(action);
    }

    public void SetParentTransform(Transform transform)
    {
        this.parentTransform = transform;
    }

    public void SetIsOutOfScreen(bool isOutOfScreen)
    {
        this.isOutOfScreen = isOutOfScreen;
    }

    void CheckIfVisiableOnScreen()
    {
        var corners = new Vector3[4];

        var rectTransform = this.gameObject.GetComponent<Button>().GetComponent<RectTransform>();
        rectTransform.GetWorldCorners(corners);

        var lastCorners = corners[3];

        // The flag makes the clone happen once per banner, not on every frame while the banner
        // stays off-screen.
        if (lastCorners.x < 0f && !isOutOfScreen)
        {
            isOutOfScreen = true;

            Debug.Log(lastCorners.ToString() + " OUT OF SCREEN");

            // The clone starts with isOutOfScreen false, because instance fields are not
            // serialized. It gets the same parent and click action.
            Clone();

            // The banner that left the screen is destroyed, and the strip moves right by its width
            // and the spacing, so the banners still on the screen keep their places.
            ((RectTransform)parentTransform).anchoredPosition += new Vector2(rectTransform.rect.width + parentTransform.GetComponent<HorizontalLayoutGroup>().spacing, 0);
            Destroy(this.gameObject);
        }
    }

    void Clone()
    {
        
        var clone = Instantiate(this.gameObject, new Vector3(0, 0, 0), Quaternion.identity);

        // Set parent
        clone.transform.SetParent(parentTransform, false);

        var eventBannerScript = clone.GetComponent<EventBannerScript>();

        eventBannerScript.SetParentTransform(parentTransform);
        eventBannerScript.SetOnClickEvent(onClickAction);
    }
}
