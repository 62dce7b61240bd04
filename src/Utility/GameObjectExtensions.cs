using Assets.Scripts.Controllers;
using UnityEngine;

namespace Assets.Scripts.Utility
{
    public static class GameObjectExtensions
    {
        /// <summary>
        /// Hands the game manager to every behaviour of the object that has Initialize(GameManager).
        /// </summary>
        public static void Initialize(this GameObject gameObject, GameManager gameManager)
        {
            gameObject.SendMessage("Initialize", gameManager);
        }
    }
}
