// The special stage numbers of the game modes (GameManager.StageNumber).
public enum StageIdEnum
{
    STAGE_SURVIVAL = -2,
    STAGE_ARCADE = -3,
    STAGE_DEMO = -4,
    STAGE_MULTIPLAYER = -5,
    STAGE_MULTIPLAYER_COOP = -6
}
