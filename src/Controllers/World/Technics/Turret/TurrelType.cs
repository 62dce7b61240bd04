/*
 * The two turret kinds, FirstType and SecondType.
 */
namespace Assets.Scripts.Controllers.World.Technics.Turret
{
    public enum TurrelType
    {
        FirstType,
        SecondType
    }
}
