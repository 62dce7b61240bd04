/*
 * The camera modes PlayerCameraFxController stores: Normal or Underwater.
 */
namespace Assets.Scripts.Controllers.PlayerControllers
{
    public enum PlayerCameraMode
    {
        Normal,
        Underwater
    }
}
