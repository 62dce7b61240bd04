/*
 * Initialize creates one NormalRainWeatherEvent from the rain fields and hands it the GameManager.
 * From then on, Update passes the sky's DayTime to the event every frame. Before Initialize runs,
 * CurrentEvent is null and Update does nothing.
 */
using UnityEngine;

namespace Assets.Scripts.Controllers.World.Wheather
{
    /// <summary>
    /// Sky, rain objects and light levels for the weather events, and the one rain of the level,
    /// driven every frame by the sky's time of day.
    /// </summary>
    public class WeatherManager : MonoBehaviour
    {
        public TOD_Sky                                      SkyController;
        public MeshParticleEmitter                          RainDropsEmitter;
        public ParticleRenderer                             RainParticleRenderer;
        public GameObject                                   RainObject;

        public float                                        DayLightIntens;
        public float                                        NightLightIntens;

        //----------------------------------RAIN--------------------------------
        public float                                        RainStartDayTime;
        /// <summary>
        /// The rain's timing is a start day time plus three spans in minutes, all passed to the
        /// event unchanged.
        /// </summary>
        public int                                          RainStartMinutes;
        public int                                          RainProcessMinutes;
        public int                                          RainEndMinutes;

        public BaseWeatherEvent                             CurrentEvent { get; private set; }

        public void Initialize(GameManager gameManager)
        {
            // Calling Initialize again replaces the current event with a fresh one.
            CurrentEvent = new NormalRainWeatherEvent();
            CurrentEvent.Initialize(gameManager, RainStartDayTime, RainStartMinutes, RainProcessMinutes, RainEndMinutes);
        }

        private void Update()
        {
            if (CurrentEvent != null)
            {
                // The event receives only the sky's time of day each frame.
                CurrentEvent.ManualUpdate(SkyController.DayTime);
            }
        }
    }
}
