/*
 * Holds two particle systems, but Emit has an empty body and does nothing.
 */
using UnityEngine;

namespace Assets.Scripts.Controllers.World
{
    public class WeaponInteractionPoint : MonoBehaviour
    {
        public ParticleSystem                                   BloodFxParticleGen;
        public ParticleSystem                                   SawdustFxParticleGen;

        public void Emit(string emitType)
        {
        }
    }
}
