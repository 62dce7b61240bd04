using Assets.Scripts.Tools;
using UnityEngine;

namespace Assets.Scripts.Controllers
{
    /// <summary>
    /// Entry point of a level scene: once the engine starts it, the level is initialized.
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        public LevelManager                 LevelManager;
        public SoundManager                 SoundManager;
        public DisplayManager               DisplayManager;

        private void Start()
        {
            LevelManager.Initialize(this);
        }
    }
}
