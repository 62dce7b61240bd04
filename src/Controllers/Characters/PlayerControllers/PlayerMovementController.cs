using UnityEngine;

namespace Assets.Scripts.Controllers.Characters.PlayerControllers
{
    /// <summary>
    /// Moves the player by outside pushes such as blasts; a push fades out over the next frames.
    /// </summary>
    public class PlayerMovementController : MonoBehaviour
    {
        private const float                 PlayerMass = 100f;
        private const float                 ImpactDamping = 5f;

        private Vector3                     _impact;

        public void AddImpact(Vector3 direction, float force)
        {
            _impact += direction.normalized * force / PlayerMass;
        }

        private void Update()
        {
            if (_impact.sqrMagnitude < 0.04f)
            {
                _impact = Vector3.zero;
                return;
            }
            transform.position += _impact * Time.deltaTime;
            _impact = Vector3.Lerp(_impact, Vector3.zero, ImpactDamping * Time.deltaTime);
        }
    }
}
