/*
 * Drives one fish that, while marked busy, swims in straight legs of 5 to 10 units in random
 * horizontal directions at a fixed speed. While not busy, it is held at the world origin.
 * Initialize must run first, because it stores the player and the cached transform that Update
 * uses. Each finished leg calls RecalculateMovement, which casts a ray to shorten the leg before
 * obstacles and reverses the direction if ground is too close below the target. The fish also
 * keeps its squared distance to the player's fishing rod up to date. When HP drops to zero or
 * below, OnDeath turns it on its side and attaches a pickup item.
 */
using Assets.Scripts.Controllers.Characters.PlayerControllers;
using Assets.Scripts.Controllers.PlayerControllers;
using Assets.Scripts.Controllers.PlayerControllers.ItemControllers;
using Assets.Scripts.Controllers.World.Base;
using Assets.Scripts.Models;
using Assets.Scripts.Models.FactoryManager;
using Assets.Scripts.Models.Items;
using Assets.Scripts.Models.MultiplayerWorld;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Controllers.World.Underwater
{
    public class FishController : MonoBehaviour, IHitable
    {
        /// <summary>
        /// Set only by OnDeath; once true, Update returns at once and Hit cannot trigger death
        /// again.
        /// </summary>
        public bool IsDead { get; set; }

        private PlayerViewController _pvc;
        private Transform _cachedTransform;
        private bool _isBusy;
        private Vector3 _targetPoint, _startPoint, _travelDirection;
        /// <summary>
        /// Elapsed and total seconds of the current swim leg.
        /// </summary>
        private float _travelTime, _travelTimeFull;
        /// <summary>
        /// Progress through the current leg, from 0 to 1 or beyond. Starting it at 1 makes the
        /// first busy frame plan a new leg.
        /// </summary>
        private float _travelSpeed, _interPoint;
        private float _travelRange;
        private float _fishHp, _fishMaxHp;

        public bool NeedToBeFree { get; set; }
        /// <summary>
        /// Squared distance from the rod's last in-water point, or 1000 when the player is not
        /// holding a rod.
        /// </summary>
        public float SqrDistToFishingRod { get; set; }

        //------------------------------------------------------------------------------------------------------------------
        public void Initialize(GameManager gameManager)
        {
            _pvc = gameManager.LevelManager.Player;

            _cachedTransform = transform;
            GetComponent<Animation>().Play();

            _interPoint = 1;

            // Units per second; a 6-unit leg takes 6 / 1.5 = 4 seconds.
            _travelSpeed = 1.5f;

            // Max HP starts at 8; SetMaxHp sets both the max and the current HP.
            _fishMaxHp = 8;
            _fishHp = _fishMaxHp;
        }

        //------------------------------------------------------------------------------------------------------------------
        public bool IsFarFromPlayer()
        {
            // 900 is the squared distance, so the fish counts as far once it is more than 30 units
            // from the player.
            return (_pvc.CachedTransform.position - _cachedTransform.position).sqrMagnitude > 900;
        }

        //------------------------------------------------------------------------------------------------------------------
        public void SetBusy(bool isBusy)
        {
            _isBusy = isBusy;
        }

        public void Hit(ItemBase weapon, float damageCoeff)
        {
            _fishHp -= weapon.DamagePoints * damageCoeff;

            // The !IsDead check stops a second OnDeath, which would add another world item.
            if (_fishHp <= 0 && !IsDead)
            {
                OnDeath();
            }
        }

        public MaterialType GetMaterialType()
        {
            return MaterialType.Meat;
        }

        public void SetMaxHp(float newHp)
        {
            _fishMaxHp = newHp;
            // Setting the maximum also refills current HP to that value.
            _fishHp = newHp;
        }

        public float GetMaxHp()
        {
            return _fishMaxHp;
        }

        public float GetHp()
        {
            return _fishHp;
        }

        public bool NeedShowDamage()
        {
            return true;
        }

        //------------------------------------------------------------------------------------------------------------------
        private void Update()
        {
            if (IsDead)
            {
                return;
            }

            if (_fishHp < 0 && !IsDead)
            {
                OnDeath();
                return;
            }

            if (_isBusy)
            {
                // A leg is finished once progress reaches 1, and a new one is planned in its
                // place.
                if (_interPoint >= 1)
                {
                    RecalculateMovement();
                }
                else
                {
                    _travelTime += Time.deltaTime;
                    // With a 4-second leg, 1 second in gives progress 0.25. If a leg has zero
                    // length, the division gives infinity, Lerp clamps it to the target point and
                    // the next frame plans a new leg.
                    _interPoint = _travelTime / _travelTimeFull;
                    _cachedTransform.position = Vector3.Lerp(_startPoint, _targetPoint, _interPoint);
                }

                RecalculateDistToFishingRod();
            }
            else
            {
                // A fish that is not busy is parked at the world origin every frame.
                _cachedTransform.position = Vector3.zero;
            }
        }

        //------------------------------------------------------------------------------------------------------------------
        private void RecalculateDistToFishingRod()
        {
            // The distance only counts when the player's current item is a RodItemController.
            var rodIC = _pvc.PlayerEquipmentController.GetCurrentItemController() as RodItemController;
            if (rodIC != null)
            {
                SqrDistToFishingRod = (rodIC.PrevInWaterPos - _cachedTransform.position).sqrMagnitude;
            }
            else
            {
                SqrDistToFishingRod = 1000;
            }
        }

        //------------------------------------------------------------------------------------------------------------------
        private void RecalculateMovement()
        {
            // Each leg starts from wherever the fish is now.
            _startPoint = _cachedTransform.position;

            // Passing Vector3.zero asks CalculateTargetPoint for a random direction.
            CalculateTargetPoint(Vector3.zero);
            // Test collision
            if (!IsAcceptableDepth(_targetPoint))
            {
                // Only the reversed direction is tried, and its target is not checked for depth
                // again.
                CalculateTargetPoint(GetNewDirection(_travelDirection));
            }

            _interPoint = 0;
            _travelTime = 0;
            // Leg duration comes from the possibly shortened range, e.g. 7.5 units / 1.5 = 5
            // seconds.
            _travelTimeFull = _travelRange / _travelSpeed;

            // Turns the fish to face along its travel direction.
            _cachedTransform.forward = _travelDirection;
        }

        //------------------------------------------------------------------------------------------------------------------
        private void CalculateTargetPoint(Vector3 direction)
        {
            if (direction == Vector3.zero)
            {
                // The direction has no vertical part, so the fish keeps its current depth.
                var newDir = new Vector3(Random.Range(-1f, 1f), 0, Random.Range(-1f, 1f));
                direction = newDir.normalized;
            }

            _travelDirection = direction;

            var travelRay = new Ray(_startPoint, direction);

            // The leg length is drawn before the raycast and is cut short only if something lies
            // within it.
            _travelRange = Random.Range(5f, 10f);
            RaycastHit hit;
            if (Physics.Raycast(travelRay, out hit, _travelRange))
            {
                // Stops 0.2 units short of the obstacle, or stays put when the hit is closer than
                // that.
                _travelRange = Mathf.Max(0f, (hit.point - _startPoint).magnitude - 0.2f);
            }

            _targetPoint = _startPoint + direction * _travelRange;
        }

        //------------------------------------------------------------------------------------------------------------------
        private bool IsAcceptableDepth(Vector3 pos)
        {
            var groundRay = new Ray(pos, Vector3.down);
            RaycastHit hit;
            // Ground within 1.5 units below the target point marks it as too shallow.
            if (Physics.Raycast(groundRay, out hit, 1.5f))
            {
                return false;
            }

            return true;
        }

        //-----------------------------------------------------------------------------------------------------------------
        private Vector3 GetNewDirection(Vector3 currDir)
        {
            // Mirrors the horizontal direction; y is already 0 for directions made by
            // CalculateTargetPoint.
            currDir.x = -currDir.x;
            currDir.z = -currDir.z;
            return currDir;
        }

        //------------------------------------------------------------------------------------------------------------------
        private void OnDeath()
        {
            GetComponent<Animation>().Stop();

            // Rolling to 90 degrees on z lays the dead fish on its side.
            var angles = _cachedTransform.localEulerAngles;
            angles.z = 90;
            _cachedTransform.localEulerAngles = angles;
            // The fish itself becomes a world item holding one raw_sea_bream and is registered
            // with the world object pool.
            var wi = gameObject.AddComponent<WorldItem>();
            wi.Init(_pvc.GameManager, ItemHolderFactory.GetItem("raw_sea_bream", 1, 1f));
            WorldObjectsPool.AddWorldItem(wi, -1);
            
            IsDead = true;
        }

        //------------------------------------------------------------------------------------------------------------------
        public void SetPosition(Vector3 fishPos)
        {
            transform.position = fishPos;
            // When busy, a new leg is planned from the new position so the fish does not keep
            // lerping along the old one.
            if (_isBusy)
            {
                RecalculateMovement();
            }
        }
    }
}
