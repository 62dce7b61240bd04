/*
 * Acts as a trigger volume for water. SetWaterQuality picks between an old water mesh and a
 * high-quality one. When a real or dummy player head enters or leaves the volume, the camera
 * switches between underwater and normal mode. At the same time, EnableWaterMesh either flips the
 * high-quality mesh for viewing from below or toggles the old mesh's renderer. A player body
 * entering or leaving also sets in-water mode on its child head. SetWaterQuality should be called
 * before any trigger events, since _hiQualityWater starts false and EnableWaterMesh branches on
 * it.
 */
using Assets.Scripts.Controllers.Characters.PlayerControllers;
using Assets.Scripts.Controllers.PlayerControllers;
using UnityEngine;

namespace Assets.Scripts.Controllers.World
{
    public class WaterVolumeController : MonoBehaviour
    {   
        public MeshRenderer WaterMeshHiQuality;
        public MeshRenderer WaterMeshOld;
        public AQUAS_Reflection ReflectionScript;
        private GameManager                                                             _gameManager;
        private PlayerViewController _player;
        private bool _hiQualityWater, _enableReflections;

        public void Initialize(GameManager gameManager)
        {
            _gameManager = gameManager;
            _player = gameManager.LevelManager.Player;
        }

        public void SetWaterQuality(int waterQuality)
        {
            // 0 - старое качество, 1 - новое
            _hiQualityWater = waterQuality != 0;
            // Any nonzero quality counts as high, so exactly one of the two meshes is active.
            WaterMeshOld.gameObject.SetActive(!_hiQualityWater);
            WaterMeshHiQuality.gameObject.SetActive(_hiQualityWater);


            // The reflection script is turned off at every quality level. The shader's
            // _EnableReflections gets 0.6 when _enableReflections is true and 0 otherwise.
            ReflectionScript.enabled = false;
            WaterMeshHiQuality.material.SetFloat("_EnableReflections", 0.6f * (_enableReflections ? 1 : 0));
        }

        //------------------------------------------------------------------------------------------------------------------
        private void OnTriggerEnter(Collider otherCollider)
        {
            var pvc = otherCollider.GetComponent<PlayerViewController>();
            if (pvc != null)
            {
                // A body collider only switches in-water mode on its child head; the camera and
                // mesh changes come from the head colliders.
                pvc.GetComponentInChildren<PlayerHeadObject>().InWaterMode(true);
            }
            // A dummy head is checked first, and a real head only when the collider has no dummy
            // head.
            var dummyHead                   = otherCollider.GetComponent<DummyPlayerHeadObject>();
            if (dummyHead != null)
            {
                EnableWaterMesh(false);
                dummyHead.PlayerRealHead.UnderWater(true);
                dummyHead.PlayerRealHead.Player.PlayerCameraFxController.SetCamerasMode(PlayerCameraMode.Underwater);
            }
            else
            {
                var poh                     = otherCollider.GetComponent<PlayerHeadObject>();
                if (poh != null)
                {
                    EnableWaterMesh(false);
                    poh.UnderWater(true);
                    poh.Player.PlayerCameraFxController.SetCamerasMode(PlayerCameraMode.Underwater);
                }
            }
        }

      //--------------------------------------------------------------------------------------------------------------
        private void OnTriggerExit(Collider otherCollider)
        {
            var pvc = otherCollider.GetComponent<PlayerViewController>();
            if (pvc != null)
            {
                pvc.GetComponentInChildren<PlayerHeadObject>().InWaterMode(false);
            }
            var dummyHead                   = otherCollider.GetComponent<DummyPlayerHeadObject>();
            if (dummyHead != null)
            {
                EnableWaterMesh(true);
                dummyHead.PlayerRealHead.UnderWater(false);
                dummyHead.PlayerRealHead.Player.PlayerCameraFxController.SetCamerasMode(PlayerCameraMode.Normal);
            }
            else
            {
                var poh                     = otherCollider.GetComponent<PlayerHeadObject>();
                if (poh != null)
                {
                    EnableWaterMesh(true);
                    poh.UnderWater(false);
                    poh.Player.PlayerCameraFxController.SetCamerasMode(PlayerCameraMode.Normal);
                }
            }
        }
       //--------------------------------------------------------------------------------------------------------------
        private void EnableWaterMesh(bool enableMesh)
        {
            // The high-quality mesh is flipped and moved rather than hidden; the old mesh just has
            // its renderer switched.
            if (_hiQualityWater)
            {
                var euler = WaterMeshHiQuality.gameObject.transform.localEulerAngles;
                var rqwe = WaterMeshHiQuality.gameObject.GetComponent<RenderQueueWaterEditor>();
                if (enableMesh)
                {
                    // Surface view: upright rotation, render queue 2800, density 1.05 and the mesh
                    // moved back down 0.3.
                    euler.z = 0;
                    rqwe.renderQueueIndex = 2800;
                    WaterMeshHiQuality.material.SetFloat("Density", 1.05f);
                    var pos = WaterMeshHiQuality.gameObject.transform.localPosition;
                    // Entering raises the mesh 0.3 and leaving lowers it 0.3, so each enter must
                    // pair with one exit or the mesh drifts up or down.
                    pos.y -= 0.3f;
                    WaterMeshHiQuality.gameObject.transform.localPosition = pos;
                }
                else
                {
                    // Underwater view: the mesh is turned 180 degrees on z, its render queue index
                    // set to -1 and its density dropped to 0.25.
                    euler.z = 180;
                    rqwe.renderQueueIndex = -1;
                    WaterMeshHiQuality.material.SetFloat("Density", 0.25f);
                    var pos = WaterMeshHiQuality.gameObject.transform.localPosition;
                    pos.y += 0.3f;
                    WaterMeshHiQuality.gameObject.transform.localPosition = pos;
                }
                WaterMeshHiQuality.gameObject.transform.localEulerAngles = euler;
            }
            else
            {
                WaterMeshOld.enabled = enableMesh;
            }
        }

        //--------------------------------------------------------------------------------------------------------------
        void OnDestroy()
        {
            // Restores the surface rotation, render queue and density so the shared mesh and
            // material are left in their above-water state; the 0.3 offset is not undone.
            if (WaterMeshHiQuality != null)
            {
                var euler = WaterMeshHiQuality.gameObject.transform.localEulerAngles;
                var rqwe = WaterMeshHiQuality.gameObject.GetComponent<RenderQueueWaterEditor>();
                euler.z = 0;
                WaterMeshHiQuality.gameObject.transform.localEulerAngles = euler;
                rqwe.renderQueueIndex = 2800;
                WaterMeshHiQuality.material.SetFloat("Density", 1.05f);
                
            }
        }
        
    }
}
