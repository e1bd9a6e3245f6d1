// The scene and the prefabs of the game, built in code: what Unity's scene and prefab files hold in the real project.
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class SceneBuilder
{
    public static GameObject canvas;
    public static List<GameObject> roots = new List<GameObject>();

    // Hierarchy order under the canvas = drawing order: later siblings draw on top.
    static readonly string[] screenOrder = {
        "screenB1", "screenC1", "screenC2C3", "screenC4", "screenC5C6", "screenE1", "screenE2a", "screenE2b", "screenF1", "screenF2",
        "screenD1a", "screenA2", "screenA3", "screenA4", "screenA5", "screenA1", "screenD1b", "screenA1a", "screenA3a",
        "screenB1a", "screenB1b", "screenB1c", "screenB1d", "screenB1e1", "screenB1e2", "screenB1e3", "screenB1f", "screenB1g",
        "screenE2c", "screenF1a", "screenConfirmation", "screenFullScreenImage", "screenG", "screenEffect", "screenNotification", "screenLoading" };

    /// <summary>
    /// Builds everything under inactive roots, then activates the roots as a loaded scene would (Awake now, Start on the first frame).
    /// </summary>
    public static void Build()
    {
        RegisterPrefabs();
        var camera = Root("Main Camera").AddComponent<Camera>();
        Fill(Root("SoundController").AddComponent<SoundControllerScript>());
        canvas = Root("Canvas");
        canvas.AddComponent<Canvas>();
        var scaler = canvas.AddComponent<CanvasScaler>();
        scaler.referenceResolution = new Vector2(1080, 1920);
        canvas.AddComponent<MainCanvasScript>().canvasScaler = scaler;
        var gc = Root("GameController").AddComponent<GameControllerScript>();
        gc.mainCamera = camera;

        var scripts = new Dictionary<string, MonoBehaviour>();
        foreach (string name in screenOrder)
        {
            var screen = Stretch(Child(canvas, name));
            screen.SetActive(false);
            typeof(GameControllerScript).GetField(name).SetValue(gc, screen);
            var type = typeof(GameControllerScript).Assembly.GetType("S" + name.Substring(1) + "Script");
            if (type != null) scripts[name] = (MonoBehaviour)Add(screen, type);
        }
        Make(typeof(Image), gc.screenG, "maintenance");
        gc.screenFullScreenImage.AddComponent<Animator>();

        // B1: hearts, the character carousel and the event strip, which the scripts reach through their static instances.
        var b1 = (ScreenB1Script)scripts["screenB1"];
        var hearts = Child(gc.screenB1, "hearts");
        hearts.AddComponent<HorizontalLayoutGroup>();
        var heartScript = hearts.AddComponent<HeartContainerScript>();
        for (int i = 1; i <= 5; i++) heartScript.heartImages.Add((Image)Make(typeof(Image), hearts, "heart" + i));
        // Pages one screen wide side by side; the content's left edge is its position (CharactersScrollViewScript.OnEndDrag reads it).
        var carousel = Stretch(Child(gc.screenB1, "charactersScrollView"));
        var carouselScroll = carousel.AddComponent<ScrollRect>();
        var carouselScript = carousel.AddComponent<CharactersScrollViewScript>();
        carouselScript.charactersScrollContent = b1.charactersScrollContent = Child(carousel, "charactersScrollContent");
        carouselScript.charactersScrollContent.AddComponent<HorizontalLayoutGroup>();
        carouselScroll.content = LeftEdge(carouselScript.charactersScrollContent, Screen.width * 5, Screen.height);
        for (int i = 0; i < 5; i++)
        {
            carouselScript.rawImages.Add((RawImage)Make(typeof(RawImage), carouselScript.charactersScrollContent, "chara_0" + i));
            carouselScript.rawImages[i].GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
        }
        // The event strip spans the screen; its banners move left from the left edge.
        var strip = Stretch(Child(gc.screenB1, "eventsScrollView"));
        ((RectTransform)strip.transform).anchorMax = new Vector2(1, 0);
        ((RectTransform)strip.transform).sizeDelta = new Vector2(0, 300);
        var stripScroll = strip.AddComponent<ScrollRect>();
        var stripScript = strip.AddComponent<EventsScrollViewScript>();
        stripScript.content = Child(strip, "content");
        stripScript.content.AddComponent<HorizontalLayoutGroup>();
        stripScroll.content = LeftEdge(stripScript.content, 0, 300);
        stripScript.container = Child(strip, "container");
        b1.eventsContainer = strip;
        b1.kibdangoImages = Child(gc.screenB1, "kibdangoImages");
        b1.kibdangoImages.AddComponent<RawImage>();
        Fill(b1);
        b1.soundButton.onClick.AddListener(() => b1.OnSoundButtonClick(b1.soundButton));

        // C2C3 and C5C6: the story and image tabs with their contents.
        foreach (string name in new[] { "screenC2C3", "screenC5C6" })
        {
            var c = (ScreenC2C3Script)scripts[name];
            c.storyTab = Child(c.gameObject, "storyTab");
            Fill(c.storyTab.AddComponent<StoryTabContentScript>());
            c.imageTab = Child(c.gameObject, "imageTab");
            Fill(c.imageTab.AddComponent<ImageTabContentScript>());
            c.imageTab.SetActive(false);
            Fill(c);
            c.storyButtonTab.onClick.AddListener(c.OnStoryTabClicked);
            c.imageButtonTab.onClick.AddListener(c.OnCGImagesTabClicked);
        }

        // B1e1/B1e2: the title and content texts are buttons too (Bind listens on them).
        foreach (string name in new[] { "screenB1e1", "screenB1e2" })
        {
            var e = (ScreenB1e1Script)scripts[name];
            e.title = (Text)Make(typeof(Text), e.gameObject, "title");
            e.title.gameObject.AddComponent<Button>();
            e.content = (Text)Make(typeof(Text), e.gameObject, "content");
            e.content.gameObject.AddComponent<Button>();
            // Show hides only the checkbox image when a message has none: the don't-show-again buttons sit inside it.
            e.checkboxImage = (Image)Make(typeof(Image), e.gameObject, "checkboxImage");
            e.checkedButton = (Button)Make(typeof(Button), e.checkboxImage.gameObject, "checkedButton");
            e.noneCheckedButton = (Button)Make(typeof(Button), e.checkboxImage.gameObject, "noneCheckedButton");
        }

        // D1b: each choice text is its button's label.
        var d1b = (ScreenD1bScript)scripts["screenD1b"];
        d1b.buttonChoice1 = (Button)Make(typeof(Button), d1b.gameObject, "buttonChoice1");
        d1b.buttonChoice2 = (Button)Make(typeof(Button), d1b.gameObject, "buttonChoice2");
        d1b.buttonChoice3 = (Button)Make(typeof(Button), d1b.gameObject, "buttonChoice3");
        d1b.textChoice1 = d1b.buttonChoice1.GetComponentInChildren<Text>(true);
        d1b.textChoice2 = d1b.buttonChoice2.GetComponentInChildren<Text>(true);
        d1b.textChoice3 = d1b.buttonChoice3.GetComponentInChildren<Text>(true);

        foreach (var script in scripts.Values) Fill(script);
        var d1a = (ScreenD1aScript)scripts["screenD1a"];
        d1a.tapButton.onClick.AddListener(d1a.OnTapScreen);
        d1a.backButton.onClick.AddListener(d1a.OnBackButtonClicked);

        // The bindings the real scene makes in the inspector for buttons and fields that the scripts do not bind themselves.
        var notification = (ScreenNotificationScript)scripts["screenNotification"];
        notification.closeButton.onClick.AddListener(notification.Hide);
        var b1e3 = (ScreenB1e3Script)scripts["screenB1e3"];
        b1e3.closeButton.onClick.AddListener(b1e3.Hide);
        var a2 = (ScreenA2Script)scripts["screenA2"];
        a2.idInputField.onEndEdit.AddListener(s => a2.ValidateIdInputField());
        a2.passwordInputField.onEndEdit.AddListener(s => a2.ValidatePasswordInputField());
        var a3 = (ScreenA3Script)scripts["screenA3"];
        a3.idInputField.onEndEdit.AddListener(s => a3.ValidateIdInputField());
        a3.passwordInputField.onEndEdit.AddListener(s => a3.ValidatePasswordInputField());

        foreach (var root in roots) root.SetActive(true);
    }

    /// <summary>
    /// The prefabs the scripts load: assets outside the scene (Resources.Register), with their scripts and children.
    /// </summary>
    static void RegisterPrefabs()
    {
        Prefab("Prefabs/B1/EventBannerButton", go => ((RectTransform)go.transform).sizeDelta = new Vector2(700, 300), typeof(Image), typeof(Button), typeof(EventBannerScript));
        Prefab("Prefabs/E1/SideStoryBanner", null, typeof(Image), typeof(Button), typeof(SideStoryBannerScript));
        Prefab("Prefabs/C2C3/StoryTab/Row", null, typeof(HorizontalLayoutGroup));
        Prefab("Prefabs/C2C3/StoryTab/StoryImage", null, typeof(Image), typeof(Button), typeof(StoryImageScript));
        Prefab("Prefabs/C2C3/StoryTab/EpisodeButton", go => go.GetComponent<EpisodeButtonScript>().button = go.GetComponent<Button>(),
            typeof(Image), typeof(Button), typeof(EpisodeButtonScript));
        Prefab("Prefabs/C2C3/StoryTab/EndingStoryButton", go => go.GetComponent<EndingStoryButtonScript>().button = go.GetComponent<Button>(),
            typeof(Image), typeof(Button), typeof(EndingStoryButtonScript));
        Prefab("Prefabs/C2C3/StoryTab/StoryContainerScrollView", null, typeof(ScrollRect), typeof(Animator), typeof(StoryContainerScrollViewScript));
        // The raw row's cells are RawImages that are buttons too.
        Prefab("Prefabs/C2C3/ImageTab/ImageHorizoltalContainerRaw", go =>
        {
            var row = go.GetComponent<ImageHorizoltalContainerScript>();
            row.rawImageLeft = (RawImage)Make(typeof(RawImage), go, "rawImageLeft");
            row.buttonLeft = row.rawImageLeft.gameObject.AddComponent<Button>();
            row.rawImageRight = (RawImage)Make(typeof(RawImage), go, "rawImageRight");
            row.buttonRight = row.rawImageRight.gameObject.AddComponent<Button>();
        }, typeof(HorizontalLayoutGroup), typeof(ImageHorizoltalContainerScript));
        Prefab("Prefabs/C2C3/ImageTab/ImageHorizoltalContainer", null, typeof(HorizontalLayoutGroup), typeof(ImageHorizoltalContainerScript));
        Prefab("Prefabs/SpinnerLoading", null, typeof(Image));
    }

    /// <summary>
    /// The components in order (the script last), then `setup` for what the helper cannot guess, then the script's other fields.
    /// </summary>
    static GameObject Prefab(string path, Action<GameObject> setup, params Type[] types)
    {
        var go = new GameObject(Path.GetFileName(path));
        go.SetActive(false); // nothing of it runs while it is built; Register makes it an active asset outside the scene
        foreach (var type in types) Add(go, type);
        var image = go.GetComponent<Image>();
        if (image != null) image.sprite = Resources.Load<Sprite>("Sprites/" + go.name);
        setup?.Invoke(go);
        if (go.GetComponent(types[types.Length - 1]) is MonoBehaviour script) Fill(script);
        var scroll = go.GetComponent<ScrollRect>();
        if (scroll != null) scroll.content = go.GetComponent<StoryContainerScrollViewScript>().content.GetComponent<RectTransform>();
        Resources.Register(path, go);
        return go;
    }

    static GameObject Root(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        roots.Add(go);
        return go;
    }

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    static GameObject Stretch(GameObject go)
    {
        var rect = (RectTransform)go.transform;
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = new Vector2(1, 1);
        rect.sizeDelta = Vector2.zero;
        return go;
    }

    static RectTransform LeftEdge(GameObject go, float width, float height)
    {
        var rect = (RectTransform)go.transform;
        rect.anchorMin = rect.anchorMax = rect.pivot = new Vector2(0, 0.5f);
        rect.sizeDelta = new Vector2(width, height);
        return rect;
    }

    static Component Add(GameObject go, Type type)
    {
        return go.GetComponent(type) ?? go.AddComponent(type);
    }

    /// <summary>
    /// Fills every null public field of a script that names a scene object with a new child named after the field.
    /// </summary>
    public static void Fill(MonoBehaviour script)
    {
        foreach (var field in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (field.GetValue(script) == null && Make(field.FieldType, script.gameObject, field.Name) is object value)
                field.SetValue(script, value);
        }
    }

    /// <summary>
    /// A child named `name` holding what a field of this type refers to: a GameObject (a dialog gets its Animator, content its layout group),
    /// a Transform, or a component (a Button with its Image and label, an Image with a placeholder sprite, a ScrollRect with its content...).
    /// </summary>
    public static object Make(Type type, GameObject parent, string name)
    {
        if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type)) return null;
        var go = Child(parent, name);
        if (type == typeof(GameObject))
        {
            if (name == "dialog") go.AddComponent<Animator>();
            if (name == "content") go.AddComponent<VerticalLayoutGroup>();
            return go;
        }
        if (type == typeof(Transform)) return go.transform;
        var c = Add(go, type);
        if (c is Button button)
        {
            button.image = go.AddComponent<Image>();
            button.image.sprite = Resources.Load<Sprite>("Sprites/" + name);
            Make(typeof(Text), go, "Text");
        }
        if (c is Image image) image.sprite = Resources.Load<Sprite>("Sprites/" + name);
        if (c is Text text) text.text = string.Empty;
        if (c is ScrollRect scroll) scroll.content = Child(go, "content").GetComponent<RectTransform>();
        return c;
    }
}
