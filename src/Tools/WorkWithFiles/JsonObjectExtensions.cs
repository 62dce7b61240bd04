/*
 * Writes a Vector3 as a nested object with x, y and z number fields and reads it back by the same
 * field name.
 */
using UnityEngine;

namespace Assets.Scripts.Tools.WorkWithFiles
{
    /// <summary>
    /// Vector3 fields of save files, written as {"x":..,"y":..,"z":..}.
    /// </summary>
    public static class JsonObjectExtensions
    {
        public static void AddVector3(this JSONObject jsonObject, Vector3 vector, string fieldName)
        {
            var vectorObject = new JSONObject();
            vectorObject.AddField("x", vector.x);
            vectorObject.AddField("y", vector.y);
            vectorObject.AddField("z", vector.z);
            jsonObject.AddField(fieldName, vectorObject);
        }

        /// <summary>
        /// A missing field reads as Vector3.zero.
        /// </summary>
        public static Vector3 GetVector3Field(this JSONObject jsonObject, string fieldName)
        {
            if (!jsonObject.HasField(fieldName))
            {
                return Vector3.zero;
            }
            var vectorObject = jsonObject[fieldName];
            // A present field must hold all of x, y and z, because a missing one gives a null node
            // and reading .n from it throws.
            return new Vector3(vectorObject["x"].n, vectorObject["y"].n, vectorObject["z"].n);
        }
    }
}
