/*
 * One story cell that holds its Story and label text, and shows activeImage as an overlay only
 * when the cell is set inactive.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoryImageScript : MonoBehaviour
{
    public Image activeImage;
    public Text text;

    private Story story;

    void Start()
    {
       
    }

    void Update()
    {
        
    }

    public void SetText(string text)
    {
        this.text.text = text;
    }

    public void SetStory(Story story)
    {
        this.story = story;
    }

    public void SetActive(bool isActive)
    {
        this.activeImage.gameObject.SetActive(!isActive);
    }

    public Story GetStory()
    {
        return story;
    }
}
