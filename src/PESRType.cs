// PESR.Type: serialized only; no value is named in the code.
public enum PESRType
{
}
