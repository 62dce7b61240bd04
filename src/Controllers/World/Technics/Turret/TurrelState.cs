/*
 * Turret states: working or destroyed.
 */
namespace Assets.Scripts.Controllers.World.Technics.Turret
{
    public enum TurrelState
    {
        Enabled,
        Destroyed
    }
}
