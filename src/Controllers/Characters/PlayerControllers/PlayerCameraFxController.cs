/*
 * Stores the player's current camera mode, set through SetCamerasMode and read through the
 * CameraMode property.
 */
using Assets.Scripts.Controllers.PlayerControllers;
using UnityEngine;

namespace Assets.Scripts.Controllers.Characters.PlayerControllers
{
    public class PlayerCameraFxController : MonoBehaviour
    {
        public PlayerCameraMode             CameraMode { get; private set; }

        public void SetCamerasMode(PlayerCameraMode cameraMode)
        {
            CameraMode = cameraMode;
        }
    }
}
