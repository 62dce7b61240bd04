/*
 * Implements rain as a weather event. On start, it shows the rain object, zeroes drop emission,
 * works out a darker light level and starts the looped rain sound silently. Each update blends
 * cloud settings, drop emission, rain volume and the day or night light toward their rain values
 * by the event's strength. At full strength, it also runs lightning flashes as coroutines on the
 * WorldController every 10 to 30 seconds. On stop, it clears emission, hides the rain and stops
 * the sound.
 */
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Controllers.World.Wheather
{
    public class NormalRainWeatherEvent : BaseWeatherEvent
    {
        // ------------------------------------------------
        protected const float                               RainCloudsBrightness = 0.4f;
        protected const float                               RainCloudsCoverage = 0.9f;
        protected const float                               RainCloudsOpacity = 1f;
        protected const float                               RainCloudsSize = 6f;

        // ----------------------------------LIGHTNING--------------------------------
        private float                                       _startLightIntens;
        private float                                       _rainLightIntens;
        /// <summary>
        /// The first flash comes 5 seconds of full-strength updates after full strength is reached.
        /// </summary>
        private float                                       _flashTimer = 5;
        //---------------------------------FLASH------------------------------------
        private Coroutine                                   _flashCoroutine;

        //--------------------------------------------------------------------
        private readonly int                _maxRainDrops = 1000;
        /// <summary>
        /// Emission scales with strength, so at 0.5 drops range from 50 to 500.
        /// </summary>
        private readonly int                _minRainDrops = 100;

        //--------------------------------------------------------------------
        protected override void UpdateStateData(float power)
        {
            base.UpdateStateData(power);

            // Both branches apply the same sky, emission, sound and light blending; only the
            // full-strength branch schedules flashes.
            if (power < 0.99f)
            {
                // Each value moves linearly with strength; at 0.5, coverage is halfway from 0.1 to
                // 0.9, which is 0.5.
                SkyController.Clouds.Brightness           = Mathf.Lerp(DefaultCloudsBrightness, RainCloudsBrightness, power);
                SkyController.Clouds.Coverage             = Mathf.Lerp(DefaultCloudsCoverage, RainCloudsCoverage, power);
                SkyController.Clouds.Opacity              = Mathf.Lerp(DefaultCloudsOpacity, RainCloudsOpacity, power);
                SkyController.Clouds.Size                 = Mathf.Lerp(DefaultCloudsSize, RainCloudsSize, power);
                RainDropsEmitter.minEmission                = _minRainDrops * power;
                RainDropsEmitter.maxEmission                = _maxRainDrops * power;
                GameManager.SoundManager.SetAtmoshereVolume("rain_looped", power);
                if (SkyController.IsDay)
                {
                    // Only the current half of the day is dimmed, and the other half is reset to
                    // its base intensity from WeatherManager.
                    SkyController.Day.LightIntensity        = Mathf.Lerp(WorldController.WeatherManager.DayLightIntens, _rainLightIntens, power);
                    SkyController.Night.LightIntensity      = WorldController.WeatherManager.NightLightIntens;
                }
                else
                {
                    SkyController.Night.LightIntensity      = Mathf.Lerp(WorldController.WeatherManager.NightLightIntens, _rainLightIntens, power);
                    SkyController.Day.LightIntensity        = WorldController.WeatherManager.DayLightIntens;
                }

                // Below full strength, any running flash coroutine is stopped.
                if (_flashCoroutine != null)
                    WorldController.StopCoroutine(_flashCoroutine);
            }
            else
            {
                SkyController.Clouds.Brightness           = Mathf.Lerp(DefaultCloudsBrightness, RainCloudsBrightness, power);
                SkyController.Clouds.Coverage             = Mathf.Lerp(DefaultCloudsCoverage, RainCloudsCoverage, power);
                SkyController.Clouds.Opacity              = Mathf.Lerp(DefaultCloudsOpacity, RainCloudsOpacity, power);
                SkyController.Clouds.Size                 = Mathf.Lerp(DefaultCloudsSize, RainCloudsSize, power);
                RainDropsEmitter.minEmission                = _minRainDrops * power;
                RainDropsEmitter.maxEmission                = _maxRainDrops * power;
                GameManager.SoundManager.SetAtmoshereVolume("rain_looped", power);
                if (SkyController.IsDay)
                {
                    SkyController.Day.LightIntensity        = Mathf.Lerp(WorldController.WeatherManager.DayLightIntens, _rainLightIntens, power);
                    SkyController.Night.LightIntensity      = WorldController.WeatherManager.NightLightIntens;
                }
                else
                {
                    SkyController.Night.LightIntensity      = Mathf.Lerp(WorldController.WeatherManager.NightLightIntens, _rainLightIntens, power);
                    SkyController.Day.LightIntensity        = WorldController.WeatherManager.DayLightIntens;
                }

                // Counts down by the frame time on every call at full strength.
                _flashTimer -= Time.deltaTime;
                if (_flashTimer < 0)
                {
                    _flashCoroutine = WorldController.StartCoroutine(LightFlash());
                    _flashTimer = Random.Range(10f, 30f);
                }
            }
        }

        protected override void StartEvent()
        {
            base.StartEvent();
            RainDropsEmitter.minEmission = 0;
            RainDropsEmitter.maxEmission = 0;
            RainObject.SetActive(true);
            // Uses the night intensity at night, and the rain level is 0.4 times it, so 1.2 gives
            // 0.48.
            _startLightIntens               = SkyController.Day.LightIntensity;
            if (SkyController.IsNight)
                _startLightIntens           = SkyController.Night.LightIntensity;
            _rainLightIntens                = _startLightIntens * RainCloudsBrightness;
            // Starts at volume 0 so UpdateStateData can fade it in with the strength.
            GameManager.SoundManager.PlayAtmoshere("rain_looped", 0f, 0f);
        }

        protected override void StopEvent()
        {
            base.StopEvent();
            RainDropsEmitter.minEmission = 0;
            RainDropsEmitter.maxEmission = 0;
            RainObject.SetActive(false);
            GameManager.SoundManager.StopAtmoshere("rain_looped");
        }

        /// <summary>
        /// Raises light and cloud brightness linearly for 0.2 seconds, from 0.4 toward about 1.9,
        /// and then lowers it back. It restores the saved values before playing thunder. The flash
        /// always changes the day light intensity, even at night.
        /// </summary>
        private IEnumerator LightFlash()
        {
            float               currentTime = 0;
            float               flashTime = 0.2f;
            var                 inputIntensity = SkyController.Day.LightIntensity;
            float cloudsBrightness = SkyController.Clouds.Brightness;
            while (currentTime < flashTime)
            {
                currentTime += Time.deltaTime;

                // Each step waits for the end of the frame before writing, so the writes land one
                // frame behind the time count.
                yield return new WaitForEndOfFrame();
                SkyController.Day.LightIntensity = RainCloudsBrightness + 1.5f * currentTime / flashTime;
                SkyController.Clouds.Brightness = RainCloudsBrightness + 1.5f * currentTime / flashTime;
            }
            while (currentTime > 0)
            {
                currentTime -= Time.deltaTime;

                yield return new WaitForEndOfFrame();
                SkyController.Day.LightIntensity = RainCloudsBrightness + 1.5f * currentTime / flashTime;
                SkyController.Clouds.Brightness = RainCloudsBrightness + 1.5f * currentTime / flashTime;
            }
            SkyController.Day.LightIntensity = inputIntensity;
            SkyController.Clouds.Brightness = cloudsBrightness;

            // Random.Range with ints returns 0 to 99, so 51 of the 100 values choose the near
            // thunder.
            var soundName = Random.Range(0, 100) <= 50 ? "thunder_near" : "thunder_far";
            // Thunder plays 0.6 seconds after the flash ends.
            yield return new WaitForSeconds(0.6f);
            GameManager.SoundManager.PlayAtmosphereFx(soundName);
        }
    }
}
