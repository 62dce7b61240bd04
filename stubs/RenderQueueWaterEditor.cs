// Stand-in for the water asset's render-queue helper script (the asset is not available here).
using UnityEngine;

public class RenderQueueWaterEditor : MonoBehaviour
{
    public int renderQueueIndex;
}
