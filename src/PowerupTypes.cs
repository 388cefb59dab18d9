/*
 * Powerup kinds, with None as the default value zero.
 */
namespace Game
{
    public enum PowerupTypes
    {
        None,
        Punk,
        Shot,
        BouncyShot,
        SmartShot,
        Bomb,
        DisableEnemies,
        WaterResistent,
        ExtraLive,
        Speed,
        Jump,
        Dash,
    }
}
