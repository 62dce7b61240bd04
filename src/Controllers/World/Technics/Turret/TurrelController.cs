/*
 * Runs a turret that, once Initialize has run, aims at the first target its FieldOfView reports
 * and fires at the player on a timer. When no target is detected, it wanders its aim between
 * random nearby points. Update only acts while State is Enabled and the player is alive. Each
 * frame it turns the whole turret around Y with DOTween, tilts the Gun child toward the point and
 * lets AttackTarget count toward the next shot. Hit lowers its HP, and at zero Dead swaps in the
 * broken model, plays the explosion and may knock back and hurt a player within 4 units.
 */
using System.Collections;
using Assets.Scripts.Controllers.Characters.PlayerControllers;
using Assets.Scripts.Controllers.World.Base;
using Assets.Scripts.Tools;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Controllers.World.Technics.Turret
{
    /// <summary>
    /// RequireComponent makes Unity add a FieldOfView with this component, so the GetComponent call
    /// in Initialize finds one.
    /// </summary>
    [RequireComponent(typeof(FieldOfView))]
    public class TurrelController : Controllers.WeaponControllers.GunController,IHitable
    {
        /// <summary>
        /// Pitch is aimed by tweening this object's local Z rotation; its first child is also drawn
        /// as a gizmo.
        /// </summary>
        public GameObject                   Gun;
        /// <summary>
        /// TurelModel is hidden and BrokenTurelModel shown when Dead runs.
        /// </summary>
        public GameObject                   TurelModel;
        public GameObject                   BrokenTurelModel;
        public ParticleSystem               Explosion;
        /// <summary>
        /// Fire1 and Fire2 play together for AttackDelay seconds in AnimCoroutine and are stopped
        /// again by Dead.
        /// </summary>
        public ParticleSystem               Fire1;
        public ParticleSystem               Fire2;

        /// <summary>
        /// Update only runs the turret while this is Enabled, and Hit ignores damage once it is
        /// Destroyed.
        /// </summary>
        public TurrelState                  State;
        public TurrelType                   Type;
        public float                        MaxLifePoints;
        public float                        CurrentLifePoints;
        /// <summary>
        /// Seconds between shot checks in AttackTarget, and also how long AnimCoroutine keeps the
        /// muzzle flashes and gun sound on.
        /// </summary>
        public float                        AttackDelay;
        public float                        AttackPoints;
        /// <summary>
        /// Initialize sets this to 1000, so a value typed in the Inspector does not last past
        /// initialization.
        /// </summary>
        public float                        ExplosionForce;
        [HideInInspector]
        public float                        PatrolTimer = 6f;

        private FieldOfView                 _fieldOfView;
        /// <summary>
        /// Only advances while a target is detected and keeps its value between sightings, so a
        /// shot can come sooner than AttackDelay after reacquiring.
        /// </summary>
        private float                       _attackTimer;
        private PlayerViewController        _targetPlayer;
        private bool                        _initialized;
        /// <summary>
        /// Last aim or patrol point; while it is still Vector3.zero the gizmos are skipped.
        /// </summary>
        private Vector3                     _currentTarget;
        private Vector3                     _dir;
        /// <summary>
        /// Must be called before Update does anything, because it fetches the FieldOfView, stores
        /// the player, fills HP and sets _initialized.
        /// </summary>
        public override void Initialize(PlayerViewController player)
        {
            base.Initialize(player);
            _fieldOfView                    = GetComponent<FieldOfView>();
            _targetPlayer                   = player;
            CurrentLifePoints               = MaxLifePoints;
            _initialized                    = true;
            // FirstType turrets stand upright and the other type hangs inverted, keeping the placed
            // heading, so every aim and patrol step picks up or down by Type.
            transform.rotation              = Quaternion.LookRotation(transform.forward, Type == TurrelType.FirstType ? Vector3.up : Vector3.down);
            ExplosionForce                  = 1000;
        }
        private void Update()
        {
            if (_initialized && State == TurrelState.Enabled && !_targetPlayer.PlayerStatsController.IsDead)
            {
                var deltatime = Time.deltaTime;
                if (_fieldOfView.DetectedTargetsList.Count > 0)
                {
                    _currentTarget  = _fieldOfView.DetectedTargetsList[0].position;
                    // The yaw tween is restarted every frame a target is seen, always aiming at
                    // the target's current position over 1 second.
                    transform.DOLookAt(_currentTarget, 1, AxisConstraint.Y, (Type == TurrelType.FirstType ? Vector3.up : Vector3.down));

                    // Pitch is the angle from the turret's up axis to the target, 0 to 180
                    // degrees. For an upright turret, a target level with the gun gives 90 and one
                    // straight above gives 0.
                    _dir = _currentTarget - Gun.transform.position;
                    Gun.transform.DOLocalRotate(new Vector3(Gun.transform.localEulerAngles.x, Gun.transform.localEulerAngles.y, Vector3.Angle((Type == TurrelType.FirstType ? Vector3.up : Vector3.down), _dir)), 1, RotateMode.Fast);
                    AttackTarget(_fieldOfView.DetectedTargetsList[0], deltatime);
                }
                else
                {
                    PatrolTimer += deltatime;
                    // The threshold is drawn again every frame, so the wait before the next patrol
                    // point varies rather than being fixed.
                    if (PatrolTimer >= Random.Range(3f, 5f))
                    {
                        PatrolTimer                             = 0;
                        // Random offset within a sphere of radius 3 around the turret.
                        var r                                   = Random.insideUnitSphere*3f;
                        // Forces the vertical part to be non-negative for FirstType and
                        // non-positive otherwise, so patrol points sit above an upright turret and
                        // below an inverted one. For example, r.y of -1.2 on a FirstType turret
                        // becomes 1.2.
                        r.y                                     = Type == TurrelType.FirstType ? r.y > 0 ? r.y : -r.y : r.y < 0 ? r.y : -r.y;
                        _currentTarget                          = transform.localPosition + r;

                        // Patrol turns take 2 seconds, slower than the 1-second turn toward a real
                        // target.
                        transform.DOLookAt(_currentTarget, 2, AxisConstraint.Y, (Type == TurrelType.FirstType ? Vector3.up : Vector3.down));

                        _dir = _currentTarget - Gun.transform.position;
                        Gun.transform.DOLocalRotate(new Vector3(Gun.transform.localEulerAngles.x, Gun.transform.localEulerAngles.y, Vector3.Angle((Type == TurrelType.FirstType ? Vector3.up : Vector3.down), _dir)), 1, RotateMode.Fast);
                            
                    }
                }
            }

        }
        private void AttackTarget(Transform currentTarget, float deltaTime)
        {
            _attackTimer += deltaTime;
            // With AttackDelay 0.5 and 60 frames per second, a shot check happens about every 30
            // frames.
            if (_attackTimer >= AttackDelay)
            {
                _attackTimer = 0;
                // Falls back to the PlayerViewController on the detected transform if no player
                // was stored.
                if (_targetPlayer == null)
                {
                    _targetPlayer = currentTarget.GetComponent<PlayerViewController>();
                }
                // Fires only when the base class's FireEffect points within 30 degrees of the
                // player. Otherwise the shot is skipped, but the timer has already been reset.
                if (Vector3.Angle(FireEffect.transform.forward, _targetPlayer.CachedTransform.position - transform.position) < 30)
                {
                    MakeShotEffect();
                    _targetPlayer.MakeDamage(AttackPoints);
                }

            }
        }
        /// <summary>
        /// Keeps the flashes and the forced gun sound running for exactly one attack interval, then
        /// stops them.
        /// </summary>
        protected override IEnumerator AnimCoroutine()
        {
            Fire1.Play();
            Fire2.Play();
            SoundManager.Instance.PlayGameFxForced("machinegun_shot");
            yield return new WaitForSeconds(AttackDelay);
            SoundManager.Instance.StopGameFx("machinegun_shot");
            Fire1.Stop();
            Fire2.Stop();
        }
        // IHitable implementation
        public void Hit(Models.Items.ItemBase item, float damageCoeff)
        {   
            if (State != TurrelState.Destroyed)
            {
                // Damage is the item's DamagePoints scaled by damageCoeff; 20 points at 1.5
                // removes 30 HP.
                CurrentLifePoints -= item.DamagePoints * damageCoeff;
                if (CurrentLifePoints <= 0)
                {
                    // Clamped so GetHp never reports a negative value after the killing hit.
                    CurrentLifePoints = 0f;
                    Dead();
                }
            }
        }
        /// <summary>
        /// Setting State to Destroyed both stops Update from aiming and firing and makes later hits
        /// do nothing.
        /// </summary>
        private void Dead()
        {
            Fire1.Stop();
            Fire2.Stop();
            SoundManager.Instance.StopGameFx("machinegun_shot");
            Explosion.Play();
            SoundManager.Instance.PlayGameFxForced("explosion");
            TurelModel.SetActive(false);
            BrokenTurelModel.SetActive(true);
            State = TurrelState.Destroyed;
            Vector3 diff = _targetPlayer.CachedTransform.position - transform.position;
            // 16 is the squared distance, so the player must be within 4 units to be pushed along
            // the line from the turret and take 10 damage.
            if (diff.sqrMagnitude <= 16)
            {
                _targetPlayer.PlayerMovementController.AddImpact(diff, ExplosionForce);
                _targetPlayer.MakeDamage(10f);
            }
        }

        public MaterialType GetMaterialType()
        {
            return MaterialType.Iron;
        }

        public void SetMaxHp(float newHp)
        {
            // Truncates to a whole number, so 12.7 becomes 12; CurrentLifePoints is left
            // unchanged.
            MaxLifePoints = (int)newHp;
        }

        public float GetMaxHp()
        {
            return MaxLifePoints;
        }

        public float GetHp()
        {
            return CurrentLifePoints;
        }

        public bool NeedShowDamage()
        {
            return true;
        }

        private void OnDrawGizmosSelected()
        {       
            // Nothing is drawn until a target or patrol point has been set.
            if(_currentTarget!=Vector3.zero)
            {
                Gizmos.color = Color.red;
                Gizmos.DrawWireSphere(_currentTarget,0.2f);
                Gizmos.color = Color.blue;
                Gizmos.DrawLine(Gun.transform.position,Gun.transform.position+Gun.transform.forward*3);
                Gizmos.color = Color.magenta;
                // Requires Gun to have at least one child transform.
                Gizmos.DrawLine(Gun.transform.GetChild(0).position, Gun.transform.GetChild(0).position + Gun.transform.GetChild(0).forward * 3);
                Gizmos.color = Color.yellow;
                Gizmos.DrawLine(transform.position,_currentTarget);
            }
        }

        private void OnDestroy()
        {
            // Stops any coroutine started on this component, such as a running AnimCoroutine.
            StopAllCoroutines();
        }
    }
}  
