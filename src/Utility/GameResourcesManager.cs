using UnityEngine;

namespace Assets.Scripts.Utility
{
    public static class GameResourcesManager
    {
        /// <summary>
        /// Instantiates the prefab at the resource path under parent with the given local values.
        /// </summary>
        public static GameObject InstantiateFromReferenceLocal(string reference, GameObject parent, Vector3 localPosition, Vector3 localScale, Quaternion localRotation)
        {
            var instance = Object.Instantiate(Resources.Load<GameObject>(reference), parent.transform);
            instance.transform.localPosition = localPosition;
            instance.transform.localScale = localScale;
            instance.transform.localRotation = localRotation;
            return instance;
        }
    }
}
