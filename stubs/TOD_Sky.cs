// Stand-in for the Time of Day asset's sky controller (the asset is not available here).
using UnityEngine;

public class TOD_CloudParameters
{
    public float Brightness;
    public float Coverage;
    public float Opacity;
    public float Size;
}

public class TOD_DayParameters
{
    public float LightIntensity;
}

public class TOD_NightParameters
{
    public float LightIntensity;
}

public class TOD_Sky : MonoBehaviour
{
    public TOD_CloudParameters Clouds = new TOD_CloudParameters();
    public TOD_DayParameters Day = new TOD_DayParameters();
    public TOD_NightParameters Night = new TOD_NightParameters();
    public float DayTime;
    public float DayLengthInMinutes = 24f;

    /// <summary>
    /// Uses a fixed window of DayTime here, whereas the real TOD_Sky decides day from the sun's
    /// position.
    /// </summary>
    public bool IsDay => DayTime >= 0.25f && DayTime < 0.75f;

    public bool IsNight => !IsDay;

    private void Update()
    {
        DayTime += Time.deltaTime / (DayLengthInMinutes * 60f);
        if (DayTime >= 1f)
        {
            DayTime %= 1f;
        }
    }
}
