/*
 * Weather event phases: none, starting or stopped.
 */
namespace Assets.Scripts.Controllers.World.Wheather
{
    public enum WeatherStatus
    {
        None,
        Starting,
        Stopped
    }
}
