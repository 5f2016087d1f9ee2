// The game's own UNET message ids (sent as short), above UNET's built-in ids.
public enum KMsgType : short
{
    Fire = 1000
}
