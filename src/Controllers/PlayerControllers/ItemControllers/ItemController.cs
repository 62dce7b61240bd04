using UnityEngine;

namespace Assets.Scripts.Controllers.PlayerControllers.ItemControllers
{
    /// <summary>
    /// Controller of the item the player holds in hand.
    /// </summary>
    public class ItemController : MonoBehaviour
    {
    }
}
