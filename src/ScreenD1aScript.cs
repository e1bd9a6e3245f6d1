using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Story reader. Shows a story's lines one at a time: speaker, text, background and character from
/// the files ScreenB1Script downloaded, the line's effect, its voice, and its choices through D1b.
/// Each line read moves the last-read line id of its kind of story forward.
/// </summary>
public class ScreenD1aScript : ScreenBaseScript
{
    public Text nameText;
    public Text contentText;
    public RawImage backgroundImage;
    public RawImage characterImage;
    // The scene's buttons call OnTapScreen and OnBackButtonClicked.
    public Button tapButton;
    public Button backButton;

    private Story story;
    private List<Line> lines;
    private int index;
    private bool isPlayingEffect;

    /// <summary>
    /// Loaded textures by file name. Kept across stories; a file refreshed from the server is
    /// dropped in Show so it is read again from disk.
    /// </summary>
    private Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();

    void Start()
    {
        RenderUIOnIPX();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnBack();
        }
    }

    /// <summary>
    /// The previous screen is kept by GameControllerScript, which returns to it on back.
    /// </summary>
    public void Show(Story story, GameObject previousScreen)
    {
        base.Show();
        this.story = story;
        this.lines = story.lines != null ? story.lines : new List<Line>();
        this.index = -1;
        this.isPlayingEffect = false;

        foreach (string fileName in GameState.instance.storyResourceUpdatedOnServer)
        {
            textures.Remove(fileName);
        }

        nameText.text = string.Empty;
        contentText.text = string.Empty;
        backgroundImage.texture = null;
        characterImage.texture = null;
        characterImage.gameObject.SetActive(false);

        this.gameObject.SetActive(true);
        NextLine();
    }

    /// <summary>
    /// Goes to the next line. Ignored while an effect plays or D1b is open; on a line whose choice
    /// was dismissed it opens D1b again.
    /// </summary>
    public void OnTapScreen()
    {
        if (story == null || isPlayingEffect || GameControllerScript.instance.screenD1b.activeSelf)
        {
            return;
        }

        if (index >= 0 && HasChoices(lines[index]))
        {
            ShowChoices(lines[index]);
        }
        else
        {
            NextLine();
        }
    }

    protected override void OnBack()
    {
        base.OnBack();
        Debug.Log("OnBack");
        Leave();
    }

    private void NextLine()
    {
        index++;
        if (index >= lines.Count)
        {
            OnStoryDone();
            return;
        }

        Line line = lines[index];
        if (IsEffect(line.effect, EffectName.BLACK_OUT) || IsEffect(line.effect, EffectName.WHITE_OUT))
        {
            // The line is shown once the effect ends.
            int shownIndex = index;
            isPlayingEffect = true;
            GameControllerScript.instance.screenEffect.GetComponent<ScreenEffectScript>().Show(line.effect, () =>
            {
                // onDone can come twice when it overlaps Show's own white-out, and after back.
                if (story != null && shownIndex == index)
                {
                    isPlayingEffect = false;
                    RenderLine(line);
                }
            });
        }
        else
        {
            RenderLine(line);
        }
    }

    private void RenderLine(Line line)
    {
        nameText.text = line.name != null ? line.name : string.Empty;
        contentText.text = line.content != null ? line.content : string.Empty;

        // An empty background or character keeps the one already shown.
        if (!string.IsNullOrEmpty(line.background))
        {
            LoadTexture(line.background, (texture) => backgroundImage.texture = texture);
        }

        if (!string.IsNullOrEmpty(line.character))
        {
            characterImage.gameObject.SetActive(true);
            LoadTexture(line.character, SetCharacterTexture);
        }

        // A character named here is already on; turning on needs one loaded before.
        if (Array.Exists(EffectName.TURN_ON_CHARACTER, (name) => IsEffect(line.effect, name)) && characterImage.texture != null)
        {
            characterImage.gameObject.SetActive(true);
        }
        else if (Array.Exists(EffectName.TURN_OFF_CHARACTER, (name) => IsEffect(line.effect, name)))
        {
            characterImage.gameObject.SetActive(false);
        }

        if (!string.IsNullOrEmpty(line.sound))
        {
            PlayVoice(line.sound);
        }

        MarkLineRead(line);

        if (HasChoices(line))
        {
            ShowChoices(line);
        }
    }

    /// <summary>
    /// The first choice made on a line is kept and scored once; on a re-read D1b enables only that
    /// choice, and picking it again adds nothing.
    /// </summary>
    private void ShowChoices(Line line)
    {
        GameControllerScript.instance.GoToScreenD1b(line.choices, (selectedIndex) =>
        {
            if (selectedIndex == ScreenD1bScript.NOT_SELECTED || story == null)
            {
                return;
            }

            Choice choice = line.choices[selectedIndex];
            if (!UserData.instance.IsThisLineSelectecChoice(choice.lineId))
            {
                UserData.instance.AddChoiceSelectedOfLine(choice.lineId, choice.identification);
                UserData.instance.AddScore(choice.score);
                UserData.instance.SaveAsJson();
            }
            NextLine();
        });
    }

    /// <summary>
    /// A prologue moves no last-read id. The album's CG tabs are built from these ids.
    /// </summary>
    private void MarkLineRead(Line line)
    {
        if (story.isPrologueStory)
        {
            return;
        }

        if (!string.IsNullOrEmpty(story.sideStoryId))
        {
            UserData.instance.SetLastReadedSideStoryLineId(story.sideStoryId, line.identification);
        }
        else if (story.isEndingStory && story.isSpecialEnding)
        {
            UserData.instance.SetLastReadedSpecialEndingLineId(line.identification);
        }
        else if (story.isEndingStory)
        {
            UserData.instance.SetLastReadedNormalEndingLineId(line.identification);
        }
        else
        {
            UserData.instance.SetLastReadedMainStoryLineId(line.identification);
        }
    }

    /// <summary>
    /// The last main story (where ScreenB1Script.SaveCurrentStoryEpisode stops) unlocks an ending;
    /// an ending asks for the restart on the next main-story tap; a side story is marked read.
    /// </summary>
    private void OnStoryDone()
    {
        if (story.isEndingStory)
        {
            UserData.instance.isNeedResetUserProcessData = true;
        }
        else if (!string.IsNullOrEmpty(story.sideStoryId))
        {
            UserData.instance.MarkReadedSideStory(story.sideStoryId);
        }
        else if (!story.isPrologueStory && story.episodeId == Constants.MAX_EPISODE && story.identification == Constants.MAX_STORY_IN_EPISODE)
        {
            UserData.instance.SetIsReadingMainStoryDoneAll(true);
            GameState.instance.UnlockEndingStory();
        }
        Leave();
    }

    /// <summary>
    /// Saves and syncs what was read, stops the voice and returns to the screen that opened the
    /// story.
    /// </summary>
    private void Leave()
    {
        if (story == null)
        {
            return;
        }
        story = null;

        UserData.instance.SaveAsJson();
        UserData.instance.SyncDataToServer();
        SoundControllerScript.instance.StopAudio();
        GameControllerScript.instance.OnBackFromScreenD1a();
    }

    /// <summary>
    /// A texture from the cache, else from its file in persistentDataPath. A texture arriving after
    /// the reader moved on is cached but not shown.
    /// </summary>
    private void LoadTexture(string fileName, Action<Texture2D> onLoaded)
    {
        Texture2D cached;
        if (textures.TryGetValue(fileName, out cached))
        {
            onLoaded(cached);
            return;
        }

        int shownIndex = index;
        new FileHelper().LoadTextureAsyn(this, Application.persistentDataPath + "/" + fileName, (texture) =>
        {
            if (texture == null)
            {
                return;
            }
            texture.name = fileName;
            textures[fileName] = texture;
            if (story != null && shownIndex == index)
            {
                onLoaded(texture);
            }
        });
    }

    /// <summary>
    /// Keeps the texture's ratio, scaled down to at most MAX_CHARACTER_HEIGHT tall.
    /// </summary>
    private void SetCharacterTexture(Texture2D texture)
    {
        characterImage.texture = texture;
        float scale = texture.height > Constants.MAX_CHARACTER_HEIGHT ? (float)Constants.MAX_CHARACTER_HEIGHT / texture.height : 1f;
        characterImage.GetComponent<RectTransform>().sizeDelta = new Vector2(texture.width * scale, texture.height * scale);
    }

    /// <summary>
    /// The voice is the downloaded mp3; the clip is named by its file. Play stops the previous voice.
    /// </summary>
    private void PlayVoice(string fileName)
    {
        if (FileHelper.IsExists(Application.persistentDataPath + "/" + fileName))
        {
            SoundControllerScript.instance.Play(AudioClip.Create(fileName, 1, 1, 44100, false));
        }
    }

    private static bool HasChoices(Line line)
    {
        return line.choices != null && line.choices.Count > 0;
    }

    private static bool IsEffect(string effect, string name)
    {
        return string.Compare(effect, name, true) == 0;
    }
}
