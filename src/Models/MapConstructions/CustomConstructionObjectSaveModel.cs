/*
 * Holds one placed construction add-on and converts it to and from a JSONObject. GetSerializedJson
 * and the JSONObject constructor use the same field names, so a written object reads back with the
 * same values. An electric part's model is written with Unity's JsonUtility and nested as a JSON
 * object, next to its full type name.
 */
using System;
using Assets.Scripts.Models.SaveModels.NewSaveSystem;
using Assets.Scripts.Tools.WorkWithFiles;
using UnityEngine;

namespace Assets.Scripts.Models.MapConstructions {
    /// <summary>
    /// Saved add-on. An electric part's model is written with its class name so that it loads as
    /// the same class.
    /// </summary>
    public class CustomConstructionObjectSaveModel {
        public string Id;
        public string BaseItemName;
        public string ParentId;
        public int ParentPlacerId;
        public float Hp;
        public Vector3 LocalPosition;
        public Vector3 Rotation;
        public BaseSceneSaveModel ElectricPartSaveModel;

        public CustomConstructionObjectSaveModel() {
        }

        public CustomConstructionObjectSaveModel(JSONObject jsonObject) {
            Id = jsonObject["Id"].str;
            BaseItemName = jsonObject["BaseItemName"].str;
            ParentId = jsonObject["ParentId"].str;
            ParentPlacerId = (int)jsonObject["ParentPlacerId"].n;
            // Only Hp and the two vectors have defaults (0 and Vector3.zero); Id, BaseItemName,
            // ParentId and ParentPlacerId must be present, because a missing field gives a null
            // node.
            Hp = jsonObject.HasField("Hp") ? jsonObject["Hp"].n : 0f;

            LocalPosition = jsonObject.GetVector3Field("LocalPosition");
            Rotation = jsonObject.GetVector3Field("Rotation");

            if (jsonObject.HasField("ElectricPartModelType")) {
                // Resolves the full name written by GetSerializedJson. With no assembly name,
                // Type.GetType searches only the calling assembly and the core library.
                Type modelType = Type.GetType(jsonObject["ElectricPartModelType"].str);
                // The nested object is turned back into text for JsonUtility, which fills a new
                // instance of the saved type.
                ElectricPartSaveModel = (BaseSceneSaveModel)JsonUtility.FromJson(jsonObject["ElectricPartSaveModel"].ToString(), modelType);
            }
        }

        /// <summary>
        /// Legacy-layout load: the old layout keeps the same fields, and the placer index is
        /// mapped later by the parent.
        /// </summary>
        public CustomConstructionObjectSaveModel(JSONObject jsonObject, JSONObject legacyNode) : this(jsonObject) {
        }

        public JSONObject GetSerializedJson() {
            JSONObject customObject = new JSONObject();

            customObject.AddField("Id", Id);
            customObject.AddField("BaseItemName", BaseItemName);
            customObject.AddField("ParentId", ParentId);
            customObject.AddField("ParentPlacerId", ParentPlacerId);
            customObject.AddField("Hp", Hp);

            customObject.AddVector3(LocalPosition, "LocalPosition");
            customObject.AddVector3(Rotation, "Rotation");

            if (ElectricPartSaveModel != null) {
                customObject.AddField("ElectricPartModelType", ElectricPartSaveModel.GetType().FullName);
                // The model's JSON text is parsed into a JSONObject, so it nests as an object and
                // not as an escaped string.
                customObject.AddField("ElectricPartSaveModel", new JSONObject(JsonUtility.ToJson(ElectricPartSaveModel)));
            }

            return customObject;
        }
    }
}
