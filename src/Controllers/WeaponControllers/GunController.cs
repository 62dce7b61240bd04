using System.Collections;
using Assets.Scripts.Controllers.Characters.PlayerControllers;
using UnityEngine;

namespace Assets.Scripts.Controllers.WeaponControllers
{
    /// <summary>
    /// Base of every weapon that fires: a shot plays the weapon's own effect coroutine from the
    /// muzzle, FireEffect.
    /// </summary>
    public abstract class GunController : MonoBehaviour
    {
        public GameObject                   FireEffect;

        public virtual void Initialize(PlayerViewController player)
        {
        }

        public void MakeShotEffect()
        {
            StartCoroutine(AnimCoroutine());
        }

        protected abstract IEnumerator AnimCoroutine();
    }
}
