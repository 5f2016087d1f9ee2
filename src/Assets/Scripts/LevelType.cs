// Level.Type: serialized only; no value is named in the code.
public enum LevelType
{
}
