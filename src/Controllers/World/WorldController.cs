using Assets.Scripts.Controllers.World.Wheather;
using UnityEngine;

namespace Assets.Scripts.Controllers.World
{
    /// <summary>
    /// The level's world: its weather, and the behaviour that runs world coroutines such as
    /// lightning flashes.
    /// </summary>
    public class WorldController : MonoBehaviour
    {
        public WeatherManager               WeatherManager;

        public void Initialize(GameManager gameManager)
        {
            WeatherManager.Initialize(gameManager);
        }
    }
}
