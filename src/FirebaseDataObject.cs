using System;

/// <summary>
/// This device's node in the realtime database; needCleanData true asks the device to wipe its save.
/// </summary>
[Serializable]
public class FirebaseDataObject
{
    public bool needCleanData;

    public FirebaseDataObject(bool needCleanData)
    {
        this.needCleanData = needCleanData;
    }
}
