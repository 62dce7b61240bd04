using Assets.Scripts.Controllers.Characters.PlayerControllers;
using UnityEngine;

namespace Assets.Scripts.Models.Interactive.Interfaces
{
    /// <summary>
    /// Something in the world the player can use.
    /// </summary>
    public interface IBaseInteractive
    {
        GameObject MainGameObject { get; set; }
        int GlobalId { get; set; }
        bool Use(PlayerViewController pvc = null);
    }
}
