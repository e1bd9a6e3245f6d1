/*
 * Shows a grid of still images two per row, and first refreshes downloaded copies when the server
 * reports newer versions. RenderViews asks the server for metadata on the listed files, downloads
 * the ones CheckIsFileUpdatedOnServer flags, and then RenderImages rebuilds the rows. Each branch
 * of that chain hides the loading screen and renders, so a failed metadata request still leads to
 * the images being shown. Each row is a prefab with two RawImage slots: locked entries load a
 * bundled texture, and the others load or fetch a texture that opens full screen on click.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ImageTabContentScript : MonoBehaviour
{
    public GameObject content;

    private VerticalLayoutGroup verticalLayoutGroup;
    /// <summary>
    /// Image paths in display order, replaced on each RenderViews call.
    /// </summary>
    private List<string> images = new List<string>();

    /// <summary>
    /// Rows created by RenderHorizoltalImagesContainer, tracked so ClearViews can destroy them.
    /// </summary>
    private List<GameObject> imageHorizoltalContainers = new List<GameObject>();

    void Start()
    {
        // On screens that match Is1608ScreenRatio, the bottom offset is raised to 100.
        if (MyUtils.Utils.Is1608ScreenRatio()) {
            SetPaddingForIpX();
        }
    }

    void Update()
    {
        
    }

    void SetPaddingForIpX() {
        // Keeps the current left offset and changes only the bottom offset.
        GetComponent<RectTransform>().offsetMin = new Vector2(GetComponent<RectTransform>().offsetMin.x, 100);
    }

    public void RenderViews(List<string> images) { 
        // Looked up here so the row-building methods have a parent whenever RenderViews is the
        // entry point.
        verticalLayoutGroup = content.GetComponent<VerticalLayoutGroup>();
        this.images = images;
        // Shown before the metadata request; each path below hides it again before it renders.
        GameControllerScript.instance.ShowLoadingScreen();
        GetStillImageFileMetaDataOnServer(this.images, (filesMetaData) =>
        {
            // A failed request and an empty result both skip downloading and render straight away.
            if (filesMetaData == null)
            {
                GameControllerScript.instance.HideLoadingScreen();
                RenderImages();
            }
            else if (filesMetaData.Count == 0)
            {
                GameControllerScript.instance.HideLoadingScreen();
                RenderImages();
            }
            else
            {
                // Only names flagged by CheckIsFileUpdatedOnServer are downloaded; the rest are
                // left as they are.
                List<string> files = CheckIsFilesUpdatedOnServer(this.images, filesMetaData);
                Debug.Log("updatedFiles: " + JsonHelper.ToJson(files));
                DownloadUpdatedFile(files);
            }
        });
    }

    private void DownloadUpdatedFile(List<string> updatedFiles) {
        List<string> updatedFileUrls = new List<string>();
        foreach (string updatedFile in updatedFiles)
        {
            // Each name becomes a URL under Constants.IMAGE_RESOURCE_PATH, the same prefix
            // RenderImageButton uses when it loads the file.
            updatedFileUrls.Add(Constants.IMAGE_RESOURCE_PATH + updatedFile);
        }

        if (updatedFiles.Count > 0) {
            // The callback renders whether or not the download succeeded; isSuccess and message
            // are not checked.
            new FileHelper().DownloadFiles(updatedFileUrls, GameControllerScript.instance, (isSuccess, message) =>
            {
                GameControllerScript.instance.HideLoadingScreen();
                RenderImages();
            });
        } else {
            GameControllerScript.instance.HideLoadingScreen();
            RenderImages();
        }
    }

    private List<string> CheckIsFilesUpdatedOnServer(List<string> files, Dictionary<string, FileMetaData> filesMetaData) {
        List<string> updatedFiles = new List<string>();
        foreach (string fileName in files)
        {
            bool isUpdatedFile = CheckIsFileUpdatedOnServer(fileName, filesMetaData);
            if (isUpdatedFile) {
                updatedFiles.Add(fileName);
            }
        }
        return updatedFiles;
    }

    private bool CheckIsFileUpdatedOnServer(string fileName, Dictionary<string, FileMetaData> filesMetaData) {
        // Path of the local copy under persistentDataPath, passed to FileHelper together with the
        // name and the server metadata.
        string fileUrl = Application.persistentDataPath + "/" + fileName;
        return FileHelper.CheckIsFileUpdatedOnServer(fileUrl, fileName, filesMetaData);
    }

    public void ClearViews() {
        // Destroys every child that holds a HorizontalLayoutGroup and every tracked row, then
        // empties the list so the next render starts from nothing.
        foreach (HorizontalLayoutGroup horizontalLayoutGroup in content.transform.GetComponentsInChildren<HorizontalLayoutGroup>())
        {
            Destroy(horizontalLayoutGroup.gameObject);      
        }

        foreach (GameObject imageHorizoltalContainer in imageHorizoltalContainers)
        {
            Destroy(imageHorizoltalContainer);
        }
        imageHorizoltalContainers.Clear();
    }

    void GetStillImageFileMetaDataOnServer(List<string> files, Action<Dictionary<string, FileMetaData>> callback)  {
        // The request body has the form {"files": [...]}, with the names as given.
        Dictionary<string, List<string>> body = new Dictionary<string, List<string>>();
        body.Add("files", files);
        string jsonBody = JsonHelper.ToJson(body);
        Debug.Log("GetStillImageFileMetaDataOnServer: " + jsonBody);
        string url = Constants.HOST + @"/api/utils/getFilesMetaData";
        GameControllerScript.instance.StartCoroutine(HttpManager.instance.Post(url, jsonBody, (jsonError, jsonData) =>
        {
            // On an error the callback gets null; on success it gets the parsed dictionary from
            // name to metadata.
            if (jsonError != null)
            {
                Debug.Log("GetStillImageFileMetaDataOnServer Error : " + jsonError);
                callback(null);
            }
            else
            {
                Debug.Log("CheckStillImageIsUpdatedOnServer Success : " + jsonData);
                Dictionary<string, FileMetaData> filesMetaData = JsonHelper.ToObject<Dictionary<string, FileMetaData>>(jsonData);
                callback(filesMetaData);
            }
        }));
    }

    void RenderImages() {
        ClearViews();
        // Steps by two, one row per pair. For example, 5 images give rows starting at 0, 2 and 4,
        // and the row at 4 has an empty right slot.
        for (int i = 0; i < images.Count; i = i + 2)
        {
            RenderHorizoltalImagesContainer(i);
        }
    }

    void RenderHorizoltalImagesContainer(int index) {
        GameObject horizoltalContainerPrefab = Resources.Load("Prefabs/C2C3/ImageTab/ImageHorizoltalContainerRaw") as GameObject;
        GameObject horizoltalContainerObject = Instantiate(horizoltalContainerPrefab, new Vector3(0, 0, 0), Quaternion.identity);
        horizoltalContainerObject.transform.SetParent(verticalLayoutGroup.transform, false);
        imageHorizoltalContainers.Add(horizoltalContainerObject);

        RawImage rawImageLeft = horizoltalContainerObject.GetComponent<ImageHorizoltalContainerScript>().rawImageLeft;
        RawImage rawImageRight = horizoltalContainerObject.GetComponent<ImageHorizoltalContainerScript>().rawImageRight;

        RenderImageButton(index, rawImageLeft);
        // index + 1 may be past the end of the list; RenderImageButton then makes that slot
        // transparent.
        RenderImageButton(index + 1, rawImageRight);
    }

    void RenderImageButton(int index, Button button) {
        if (index < images.Count)  {
            if (images[index].Contains("thmb_still_lock")) {
                Sprite sprite = Resources.Load<Sprite>(images[index]);
                SetImageButton(button, sprite, false);
                return;
            }
            
            button.image.sprite = null;
            string fileName = MyUtils.Utils.GetFileNameFromPath(images[index]);
            string fileUrl = Constants.IMAGE_RESOURCE_PATH + fileName;
            GameControllerScript.instance.ShowLoadingScreen();
            new FileHelper().DownLoadImageAndSaveOrGetIfExist(GameControllerScript.instance, fileUrl, (sprite) =>
            {
                SetImageButton(button, sprite);
                GameControllerScript.instance.HideLoadingScreen();
            });


        } else {
            Color tempColor = button.image.color;
            tempColor.a = 0f;
            button.image.color = tempColor;
        }
    }

    void RenderImageButton(int index, RawImage rawImage) {
        if (index < images.Count)  {
            // Names containing thmb_still_lock are loaded from Resources as given and get no click
            // action.
            if (images[index].Contains("thmb_still_lock")) {
                Texture texture = Resources.Load<Texture>(images[index]);
                SetImageButton(rawImage, texture, false);
                return;
            }
            
            string fileName = MyUtils.Utils.GetFileNameFromPath(images[index]);
            string fileUrl = Constants.IMAGE_RESOURCE_PATH + fileName;
            // Each pending image shows the loading screen, and its callback hides it.
            GameControllerScript.instance.ShowLoadingScreen();
            new FileHelper().DownLoadImageAndSaveOrGetTextureIfExist(GameControllerScript.instance, fileUrl, (texture) =>
            {
                SetImageButton(rawImage, texture);
                GameControllerScript.instance.HideLoadingScreen();
            });


        } else {
            // An empty slot in an odd-length list is made transparent rather than removed, which
            // keeps the row's layout.
            rawImage.color = MyUtils.Utils.ColorTransparent();
        }
    }

    void SetImageButton(Button button, Sprite sprite, bool isSetOnClick = true) {
        if (sprite != null)  {
            button.image.sprite = sprite;
        }

        if (isSetOnClick) {
            button.onClick.AddListener(delegate () {
                GameControllerScript.instance.screenC2C3.GetComponent<ScreenC2C3Script>().PlaySoundEffect(SoundResource.GetSeButtun02());
                GameControllerScript.instance.GoToScreenFullScreenImage(button.image);
            });
        }
    }

    void SetImageButton(RawImage rawImage, Texture texture, bool isSetOnClick = true) {
        // The click handler captures this texture, so the full-screen view shows the image this
        // slot received.
        if (rawImage != null)  {
            rawImage.texture = texture;
            if (isSetOnClick) {
                Button rawButton = rawImage.GetComponent<Button>();
                if (rawButton != null) {
                    rawButton.onClick.AddListener(delegate () {
                        GameControllerScript.instance.screenC2C3.GetComponent<ScreenC2C3Script>().PlaySoundEffect(SoundResource.GetSeButtun02());
                        GameControllerScript.instance.GoToScreenFullScreenImage(texture);
                    });
                }
            }
        }
    }

    void RenderContent() {
        // An even count renders as full pairs. An odd count such as 5 renders pairs for the first
        // 4, then a row with image 4 on the left and an empty right slot (index -1).
        if (images.Count % 2 == 0) {
            RenderImages(images.Count);
            return;
        }
        
        RenderImages(images.Count - 1);
        RenderHorizoltalContainer(images.Count - 1, -1);
    }

    void RenderImages(int imageNumber) {
        foreach (Button imageButton in content.transform.GetComponentsInChildren<Button>())
        {
            Destroy(imageButton.gameObject);      
        }

        for (int i = 0; i < imageNumber; i = i + 2)
        {
            RenderHorizoltalContainer(i, i + 1);
        }
    }

    void RenderHorizoltalContainer(int indexLeft, int indexRight) {
        GameObject horizoltalContainerPrefab = Resources.Load("Prefabs/C2C3/ImageTab/ImageHorizoltalContainer") as GameObject;
        GameObject horizoltalContainerObject = Instantiate(horizoltalContainerPrefab, new Vector3(0, 0, 0), Quaternion.identity);
        horizoltalContainerObject.transform.SetParent(verticalLayoutGroup.transform, false);
        Button buttonLeft = horizoltalContainerObject.GetComponent<ImageHorizoltalContainerScript>().buttonLeft;
        Button buttonRight = horizoltalContainerObject.GetComponent<ImageHorizoltalContainerScript>().buttonRight;

        // A negative index hides the slot by setting its alpha to zero; the left slot is checked
        // the same way.
        if (indexRight >= 0) {
            buttonRight.image.sprite = Resources.Load<Sprite>(images[indexRight]);
            buttonRight.onClick.AddListener(delegate () {
                Debug.Log("buttonRight : "  + indexRight);
                GameControllerScript.instance.GoToScreenFullScreenImage("");
            });
        } else {
            Color tempColor = buttonRight.image.color;
            tempColor.a = 0f;
            buttonRight.image.color = tempColor;
        }
        if (indexLeft >= 0) {
            buttonLeft.image.sprite = Resources.Load<Sprite>(images[indexLeft]);
            buttonLeft.onClick.AddListener(delegate () {
                Debug.Log("buttonLeft : "  + indexLeft);
                GameControllerScript.instance.GoToScreenFullScreenImage("");
            });
        } else {
            Color tempColor = buttonLeft.image.color;
            tempColor.a = 0f;
            buttonLeft.image.color = tempColor;
        }
    }
} 
