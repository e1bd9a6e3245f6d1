/*
 * Draws the player's hearts as a row of images: full hearts first, then at most one partly filled
 * heart, then empty hearts for the rest. The values come from UserData at Start, or from an
 * explicit call.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HeartContainerScript : MonoBehaviour
{
    public static HeartContainerScript instance;

    public List<Image> heartImages = new List<Image>();
    void Awake()
    {
        instance = this;
    }
    void Start()
    {
        RenderHearts(UserData.instance.heart, UserData.instance.heartLeft);
    }

    void Update()
    {
        
    }

    void SetPadding() {
        if (MyUtils.Utils.Is1608ScreenRatio()) {
            HorizontalLayoutGroup heartHorizontalLayoutGroup = GetComponent<HorizontalLayoutGroup>();
            heartHorizontalLayoutGroup.padding.left = 10;
            heartHorizontalLayoutGroup.padding.right = 10;
            heartHorizontalLayoutGroup.spacing = 10;
        }
    }

    public void RenderHearts() {
        RenderHearts(UserData.instance.heart, UserData.instance.heartLeft);
    } 

    /// <summary>
    /// A heartLeft of 1 or 2 selects a partial sprite, and other values add no partial heart. For
    /// example, 5 slots with heart 2 and heartLeft 1 give full, full, partial, empty, empty.
    /// </summary>
    public void RenderHearts(int heart, int heartLeft) { 
        int lastIndex = 0;

        // As many hearts as slots, or more, caps at all full and drops the partial heart, so
        // lastIndex never goes past the list.
        if (heart >= heartImages.Count) {
            heart = heartImages.Count;
            heartLeft = 0;
        }
        
        Debug.Log("heart: " + heart + "____heartLeft: " + heartLeft);
        Debug.Log("heartImages: " + heartImages.Count);

        // Every slot is reset to empty first, so hearts lost since the previous call are cleared.
        for (int i = 0; i < heartImages.Count; i++)
        {
            heartImages[i].sprite = Resources.Load<Sprite>("Sprites/Game/B-1/heart/btn_heart_0");
        }
        
        for (int i = 0; i < heart; i++)
        {
            heartImages[i].sprite = Resources.Load<Sprite>("Sprites/Game/B-1/heart/btn_heart_3");
            lastIndex =  i + 1;
        }

        // Here lastIndex equals heart, the first slot after the full ones.
        if (heartLeft == 1)
        {
            heartImages[lastIndex].sprite = Resources.Load<Sprite>("Sprites/Game/B-1/heart/btn_heart_1");
        }

        if (heartLeft == 2)
        {
            heartImages[lastIndex].sprite = Resources.Load<Sprite>("Sprites/Game/B-1/heart/btn_heart_2");
        }

    }
}
