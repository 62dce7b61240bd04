/*
 * Follows the level's rain over cumulative time: none by 10 s, starting by 30 s with clouds,
 * light, emission and sound tied to the rain power, full by 55 s with thunder, and stopped by 100
 * s. Two more tests check that a stopped event does not switch the rain off again and that rain
 * started near the end of a day still stops.
 */
using Assets.Scripts.Controllers.World.Wheather;
using Example;
using Xunit;

namespace Tests
{
    public class RainTests
    {
        [Fact]
        public void RainRampsWithPowerFlashesAtFullPowerAndStops()
        {
            var level = Program.StartLevel();
            var sky = level.Sky;
            var weather = level.WeatherManager;
            var sound = level.SoundManager;

            level.Frames(10f);
            Assert.Equal(WeatherStatus.None, weather.CurrentEvent.Status);
            Assert.False(weather.RainObject.activeSelf);
            Assert.Equal(1f, sky.Clouds.Brightness);
            Assert.False(sound.IsPlaying("rain_looped"));

            level.Frames(20f);
            var power = sound.GetVolume("rain_looped");
            Assert.Equal(WeatherStatus.Starting, weather.CurrentEvent.Status);
            Assert.True(weather.RainObject.activeSelf);
            // The looped rain volume stands for the power; at 0.5, brightness and light are 0.7,
            // coverage is 0.5 and max emission is 500.
            Assert.InRange(power, 0.3f, 0.7f);
            Assert.Equal(1f - 0.6f * power, sky.Clouds.Brightness, 3);
            Assert.Equal(0.1f + 0.8f * power, sky.Clouds.Coverage, 3);
            Assert.Equal(1f - 0.6f * power, sky.Day.LightIntensity, 3);
            Assert.Equal(1000f * power, weather.RainDropsEmitter.maxEmission, 2);

            level.Frames(25f);
            Assert.Equal(1f, sound.GetVolume("rain_looped"));
            // At full power, coverage reaches 0.1 + 0.8 = 0.9.
            Assert.Equal(0.9f, sky.Clouds.Coverage, 3);
            Assert.True(sound.IsPlaying("thunder_near") || sound.IsPlaying("thunder_far"));

            level.Frames(45f);
            Assert.Equal(WeatherStatus.Stopped, weather.CurrentEvent.Status);
            Assert.False(weather.RainObject.activeSelf);
            Assert.Equal(0f, weather.RainDropsEmitter.maxEmission);
            Assert.False(sound.IsPlaying("rain_looped"));
        }

        [Fact]
        public void StoppedRainStopsOnlyOnce()
        {
            var level = Program.StartLevel();
            level.Frames(100f);
            Assert.Equal(WeatherStatus.Stopped, level.WeatherManager.CurrentEvent.Status);

            // Rain turned back on after the stop must stay on, so the stop is applied only once.
            level.WeatherManager.RainObject.SetActive(true);
            level.Frames(1f);
            Assert.True(level.WeatherManager.RainObject.activeSelf);
        }

        [Fact]
        public void RainThatRunsPastMidnightStillStops()
        {
            var level = Level.Load();
            // The rain starts at day time 0.98 and runs past 1.0 into the next day.
            level.Sky.DayTime = 0.97f;
            level.WeatherManager.RainStartDayTime = 0.98f;
            level.Frames(100f);

            Assert.Equal(WeatherStatus.Stopped, level.WeatherManager.CurrentEvent.Status);
            Assert.False(level.WeatherManager.RainObject.activeSelf);
            Assert.False(level.SoundManager.IsPlaying("rain_looped"));
        }
    }
}
