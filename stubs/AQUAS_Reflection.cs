// Stand-in for the AQUAS water asset's reflection script (the asset is not available here).
using UnityEngine;

public class AQUAS_Reflection : MonoBehaviour
{
}
