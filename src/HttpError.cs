/*
 * Error reply of a request, whose message holds either the server's text or the transport's text.
 */
using System;

[Serializable]
public class HttpError
{
    public string message;
}
