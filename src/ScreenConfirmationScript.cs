/*
 * Modal yes/no panel: Show stores the callback and activates the panel, and OnOk or OnCancel hide
 * it before passing true or false to that callback.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ScreenConfirmationScript : MonoBehaviour
{
	private Action<bool> callback = null;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void OnOk()
    {
		CallBack(true);
    }

    public void OnCancel()
    {
		CallBack(false);
    }

	private void CallBack(bool isOk)
	{
		// Deactivating first lets the callback call Show again and reopen the panel.
		gameObject.SetActive(false);
		if (callback != null)
		{
			callback(isOk);
		} 
	}

    public void Show(string title, string content, Action<bool> callback)
    {
		this.callback = callback;
		gameObject.SetActive(true);
    }
}
