/*
 * Shows up to three choices as buttons and reports the picked index through the callback passed to
 * Show. Start wires each button once, through Bind, to pass its fixed index 0–2. Show stores the
 * choice list and callback, fills the texts and button states, then activates the object. Escape
 * reports NOT_SELECTED instead. The screen hides only when a callback is set, right after calling
 * it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScreenD1bScript : ScreenBaseScript
{
    /// <summary>
    /// Reported when the player backs out without choosing; -1 cannot clash with a button index
    /// 0–2.
    /// </summary>
    public static int NOT_SELECTED = -1;
    // Start is called before the first frame update
    void Start()
    {
        Bind();
    }

    // Update is called once per frame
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

        if (this.callback != null)
        {
            this.callback(ScreenD1bScript.NOT_SELECTED);
            Hide();
        }
    }

    private void Hide()
    {
        this.gameObject.SetActive(false);
    }

    private List<Choice> choices;
    private Action<int> callback;

    public Button buttonChoice1;
    public Button buttonChoice2;
    public Button buttonChoice3;

    public Text textChoice1;
    public Text textChoice2;
    public Text textChoice3;

    public void Show(List<Choice> choices, Action<int> callback)
    {
        this.choices = choices;
        this.callback = callback;
        RenderChoices();
        this.gameObject.SetActive(true);
    }

    private void RenderChoices()
    {
        List<Text> listText = new List<Text> { textChoice1, textChoice2 , textChoice3 };
        List<Button> listButton = new List<Button> { buttonChoice1, buttonChoice2, buttonChoice3 };
        for (int i = 0; i < listText.Count; i++)
        {
            // Choices are indexed 0–2 directly, so the list given to Show must hold at least three
            // entries; a null entry renders empty and disabled.
            RenderOptionText(listText[i], choices[i]);
            SetInteractableSelectedChoiceOfThisLine(listButton[i], choices[i]);
        }
    }

    private void SetInteractableSelectedChoiceOfThisLine(Button button, Choice choice)
    {
        // If this line was already answered, only the button whose identification equals the
        // stored selection stays clickable. For example, if B was chosen before, B is enabled and
        // A and C are disabled. Otherwise any non-null choice is enabled.
        var isThisLineSelectecChoice = choice != null && UserData.instance.IsThisLineSelectecChoice(choice.lineId);
        if (isThisLineSelectecChoice)
        {
            var lineIdSelected = UserData.instance.GetChoiceSelectedOfLine(choice.lineId);
            if (lineIdSelected  == choice.identification)
            {
                button.interactable = true;
            }
            else
            {
                button.interactable = false;
            }
        }
        else
        {
            button.interactable = choice != null;
        }
    }

    private void Bind()
    {
        List<Button> listButton = new List<Button> { buttonChoice1, buttonChoice2, buttonChoice3 };
        for (int i = 0; i < listButton.Count; i++)
        {
            SetOnClickForButton(listButton[i], i);
        }
    }

    private void SetOnClickForButton(Button button, int index)
    {
        // Each call gets its own index parameter, so each listener keeps the index of its own
        // button.
        button.onClick.AddListener(() =>
        {
            PlaySoundEffect(SoundResource.GetSeButtun02());
            if (this.callback != null)
            {
                this.callback(index);
                Hide();
            }
        });
    }

    private void RenderOptionText(Text text, Choice choice)
    {
        text.text = choice != null ? choice.content.Trim() : string.Empty;
    }
}
