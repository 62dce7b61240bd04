/*
 * Materials a hittable object reports through IHitable.GetMaterialType.
 */
namespace Assets.Scripts.Controllers.World.Base
{
    public enum MaterialType
    {
        Iron,
        Meat,
        Wood,
        Stone
    }
}
