// Outcome of a server request; ServerAPI reports success as None, the GUIs test Success: the same value.
public enum RequestError
{
    None,
    Success = None,
    Error,
    Internet,
    Timeout,
    Unauthorized,
    CustomError
}
