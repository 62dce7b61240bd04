/*
 * Provides the base for a timed weather event measured in fractions of a day. Its strength ramps
 * up over StartTime, holds at full over ProcessTime and fades over EndTime. Initialize must run
 * before ManualUpdate, which is called from outside with the current day time. ManualUpdate calls
 * StartEvent on the first call inside the window, passes the current strength to UpdateStateData,
 * and calls StopEvent once after the window ends. Subclasses override those three hooks to change
 * the world.
 */
using UnityEngine;

namespace Assets.Scripts.Controllers.World.Wheather
{
    public class BaseWeatherEvent
    {
        /// <summary>
        /// Moves from None to Starting when the event begins and to Stopped when it ends.
        /// </summary>
        public WeatherStatus                                Status;

        protected GameObject                                RainObject;
        protected MeshParticleEmitter                       RainDropsEmitter;
        protected ParticleRenderer                          RainParticleRenderer;

        protected GameManager                               GameManager;
        protected WorldController                           WorldController;

        protected TOD_Sky                                   SkyController;
        protected float                                     StartDayTime;
        protected float                                     EndDayTime;
        protected float                                     StartTime;
        protected float                                     ProcessTime;
        protected float                                     EndTime;

        //----------------------------------INITIAL VALUES----------------------
        protected const float                               DefaultCloudsBrightness = 1f;
        protected const float                               DefaultCloudsCoverage = 0.1f;
        protected const float                               DefaultCloudsOpacity = 0.2f;
        protected const float                               DefaultCloudsSize = 3f;

        public void Initialize(GameManager gameManager, float startDayTimeValue, int startInGameMinutes, int processInGameMinutes, int endInGameMinutes)
        {
            GameManager = gameManager;
            WorldController = gameManager.LevelManager.WorldController;

            SkyController               = WorldController.WeatherManager.SkyController;
            RainDropsEmitter            = WorldController.WeatherManager.RainDropsEmitter;
            RainParticleRenderer        = WorldController.WeatherManager.RainParticleRenderer;
            RainObject                  = WorldController.WeatherManager.RainObject;

            StartDayTime                = startDayTimeValue;
            // Dividing by 1440, the minutes in a day, turns game minutes into day fractions; 60
            // minutes becomes about 0.0417.
            StartTime                   = startInGameMinutes / 1440f;
            ProcessTime                 = processInGameMinutes / 1440f;
            EndTime                     = endInGameMinutes / 1440f;
            // Values past 1.0 are not wrapped; ManualUpdate counts a started event's day time on
            // past midnight to reach them.
            EndDayTime                  = StartDayTime + StartTime + ProcessTime + EndTime;
            Status                      = WeatherStatus.None;
        }

        public virtual void ManualUpdate(float dayTimeValue)
        {
            // Once the event has started, a time below its start means midnight has passed. With a
            // start of 0.95, a value of 0.02 becomes 1.02.
            if (dayTimeValue < StartDayTime && Status == WeatherStatus.Starting)
                dayTimeValue += 1f;
            if (dayTimeValue < StartDayTime)
                return;

            // Past the end, StopEvent runs only once, because later calls find Status already
            // Stopped.
            if(dayTimeValue > EndDayTime)
            {
                if (Status != WeatherStatus.Stopped)
                    StopEvent();
                return;
            }

            if (Status == WeatherStatus.None)
                StartEvent();

            var power                   = GetPower(dayTimeValue);
            UpdateStateData(power);
        }

        protected float GetPower(float dayTimeValue)
        {
            // The strength rises from 0 to 1 over StartTime, stays at 1 over ProcessTime, then
            // falls back to 0 over EndTime. With 30-minute ramps, 15 minutes in gives 0.5.
            var time                    = dayTimeValue - StartDayTime;
            if(time < StartTime)
                return time / StartTime;
            if (time < StartTime + ProcessTime)
                return 1f;
            return 1 - (time - (StartTime + ProcessTime)) / EndTime;
        }

        protected virtual void UpdateStateData(float power)
        {
        }

        protected virtual void StartEvent()
        {
            Status = WeatherStatus.Starting;
        }

        protected virtual void StopEvent()
        {
            Status = WeatherStatus.Stopped;
        }
    }
}
