using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ScreenContainerScript : MonoBehaviour
{
	public RectTransform rectTransform;

    // Use this for initialization
    void Start()
    {
		// On 4:3 screens the offsets from the scene are kept. Otherwise they are zeroed so the
		// edges sit exactly on the anchors.
		if (MyUtils.Utils.Is0403ScreenRatio()) 
		{
		} 
		else {
			rectTransform.offsetMin = new Vector2(0f, 0f);
			rectTransform.offsetMax = new Vector2(0f, 0f);
		}
    }

    // Update is called once per frame
    void Update()
    {
    }

}
