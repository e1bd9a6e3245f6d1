using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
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

    /// <summary>
    /// While D1b is open the back key closes D1b only.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && !GameControllerScript.instance.screenD1b.activeSelf)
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
        index = -1;
        isPlayingEffect = false;
        foreach (string fileName in GameState.instance.storyResourceUpdatedOnServer)
        {
            textures.Remove(fileName);
        }
        nameText.text = contentText.text = string.Empty;
        backgroundImage.texture = characterImage.texture = null;
        characterImage.gameObject.SetActive(false);
        gameObject.SetActive(true);
        NextLine();
    }

    /// <summary>
    /// Goes to the next line. Ignored while an effect plays or D1b is open; on a line whose choices
    /// were closed without a choice it opens D1b again.
    /// </summary>
    public void OnTapScreen()
    {
        if (isPlayingEffect || GameControllerScript.instance.screenD1b.activeSelf)
        {
            return;
        }
        if (story.lines[index].choices.Count > 0)
        {
            ShowChoices(story.lines[index]);
        }
        else
        {
            NextLine();
        }
    }

    protected override void OnBack()
    {
        base.OnBack();
        SoundControllerScript.instance.StopAudio();
        GameControllerScript.instance.OnBackFromScreenD1a();
    }

    private void NextLine()
    {
        index++;
        if (index >= story.lines.Count)
        {
            OnStoryDone();
            return;
        }

        Line line = story.lines[index];
        if (IsEffect(line.effect, EffectName.BLACK_OUT) || IsEffect(line.effect, EffectName.WHITE_OUT))
        {
            // The line is shown once the effect ends. ScreenEffectScript calls its latest onDone,
            // twice when Show's own white-out is still running, and also after the reader was left.
            isPlayingEffect = true;
            GameControllerScript.instance.screenEffect.GetComponent<ScreenEffectScript>().Show(line.effect, () =>
            {
                if (isPlayingEffect && gameObject.activeSelf)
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
        nameText.text = line.name;
        contentText.text = line.content;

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
            StartCoroutine(PlayVoice(line.sound));
        }

        MarkLineRead(line);

        if (line.choices.Count > 0)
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
            if (selectedIndex == ScreenD1bScript.NOT_SELECTED)
            {
                return;
            }

            Choice choice = line.choices[selectedIndex];
            if (!UserData.instance.IsThisLineSelectecChoice(choice.lineId))
            {
                UserData.instance.AddChoiceSelectedOfLine(choice.lineId, choice.identification);
                UserData.instance.AddScore(choice.score);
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
        else if (story.episodeId == Constants.MAX_EPISODE && story.identification == Constants.MAX_STORY_IN_EPISODE
            && UserData.instance.currentEpisodeId == Constants.MAX_EPISODE && UserData.instance.currentStoryId == Constants.MAX_STORY_IN_EPISODE)
        {
            // Only the player's current story, where ScreenB1Script stops the progress: a re-read from the album changes nothing.
            UserData.instance.SetIsReadingMainStoryDoneAll(true);
            GameState.instance.UnlockEndingStory();
        }
        UserData.instance.SaveAsJson();
        UserData.instance.SyncDataToServer();
        OnBack();
    }

    /// <summary>
    /// A texture from the cache, else from its file in persistentDataPath.
    /// </summary>
    private void LoadTexture(string fileName, Action<Texture2D> onLoaded)
    {
        Texture2D cached;
        if (textures.TryGetValue(fileName, out cached))
        {
            onLoaded(cached);
            return;
        }
        new FileHelper().LoadTextureAsyn(this, Application.persistentDataPath + "/" + fileName, (texture) =>
        {
            texture.name = fileName;
            textures[fileName] = texture;
            onLoaded(texture);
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
    /// The voice is the downloaded mp3; Play stops the voice before it.
    /// </summary>
    private IEnumerator PlayVoice(string fileName)
    {
        UnityWebRequest request = UnityWebRequestMultimedia.GetAudioClip("file://" + Application.persistentDataPath + "/" + fileName, AudioType.MPEG);
        yield return request.SendWebRequest();
        SoundControllerScript.instance.Play(DownloadHandlerAudioClip.GetContent(request));
    }

    private static bool IsEffect(string effect, string name)
    {
        return string.Compare(effect, name, true) == 0;
    }
}
