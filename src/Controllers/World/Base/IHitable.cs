using Assets.Scripts.Models.Items;

namespace Assets.Scripts.Controllers.World.Base
{
    /// <summary>
    /// Anything a weapon or tool can damage.
    /// </summary>
    public interface IHitable
    {
        void Hit(ItemBase item, float damageCoeff);
        MaterialType GetMaterialType();
        void SetMaxHp(float newHp);
        float GetMaxHp();
        float GetHp();
        bool NeedShowDamage();
    }
}
