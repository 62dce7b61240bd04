/*
 * Holds the player's hit points and day count; the player counts as dead once Hp is zero or below.
 */
using UnityEngine;

namespace Assets.Scripts.Controllers.Characters.PlayerControllers
{
    public class PlayerStatsController : MonoBehaviour
    {
        public float                        Hp = 100f;
        public int                          TotalInGameDays;

        public bool IsDead
        {
            get { return Hp <= 0; }
        }
    }
}
