/*
 * Full-screen loading overlay whose instance is set in Awake for global access. While it is
 * active, Update turns the spinner 5 degrees per frame, so the spin speed follows the frame rate.
 * Show and Hide only toggle the object.
 */
using MyUtils;
using UnityEngine;
using UnityEngine.UI;

public class ScreenLoadingScript : MonoBehaviour
{
    public static ScreenLoadingScript instance;
    public Image spinner;

    void Awake()
    {   
        instance = this; 
    }
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
       this.spinner.gameObject.transform.Rotate(new Vector3(0, 0, -5));
    }

    public void Show()
    {
        this.gameObject.SetActive(true);
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }
}
