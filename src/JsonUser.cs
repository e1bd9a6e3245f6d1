/*
 * Request body for User.Create, carrying the uid and password that are posted to create an
 * account.
 */
using System;

[Serializable]
public class JsonUser
{
    public string uid;
    public string password;

    public JsonUser(string uid, string password)
    {
        this.uid = uid;
        this.password = password;
    }
}
