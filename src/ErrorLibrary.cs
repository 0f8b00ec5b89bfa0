using System;
using System.Collections.Generic;
using CangkulanServer.Operations;

/// <summary>
/// Messages for the game server's error codes: one entry per ErrorCode value, its message being
/// the code's name (e.g. 24 reads "ClientTimeout").
/// </summary>
public class ErrorLibrary
{
    public class ErrorEntry
    {
        public int ErrorCode;
        public string ErrorMessage;
    }

    public List<ErrorEntry> ErrorCodeList;

    private static ErrorLibrary _instance;

    private ErrorLibrary()
    {
        ErrorCodeList = new List<ErrorEntry>();
        foreach (ErrorCode code in Enum.GetValues(typeof(ErrorCode)))
        {
            ErrorEntry entry = new ErrorEntry();
            entry.ErrorCode = (int)code;
            entry.ErrorMessage = code.ToString();
            ErrorCodeList.Add(entry);
        }
    }

    public static ErrorLibrary Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ErrorLibrary();
            }
            return _instance;
        }
    }
}
