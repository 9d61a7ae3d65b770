/*
 * Holds a session id, settable only through the constructor, plus an error flag, message and
 * result dictionary that callers set.
 */
using System.Collections.Generic;
using System;

public class EMSToken
{
    public string SessionId
    {
        get;
        private set;
    }
    public Boolean isError
    {
        get;
        set;
    }

    public string ErrorMessage
    {
        get;
        set;
    }

    public Dictionary<string, object> resultSet
    {
        get;
        set;
    }

    /// <summary>
    /// SessionId stays null here.
    /// </summary>
    public EMSToken() { }
    public EMSToken(string SessionId)
    {
        this.SessionId = SessionId;
    }
}
