/*
 * Shows an image full screen and hides the ad banner while open. Three Show overloads take a
 * Resources path, an Image whose sprite is copied, or a Texture for the RawImage. The last two
 * choose which component is visible and size it through an AspectRatioFitter. Hide plays a cancel
 * sound, deactivates the object and brings the banner back.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenFullScreenImageScript : MonoBehaviour
{
    public Image image;
    public RawImage rawImage;

    RectTransform originRect;
    void Start()
    {
        this.originRect = image.GetComponent<RectTransform>();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {

            OnBack();

        }
    }

    void OnBack()
    {
        Debug.Log("OnBack");

        Hide();
    }

    public void Hide()
    {
        SoundControllerScript.instance.PlaySoundEffect(SoundResource.GetSeButtunCancel());
        this.gameObject.SetActive(false);
        AdmobController.instance.ShowBanner();
    }

    public void Show(string imageUrl)
    {
        if (!string.IsNullOrEmpty(imageUrl))
        {
            // This overload sets neither the insets nor the aspect ratio, and it does not change
            // whether image or rawImage is visible.
            this.image.sprite = Resources.Load<Sprite>(imageUrl);
        }
        this.gameObject.SetActive(true);
        AdmobController.instance.HideBanner();
    }
    public void Show(Image image)
    {
        this.image.gameObject.SetActive(true);
        this.rawImage.gameObject.SetActive(false);
        // A null argument keeps the previous sprite, and renderImage then reads that sprite's
        // rect, so a sprite must already be set.
        if (image != null)
        {
            this.image.sprite = image.sprite;
        }
        renderImage();
        this.gameObject.SetActive(true);
        this.gameObject.GetComponent<Animator>().SetTrigger(Constants.ANIMATION_APPEAR);
        AdmobController.instance.HideBanner();
    }

    public void Show(Texture texture)
    {
        this.image.gameObject.SetActive(false);
        this.rawImage.gameObject.SetActive(true);
        if (texture != null)
        {
            this.rawImage.texture = texture;
        }
        renderRawImage();
        this.gameObject.SetActive(true);
        this.gameObject.GetComponent<Animator>().SetTrigger(Constants.ANIMATION_APPEAR);
        AdmobController.instance.HideBanner();
    }

  void renderImage()
  {
    // Insets the image 20 from the left, bottom and right and 200 from the top, relative to its
    // anchors.
    this.image.GetComponent<RectTransform>().offsetMin = new Vector2(20, 20);
    this.image.gameObject.GetComponent<RectTransform>().offsetMax = new Vector2(-20, -200);


    float x = this.image.sprite.rect.width;
    float y = this.image.sprite.rect.height;

    float ratio = 1;
    AspectRatioFitter aspectRatioFitter = this.image.GetComponent<AspectRatioFitter>();
    if (aspectRatioFitter != null)
    {
      // Both branches use width / height as the ratio; only the controlling axis differs. For
      // example, a 1600x900 sprite lets width drive height at about 1.78, and a 900x1600 sprite
      // lets height drive width at 0.5625.
      if (x > y)
      {
        aspectRatioFitter.aspectMode = AspectRatioFitter.AspectMode.WidthControlsHeight;
        ratio = x / y;
      }
      else
      {
        aspectRatioFitter.aspectMode = AspectRatioFitter.AspectMode.HeightControlsWidth;
        ratio = x / y;
      }
      aspectRatioFitter.aspectRatio = ratio;
    }
  }

  void renderRawImage()
  {
    this.rawImage.GetComponent<RectTransform>().offsetMin = new Vector2(20, 20);
    this.rawImage.gameObject.GetComponent<RectTransform>().offsetMax = new Vector2(-20, -200);

    var w = this.rawImage.texture.width;
    var h = this.rawImage.texture.height;

    float ratio = 1;
    AspectRatioFitter aspectRatioFitter = this.rawImage.GetComponent<AspectRatioFitter>();
    if (aspectRatioFitter != null)
    {

      if (w > h)
      {
        aspectRatioFitter.aspectMode = AspectRatioFitter.AspectMode.WidthControlsHeight;
        // Texture sizes are ints, so the cast prevents integer division; 1920 / 1080 would
        // otherwise give 1 instead of about 1.78.
        ratio = (float)w / h;
      }
      else
      {
        aspectRatioFitter.aspectMode = AspectRatioFitter.AspectMode.HeightControlsWidth;
        ratio = (float)w / h;
      }

      aspectRatioFitter.aspectRatio = ratio;
    }
  }
}
