/*
 * Holds a single handler that plays a button sound and opens the store page for the package id in
 * GameConfig.
 */
using UnityEngine;
using UnityEngine.UI;
using MyUtils;

public class ScreenA1aScript : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }

    public void OpenStore()
    {
        SoundControllerScript.instance.PlaySoundEffect(SoundResource.GetSeButtun02());
        Utils.OpenStore(GameConfig.instance.packageId);
    }
}
