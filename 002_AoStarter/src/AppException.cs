/*
 * Defines the application's single exception type, which carries an integer error code and a flag
 * saying whether the error was already logged. A static constructor assigns the code numbers and
 * fills MessageTable with message templates for most of them. Every public constructor builds its
 * text through BuildMessage before it sets Code and the logged flag. Code and the flag also travel
 * through runtime serialization under the keys Id and Flag: GetObjectData writes them and the
 * serialization constructor reads them back.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

[Serializable]
public sealed class AppException : System.Exception
{
    /// <summary>
    /// Error code numbers, assigned in the static constructor; they are not contiguous (7 and 29
    /// are never used) and, being public and writable, a reassignment changes which MessageTable
    /// key later lookups use.
    /// </summary>
    public static int UnknownError;
    public static int GeneralError;
    public static int ConfigError;
    public static int FileError;
    public static int ReadError;
    public static int WriteError;
    public static int ParseError;
    public static int TimeoutError;
    public static int LockError;
    public static int NetworkError;
    public static int AccessError;
    public static int SchemaError;
    public static int ConnectionError;
    public static int IndexError;
    public static int CreateError;
    public static int ValidationError;
    public static int StateError;
    public static int DataError;
    public static int LimitError;
    public static int LogLaunchError;
    public static int LaunchError;
    public static int AutoStartError;
    public static int SessionOpenError;
    public static int SessionCloseError;
    public static int ControllerError;
    public static int ActivateError;
    public static int DeactivateError;
    public static int NoLogControllerError;

    /// <summary>
    /// Maps a code to a composite-format template; only the codes from UnknownError through
    /// LimitError get an entry, so the launch, auto-start, session, controller and activation codes
    /// fall back to the GeneralError text.
    /// </summary>
    public static Dictionary<int, string> MessageTable;

    public readonly int Code;
    private bool logged;

    static AppException() {
        UnknownError = 1;
        GeneralError = 2;
        ConfigError = 3;
        FileError = 8;
        ReadError = 9;
        WriteError = 10;
        ParseError = 11;
        TimeoutError = 12;
        LockError = 13;
        NetworkError = 14;
        AccessError = 15;
        SchemaError = 16;
        ConnectionError = 17;
        IndexError = 18;
        CreateError = 19;
        ValidationError = 20;
        StateError = 21;
        DataError = 22;
        LimitError = 30;
        LogLaunchError = 4;
        LaunchError = 5;
        AutoStartError = 6;
        SessionOpenError = 23;
        SessionCloseError = 24;
        ControllerError = 25;
        ActivateError = 26;
        DeactivateError = 27;
        NoLogControllerError = 28;

        MessageTable = new Dictionary<int, string>();
        // The UnknownError entry is also used by BuildMessage as the prefix of every message, not
        // only for unknown codes.
        MessageTable[UnknownError] = Messages.Message14();
        MessageTable[GeneralError] = Messages.Message56();
        MessageTable[ConfigError] = Messages.Message27();
        MessageTable[FileError] = Messages.Message09();
        MessageTable[ReadError] = Messages.Message19();
        MessageTable[WriteError] = Messages.Message20();
        MessageTable[ParseError] = Messages.Message12();
        MessageTable[TimeoutError] = Messages.Message17();
        MessageTable[LockError] = Messages.Message21();
        MessageTable[NetworkError] = Messages.Message10();
        MessageTable[AccessError] = Messages.Message18();
        MessageTable[SchemaError] = Messages.Message22();
        MessageTable[ConnectionError] = Messages.Message15();
        MessageTable[IndexError] = Messages.Message16();
        MessageTable[CreateError] = Messages.Message26();
        MessageTable[ValidationError] = Messages.Message25();
        MessageTable[StateError] = Messages.Message23();
        MessageTable[DataError] = Messages.Message24();
        MessageTable[LimitError] = Messages.Message13();
    }

    /// <summary>
    /// logged tells that the error was already written to the log; IsLogged returns it.
    /// </summary>
    public AppException(int errCode, bool logged, params string[] args)
        : base(BuildMessage(errCode, args))
    {
        Code = errCode;
        SetLogged(logged);
    }

    public AppException(int errCode, bool logged, System.Exception cause, params string[] args)
        : base(BuildMessage(errCode, args), cause)
    {
        Code = errCode;
        SetLogged(logged);
    }

    public AppException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
        // With a null info, Code keeps its default 0 and logged stays false.
        if (info != null)
        {
            Code = info.GetInt32("Id");
            SetLogged(info.GetBoolean("Flag"));
        }
    }

    /// <summary>
    /// Make up error message handling argument forwarding.
    /// </summary>
    /// <param name="errorCode">интересующая ошибка</param>
    /// <param name="args">
    /// аргументы становяться в описании ошиибки по порядку.
    /// </param>
    /// <returns>Подготовленое сообщение об ошибке.</returns>  
    public static string BuildMessage(int errorCode, string[] args)
    {
        string sErr = null;

        if (MessageTable.TryGetValue(errorCode, out sErr))
        {
            // A format failure, such as a template with more placeholders than args supplies, is
            // swallowed and leaves sErr as the raw template.
            try
            {
                sErr = string.Format(sErr, args);
            }
            catch (System.Exception)
            {
            }

        }
        else
        {
            // Codes without an entry use the GeneralError template unformatted, so args are
            // dropped.
            sErr = MessageTable[GeneralError];
        }

        // Example: code 9 with args gives the UnknownError text, then "9", a space, then the
        // ReadError template filled with args.
        return MessageTable[UnknownError] + errorCode.ToString() + " " + sErr;
    }

    public int GetCode()
    {
        return Code;
    }

    public bool IsLogged()
    {
        return logged;
    }

    public void SetLogged(bool value)
    {
        logged = value;
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);

        if (info != null)
        {
            // These keys must match the ones read back by the serialization constructor.
            info.AddValue("Id", Code);
            info.AddValue("Flag", IsLogged());
        }
    }
}
