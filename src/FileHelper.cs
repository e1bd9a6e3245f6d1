/*
 * Fetches server files, keeps each under Application.persistentDataPath named by the URL's file
 * name, and turns their bytes into textures or sprites. Every public loader starts a coroutine on
 * the caller's MonoBehaviour and reports through a callback, where null stands for a failed
 * download or a missing file. GetBytes reads the saved copy when one exists and downloads
 * otherwise. Whether a saved copy is older than the server's is a separate check,
 * CheckIsFileUpdatedOnServer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Files downloaded from the server are kept under Application.persistentDataPath by file name.
/// </summary>
public class FileHelper
{
    public static bool IsExists(string path)
    {
        return File.Exists(path);
    }

    private static string LocalPath(string url)
    {
        return Application.persistentDataPath + "/" + MyUtils.Utils.GetFileNameFromPath(url);
    }

    /// <summary>
    /// Downloads and saves every file, then calls back once: false with a message when any failed.
    /// </summary>
    public void DownloadFiles(List<string> urls, MonoBehaviour context, Action<bool, string> callback)
    {
        context.StartCoroutine(DownloadFilesRoutine(urls, callback));
    }

    private IEnumerator DownloadFilesRoutine(List<string> urls, Action<bool, string> callback)
    {
        List<string> failed = new List<string>();
        // Downloads run one after another, each waiting for the previous one to finish. A failure
        // is recorded and the loop goes on, so the callback comes once, after all URLs.
        foreach (string url in urls)
        {
            yield return Download(url, (bytes) => { if (bytes == null) failed.Add(url); });
        }
        callback(failed.Count == 0, failed.Count == 0 ? string.Empty : "Download failed: " + string.Join(", ", failed));
    }

    /// <summary>
    /// Gives null bytes when the download failed.
    /// </summary>
    private IEnumerator Download(string url, Action<byte[]> callback)
    {
        UnityWebRequest request = UnityWebRequest.Get(url);
        yield return request.SendWebRequest();
        // An HTTP status of 400 or more counts as a failure even when request.error is empty, and
        // nothing is written to disk then.
        if (!String.IsNullOrEmpty(request.error) || request.responseCode >= 400)
        {
            Debug.Log("Download error " + url + ": " + request.error);
            callback(null);
            yield break;
        }
        byte[] bytes = request.downloadHandler.data;
        // Overwrites any saved file of the same name, so URLs ending in the same file name share
        // one local copy.
        File.WriteAllBytes(LocalPath(url), bytes);
        callback(bytes);
    }

    private IEnumerator GetBytes(string url, Action<byte[]> callback)
    {
        string path = LocalPath(url);
        // An existing file is returned as it is, without a request.
        if (IsExists(path))
        {
            callback(File.ReadAllBytes(path));
        }
        else
        {
            yield return Download(url, callback);
        }
    }

    private static Texture2D ToTexture(byte[] bytes)
    {
        if (bytes == null)
        {
            return null;
        }
        // The 2x2 size is only a starting size; LoadImage resizes the texture to the decoded
        // image.
        Texture2D texture = new Texture2D(2, 2);
        texture.LoadImage(bytes);
        return texture;
    }

    public void DownLoadImageAndSaveOrGetIfExist(MonoBehaviour context, string url, Action<Sprite> callback)
    {
        context.StartCoroutine(GetBytes(url, (bytes) => {
            Texture2D texture = ToTexture(bytes);
            callback(texture == null ? null : Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)));
        }));
    }

    public void DownLoadImageAndSaveOrGetTextureIfExist(MonoBehaviour context, string url, Action<Texture> callback)
    {
        context.StartCoroutine(GetBytes(url, (bytes) => callback(ToTexture(bytes))));
    }

    public void LoadTextureAsyn(MonoBehaviour context, string path, Action<Texture2D> callback)
    {
        context.StartCoroutine(LoadTextureRoutine(path, callback));
    }

    private IEnumerator LoadTextureRoutine(string path, Action<Texture2D> callback)
    {
        // Waits one frame, so the callback never runs inside the caller's own call.
        yield return null;
        callback(ToTexture(IsExists(path) ? File.ReadAllBytes(path) : null));
    }

    /// <summary>
    /// True when the server's lastModified (ms) is newer than the local file's write time; a file
    /// without metadata counts as not updated.
    /// </summary>
    public static bool CheckIsFileUpdatedOnServer(string localPath, string fileName, Dictionary<string, FileMetaData> filesMetaData)
    {
        if (filesMetaData == null || !filesMetaData.ContainsKey(fileName))
        {
            return false;
        }
        // The local write time is converted to UTC milliseconds to match lastModified. For
        // example, server 1700 against local 1500 gives true.
        double local = MyUtils.Utils.GetMilliseconds(File.GetLastWriteTime(localPath).ToUniversalTime());
        return filesMetaData[fileName].lastModified > local;
    }
}
