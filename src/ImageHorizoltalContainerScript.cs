/*
 * Holds the left and right slots of one two-image row, for ImageTabContentScript to fill.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageHorizoltalContainerScript : MonoBehaviour
{
    public Button buttonLeft;
    public Button buttonRight;
    public RawImage rawImageLeft;
    public RawImage rawImageRight;
    void Start()
    {
       
    }

    void Update()
    {
       
    }
}
