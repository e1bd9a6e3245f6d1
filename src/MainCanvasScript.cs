/*
 * Keeps a persistent handle to the main canvas scaler, adjusts its reference resolution for one
 * screen ratio, and reports the scale factor that the scaler applies.
 */
using MyUtils;
using UnityEngine;

public class MainCanvasScript : MonoBehaviour
{
    public static MainCanvasScript instance = null;

    public UnityEngine.UI.CanvasScaler canvasScaler;

    const int DEFAULT_REFERENCE_RESOLUTION_WIDTH = 1080;

    void Awake()
    {
        this.canvasScaler = GetComponent<UnityEngine.UI.CanvasScaler>();
        instance = this;
        DontDestroyOnLoad(this);
    }

    void Start()
    {
        SetResolution();
    }

    void Update()
    {

    }

    /// <summary>
    /// Keeps the width at 1080 and derives the height from the ratio: a ScreenRatio of 0.5 gives
    /// 1080 / 0.5 = 2160. Other ratios keep the scaler's existing reference resolution.
    /// </summary>
    private void SetResolution()
    {
        if (Utils.Is1608ScreenRatio())
        {
            float valueX = DEFAULT_REFERENCE_RESOLUTION_WIDTH;
            float valueY = valueX / Utils.ScreenRatio();
            if (canvasScaler != null)
            {
                canvasScaler.referenceResolution = new Vector2(valueX, valueY);
            }
        }
    }

    /// <summary>
    /// Weighted geometric mean of the width and height scales, the same blend CanvasScaler uses:
    /// with match 0, a screen width of 2160 and a reference width of 1080, the result is 2.
    /// </summary>
    public float GetScale()
    {
        Vector2 canvasReferenceResolution = this.canvasScaler.referenceResolution;
        float canvasMatchWidthOrHeight = this.canvasScaler.matchWidthOrHeight;
        return Mathf.Pow(Screen.width / canvasReferenceResolution.x, 1 - canvasMatchWidthOrHeight)
            * Mathf.Pow(Screen.height / canvasReferenceResolution.y, canvasMatchWidthOrHeight);
    }
}
