using UnityEngine;

namespace Assets.Scripts.Controllers.PlayerControllers
{
    /// <summary>
    /// A stand-in collider for the head that passes water events on to the real head.
    /// </summary>
    public class DummyPlayerHeadObject : MonoBehaviour
    {
        public PlayerHeadObject             PlayerRealHead;
    }
}
