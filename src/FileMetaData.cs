using System;

[Serializable]
public class FileMetaData
{
    /// <summary>
    /// The file's write time on the server, in milliseconds since 1970 (UTC).
    /// </summary>
    public long lastModified;
}
