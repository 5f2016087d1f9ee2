// The printed boards Vuforia recognises (Board.NameToID); stored as an int in PrefSec "BoardID", where 6 is the teaser board (GameManager.SawTeaser).
public enum BoardEnum
{
    Vortex,
    Zordan,
    Ogger,
    Card,
    HoleTeaser,
    Harong,
    Teaser = 6,
    Doran,
    Robots,
    Stand,
    Demo
}
