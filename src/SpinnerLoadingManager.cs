using UnityEngine;

/// <summary>
/// A loading spinner (the prefab at PREFAB_PATH) laid over an image while it downloads.
/// </summary>
public class SpinnerLoadingManager
{
    private static string PREFAB_PATH = "Prefabs/SpinnerLoading";

    public static SpinnerLoadingManager instance = new SpinnerLoadingManager();

    private SpinnerLoadingManager() { }

    public GameObject Show(MonoBehaviour context, GameObject parent)
    {
        GameObject prefab = Resources.Load<GameObject>(PREFAB_PATH);
        GameObject spinner = Object.Instantiate(prefab, new Vector3(0, 0, 0), Quaternion.identity);
        spinner.transform.SetParent(parent.transform, false);
        spinner.SetActive(true);
        return spinner;
    }
}
