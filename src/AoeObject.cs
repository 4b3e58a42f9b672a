/*
 * Runtime area of effect. Init binds an AoeTemplate, lets each template effect subscribe, then
 * raises InitComplete. A destroy coroutine ends the object when its lifetime runs out, and unless
 * tracking is off, a second coroutine periodically collects registered units overlapping the area
 * and raises TargetsUpdated and TargetAppeared. Visitors remembers past entrants so effects can
 * tell first entries from re-entries, and dead units are dropped from it.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class AoeObject: MonoBehaviour, IBounds
    {
        /// <summary>
        /// Each event starts with an empty handler, so raising it never needs a null check.
        /// </summary>
        public event Action<AoeObject> InitComplete = _ => { };
        public event Action<AoeObject> Destroying = _ => { };
        public event Action<AoeObject> Unsubscribe = _ => { };
        public event Action<AoeObject, ICommonBehaviour, bool> TargetAppeared = (a, b, c) => { };
        public event Action<AoeObject, bool> TargetsUpdated = (a, b) => { };
        public event Action<AoeObject, Aoe.Event> EventRaised = (a, b) => { };

        public AoeTemplate Template { get; private set; }
        public float LifeTime { get; private set; }
        public bool TargetsUpdaterStartDelayed { get; set; }

        public List<ICommonBehaviour> TargetsInArea { get; private set; }

        List<ICommonBehaviour> Visitors { get; set; }

        Vector2 LoadedHalfSize { get; set; }
        bool WasHalfSizeLoaded { get; set; }

        float? DestroyTime { get; set; }
        Coroutine DestroyCoroutine { get; set; }

        public Vector3 XYZ { get { return transform.position; } set { transform.position = value; } }
        /// <summary>
        /// The area is a rectangle in the x-z plane, with HalfSize.x spanning x and HalfSize.y
        /// spanning z; for XYZ (10, 0, 5) and HalfSize (2, 3) this gives Left 8, Right 12, Front 2,
        /// Back 8.
        /// </summary>
        public float Left { get { return XYZ.x - HalfSize.x; } }
        public float Right { get { return XYZ.x + HalfSize.x; } }
        public float Front { get { return XYZ.z - HalfSize.y; } }
        public float Back { get { return XYZ.z + HalfSize.y; } }

        public Vector2 HalfSize
        {
            get
            {
                // Read from the template once and cached; a missing option gives zero size.
                if (!WasHalfSizeLoaded)
                {
                    WasHalfSizeLoaded = true;

                    Vector2 result;
                    Template.Options.TryGetOption(Aoe.TemplateOption.HalfSize, out result, Vector2.zero);
                    LoadedHalfSize = result;
                }

                return LoadedHalfSize;
            }
        }

        void OnDestroy()
        {
            if (DestroyCoroutine != null)
            {
                StopCoroutine(DestroyCoroutine);
                DestroyCoroutine = null;
            }

            if (GameController.Instance != null)
            {
                GameController.Instance.UnitRegister.UnitDied -= OnUnitDied;
            }

            // Destroying must come before Unsubscribe, because Unsubscribe handlers detach effects
            // from every event, Destroying included.
            Destroying(this);
            Unsubscribe(this);
        }

        public void Init(AoeTemplate template)
        {
            if (Template != null)
                throw new Exception("AoeObject template already not null");

            if (template == null)
                throw new Exception("AoeObject trying to init with null template");

            // The lists exist before effects subscribe, and effects subscribe before InitComplete
            // is raised, so each effect's OnInit hears it.
            TargetsInArea = new List<ICommonBehaviour>();
            Visitors = new List<ICommonBehaviour>();
            Template = template;
            ResetDestroyTime();
            Template.SubscribeObject(this);
            InitComplete(this);
            GameController.Instance.UnitRegister.UnitDied += OnUnitDied;

            bool shouldUpdateTargets;
            template.Options.TryGetOption(Aoe.TemplateOption.TrackingUnits, out shouldUpdateTargets, true);
            if (shouldUpdateTargets)
            {
                StartCoroutine(TargetsUpdater());
            }
        }

        void ResetDestroyTime()
        {
            DestroyTime = null;

            TimeSpan lifeTime;
            // With mustHave set, a missing or wrong-typed LifeTime throws.
            Template.Options.TryGetOption(Aoe.TemplateOption.LifeTime, out lifeTime, TimeSpan.FromSeconds(1), true);
            LifeTime = (float)lifeTime.TotalSeconds;

            // During rain, zones carrying a fire damage effect live at most half a second; a 3 s
            // lifetime becomes 0.5 s.
            if (RainEffect.Active && Template.IsHaveEffect<AoeEffect_zoneFireDamage>())
            {
                LifeTime = Mathf.Min(LifeTime, 0.5f);
            }

            // A zero lifetime means no timed destruction: any running destroy coroutine is stopped
            // and DestroyTime stays null.
            if (LifeTime == 0)
            {
                if (DestroyCoroutine != null)
                {
                    StopCoroutine(DestroyCoroutine);
                    DestroyCoroutine = null;
                }
            }
            else
            {
                DestroyTime = Time.fixedTime + LifeTime;

                // A coroutine that is already running picks up the new DestroyTime, so a reset
                // only moves the deadline.
                if (DestroyCoroutine == null)
                {
                    DestroyCoroutine = StartCoroutine(DelayDestroy());
                }
            }
        }

        System.Collections.IEnumerator DelayDestroy()
        {
            while (DestroyTime != null && Time.fixedTime < DestroyTime.Value)
            {
                yield return WaitFor.FixedUpdate;
            }

            if (gameObject != null)
            {
                Destroy(gameObject);
            }
        }

        void OnUnitDied(ICommonBehaviour unit)
        {
            Visitors.Remove(unit);
        }

        System.Collections.IEnumerator TargetsUpdater()
        {
            // The creator can postpone the first scan by setting TargetsUpdaterStartDelayed before
            // the next fixed step.
            while (TargetsUpdaterStartDelayed)
            {
                yield return WaitFor.FixedUpdate;
            }

            float updateDelay;
            Template.Options.TryGetOption(Aoe.TemplateOption.TargetsUpdateDelay, out updateDelay, 1f);

            bool isFirstIteration = true;
            UnitRegister register = GameController.Instance.UnitRegister;
            while (true)
            {
                // Each pass rescans every registered unit, so units that left simply drop out of
                // TargetsInArea.
                List<ICommonBehaviour> currentTargets = register.Units.Where(c => IsObjectInZone(c)).ToList();
                List<ICommonBehaviour> newTargets = currentTargets.Where(c => !TargetsInArea.Contains(c)).ToList();

                TargetsInArea = currentTargets;
                TargetsUpdated(this, isFirstIteration);
                isFirstIteration = false;

                foreach (ICommonBehaviour unit in newTargets)
                {
                    // firstTime is true only on a unit's first entry; a unit that leaves and comes
                    // back gets false.
                    bool wereHere = Visitors.Contains(unit);
                    TargetAppeared(this, unit, !wereHere);
                    Visitors.Add(unit);
                }

                // Counts fixed steps; with a delay of 1 and a fixed step of 0.02 s, the next scan
                // runs after 50 steps.
                float elapsed = 0;
                while (elapsed < updateDelay)
                {
                    yield return WaitFor.FixedUpdate;
                    elapsed += Time.fixedDeltaTime;
                }
            }
        }

        public bool IsObjectInZone(IBounds obj)
        {
            float objLeft = obj.Left;
            float objRight = obj.Right;
            // An intersection result of zero still counts, and the object must overlap on both x
            // and z.
            bool xOverlap = UnitMath.GetIntersectionSizeOf2Segments(objLeft, objRight, Left, Right) >= 0;

            if (xOverlap && IsObjectInVerticalMeleeZone(obj))
                return true;

            return false;
        }

        bool IsObjectInVerticalMeleeZone(IBounds obj)
        {
            float objUp = obj.Front;
            float objDown = obj.Back;
            bool yOverlap = UnitMath.GetIntersectionSizeOf2Segments(objUp, objDown, Front, Back) >= 0;
            return yOverlap;
        }

        public void RaiseEvent(Aoe.Event eventType)
        {
            EventRaised(this, eventType);
        }
    }
