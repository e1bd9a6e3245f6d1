/*
 * Banner component holding a SideStory reference and toggling a bought marker image on or off.
 */
using UnityEngine;
using UnityEngine.UI;

public class SideStoryBannerScript : MonoBehaviour
{
    public Image boughtImage;
    public SideStory sideStory;

    void Start()
    {
        
    }

    void Update()
    {
        
    }

    public void SetBought(bool isBought)
    {
        this.boughtImage.gameObject.SetActive(isBought);
    }

    public void SetSideStory(SideStory sideStory)
    {
        this.sideStory = sideStory;
    }
}
