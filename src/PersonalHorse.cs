/*
 * Runs a single rideable horse that can be knocked down but not killed, and re-skins itself from a
 * shared paint database when it starts. Incoming hits are raycast against the horse's bones to
 * find where damage lands and how much it scales by. Once health falls below 1, the horse is held
 * at 0.9 in a knocked-down animator state until HealKnocked lifts it back to 1. Each late update
 * regenerates health and toggles the mount highlight. Every few hundred frames, an unmounted horse
 * that is far from the player and off screen is snapped onto the nearest NavMesh point.
 */
using BehaviorDesigner.Runtime;
using UnityEngine;
using UnityEngine.AI;
using Sirenix.OdinInspector;
using System.Linq;
using System;

public class PersonalHorse : AnimalController
{
    /// <summary>
    /// Assigned in Start rather than Awake, so Instance stays null until the first Start runs, and
    /// it points at whichever horse started last.
    /// </summary>
    private static PersonalHorse instance;
    private Entity.StatusVariable bondSp;
    public bool[] AchievedBonds;
    public HorseBondSettingsDesc BondSettings;
    public HorseBondProgressDesc[] BondProgress;
    public int BondLevel = 0;

    [HideInInspector]
    public ItemExchangeDialogBox CurrentExchangeDialog;
    public string HorseName;
    int animation_Knockdown = Animator.StringToHash("Knockdown");
    public float HorseSqrDistancePassed;

    public GameObject MapIcon;

    //-- Appearance stuff
    public SkinnedMeshRenderer[] BodySkinRenderers;
    public SkinnedMeshRenderer[] HairSkinRenderers;
    public SkinnedMeshRenderer[] SaddleRenderers;
    public int BodyMaterialIndex;
    public int HairMaterialIndex;
    public int SaddleMaterialIndex;

    public int HorseColorPaintIndex;

    bool knockdownWait = false;
    /// <summary>
    /// Starts at 0, so the first OnLateUpdate already runs a placement check.
    /// </summary>
    int framesToNextPlacementHack;

    public static PersonalHorse Instance
    {
        get
        {
            return instance;
        }
    }

    public override void Awake()
    {
        base.Awake();

        bondSp = Status.Find("BondSP");

        // Array.Resize keeps the existing flags and only pads with false or truncates. For
        // example, 3 saved flags against 5 progress entries leaves the 3 flags intact and adds 2
        // false entries.
        if (AchievedBonds == null)
        {
            AchievedBonds = new bool[BondProgress.Length];
        }
        else if (AchievedBonds.Length != BondProgress.Length)
        {
            Array.Resize(ref AchievedBonds, BondProgress.Length);
        }
    }

    public override void Start()
    {
        base.Start();
        Mount.EnableHighlight = true;
        instance = this;
        
        // A horse loaded with health below 1 is put straight back into the knocked state, using
        // the same 0.9 clamp that TakeHit applies.
        if(health.Current < 1f)
        {
            health.Current = .9f;
            cachedAnimator.SetBool(animation_Knockdown, true);
            cachedAnimator.SetTrigger("KnockdownTr");
        }
        
        ApplyMaterials();
    }

    void ApplyMaterials()
    {
        foreach(SkinnedMeshRenderer r in BodySkinRenderers)
        {
            // The sharedMaterials getter returns a copy of the array, so the edited array has to
            // be assigned back for the change to show. Each paint index must be valid for its list
            // in HorsePaintsDB.
            Material[] materials = r.sharedMaterials;
            materials[0] = HorsePaintsDB.Instance.HorseBodyPaints[BodyMaterialIndex].Skin[0];
            r.sharedMaterials = materials;
        }

        foreach (SkinnedMeshRenderer r in HairSkinRenderers)
        {
            Material[] materials = r.sharedMaterials;
            materials[0] = HorsePaintsDB.Instance.HorseHairPaints[HairMaterialIndex].Skin[0];
            r.sharedMaterials = materials;
        }

        foreach (SkinnedMeshRenderer r in SaddleRenderers)
        {
            Material[] materials = r.sharedMaterials;
            materials[0] = HorsePaintsDB.Instance.HorseSaddlePaints[SaddleMaterialIndex].Skin[0];
            r.sharedMaterials = materials;
        }
    }

    public bool GetIsKnocked()
    {
        // Also true during the heal wait, so a second HealKnocked call is ignored until the wait
        // ends.
        return cachedAnimator.GetBool(animation_Knockdown) || knockdownWait;
    }

    public async void HealKnocked()
    {
        if(!knockdownWait)
        {
            knockdownWait = true;
            cachedAnimator.SetBool(animation_Knockdown, false);
            // Raising health to exactly 1 is what restarts regeneration in OnLateUpdate, which
            // only runs at 1 or above.
            health.Current = 1f;

            await BrivoTraConnection.WaitSeconds(3f);

            knockdownWait = false;
        }
    }

    public Entity.StatusVariable BondSP
    {
        get
        {
            return bondSp;
        }
    }

    public override bool TakeHit(Component from, float damage, Vector3 shootFrom, Vector3 shootDir, ref RaycastHit hit, bool forceDealDamage = false, bool triggerDeathAnimation = true)
    {
        EnableChildColliders();

        ImportantBone boneToInteract = null;

        // With forceDealDamage set, important bones are skipped but regular bones are still tried,
        // so hit and the bone scale can still apply.
        if (ImportantBones != null && !forceDealDamage)
        {
            for (int i = 0; i < ImportantBones.Length; i++)
            {
                ImportantBone importantBone = ImportantBones[i];
                // Only the first bone whose collider intersects the shot ray, up to 8192 units, is
                // used. Array order therefore decides which bone wins when more than one is hit.
                if (importantBone.Collider != null && importantBone.Collider.Raycast(new Ray(shootFrom, shootDir), out RaycastHit raycastHit, 8192f))
                {
                    hit = raycastHit;
                    boneToInteract = importantBone;
                    break;
                }
            }
        }
        if (boneToInteract == null)
        {
            for (int i = 0; i < RegularBones.Length; i++)
            {
                ImportantBone regularBone = RegularBones[i];
                if (regularBone.Collider != null && regularBone.Collider.Raycast(new Ray(shootFrom, shootDir), out RaycastHit raycastHit, 8192f))
                {
                    hit = raycastHit;
                    boneToInteract = regularBone;
                    break;
                }
            }
        }

        // If no bone is hit and damage is not forced, the horse takes no damage and no reaction
        // occurs.
        if (boneToInteract != null || forceDealDamage)
        {
            State = EState.Active;
            Vector3 pos = Center;
            Vector3 dir = -shootDir;
            if (boneToInteract != null)
            {
                pos = boneToInteract.Transform.position;
            }

            DefaultBallisticObject.CreateImpactObject(hit, EnvironmentVariables.Instance.FleshMaterial);

            if (boneToInteract != null)
            {
                damage *= boneToInteract.DamageScale;
            }

            health.Current -= damage;
            // Below 1, health is pinned at 0.9 instead of dropping further, which keeps the horse
            // alive. The trigger fires only on the first knockdown, so repeated hits do not
            // restart the animation.
            if (health.Current < 1f)
            {
                health.Current = .9f;
                bool knocked = GetIsKnocked();
                cachedAnimator.SetBool(animation_Knockdown, true);
                if (!knocked)
                {
                    cachedAnimator.SetTrigger("KnockdownTr");
                }
            }
            else
            {
                GameplayEvents.AnimalDamaged.Trigger(new GameplayEvents.AnimalDamagedEvent()
                {
                    Animal = this,
                    Damager = from
                });
                if (attackValue != null)
                {
                    attackValue.Current = 0f;
                }
                if (from != null)
                {
                    if (sharedScaredOf != null)
                    {
                        sharedScaredOf.Value = from.gameObject;
                    }
                    if (sharedTarget != null)
                    {
                        // When the attacker is already the target, the horse drops that target
                        // with about a one-in-three chance. Otherwise it retargets the attacker
                        // only if it can deal damage and the attacker is within a random 24 to 40
                        // units.
                        if (sharedTarget.Value == from.gameObject && UnityEngine.Random.value < 0.333f)
                        {
                            sharedTarget.Value = null;
                        }
                        else if (AttackDamage > 0.1f && (from.transform.position - cachedTransform.position).magnitude <= UnityEngine.Random.Range(24f, 40f))
                        {
                            sharedTarget.Value = from.gameObject;
                        }
                    }
                }
                cachedAnimator.SetTrigger(anim_GetHit);
            }
            ForceUpdateBehaviourTree();
        }
        // Child colliders stay enabled after the hit only if the horse is no longer alive.
        if (IsAlive())
        {
            DisableChildColliders();
        }

        // Returns true only when a bone was hit, so forced damage that hit no bone returns false
        // even though health dropped.
        return (boneToInteract != null);
    }

    public void OnKill()
    {
        if(MountedBy != null)
        {
            // Adds to BondLevel rather than to the BondSP status. With the default settings, a
            // kill made while mounted adds 50.
            BondLevel += BondSettings.KillOnHorseSP;
        }
    }

    public void OnDistancePassed()
    {
        if (MountedBy != null)
        {
            BondLevel += BondSettings.DistancePassedSP;
        }
    }

    public override void OnEnable()
    {
        base.OnEnable();
        GameplayEvents.EntityKilled.Subscribe(EntityKilled);
    }

    public override void OnDisable()
    {
        base.OnDisable();
        GameplayEvents.EntityKilled.Unsubscribe(EntityKilled);
    }

    /// <summary>A kill made by the player counts for the bond (OnKill).</summary>
    private void EntityKilled(GameplayEvents.EntityKilledEvent e)
    {
        if (PlayerActions.Instance != null && e.Killer == PlayerActions.Instance.entity)
        {
            OnKill();
        }
    }

    public override void OnLateUpdate()
    {
        Vector3 before = cachedTransform.position;
        base.OnLateUpdate();
        // While ridden, the way covered adds up in HorseSqrDistancePassed (in metres); each
        // DistanceToPass of it counts for the bond (OnDistancePassed).
        if (MountedBy != null)
        {
            HorseSqrDistancePassed += (cachedTransform.position - before).magnitude;
            if (HorseSqrDistancePassed >= BondSettings.DistanceToPass)
            {
                HorseSqrDistancePassed -= BondSettings.DistanceToPass;
                OnDistancePassed();
            }
        }
        if(health.Current >= 1f)
        {
            // Regenerates 0.33 per second, for example about 0.0055 in a frame at 60 fps. Because
            // of the threshold, a knocked horse held at 0.9 gets no regeneration.
            health.Current += Time.deltaTime * .33f;
        }
        // The highlight is hidden while the player is riding this horse.
        if(PlayerActions.Instance.characterWeaponController.ActiveMount == this)
        {
            Mount.EnableHighlight = false;
        }
        else
        {
            Mount.HighlightComponent.ignoreCompassBarRadius = true;
            Mount.EnableHighlight = true;
        }
        if(framesToNextPlacementHack-- <= 0)
        {
            // Random.Range with integers excludes its upper bound, so the next check comes 180 to
            // 639 late updates later.
            framesToNextPlacementHack = UnityEngine.Random.Range(180, 640);
            Vector3 pos = cachedTransform.position;
            if (MountedBy == null && Vector3.Distance(PlayerActions.Instance.cachedTransform.position, pos) > 32f)
            {
                //if not on screen and far away from player
                bool onScreen = GeometryUtility.TestPlanesAABB(MainCameraAccessor.FrustumPlanes, new Bounds(pos, Vector3.one * 4f));
                if(!onScreen && NavMesh.SamplePosition(pos, out NavMeshHit hit, 512f, ~0))
                {
                    pos = hit.position;
                    // Distance and visibility are checked again at the sampled point, so the horse
                    // never appears next to the player or inside the camera view.
                    if (Vector3.Distance(PlayerActions.Instance.cachedTransform.position, pos) > 32f)
                    {
                        onScreen = GeometryUtility.TestPlanesAABB(MainCameraAccessor.FrustumPlanes, new Bounds(pos, Vector3.one * 4f));
                        if (!onScreen)
                        {
                            // The move is wrapped in BeginInteraction and EndInteraction, and
                            // height and upVector are reset to match the new ground point.
                            BeginInteraction();
                            cachedTransform.position = pos;
                            height = pos.y;
                            upVector = Vector3.up;
                            EndInteraction();
                        }
                    }
                }
            }
        }
    }

    public float MaxHorseSpeed = 4f;

    [System.Serializable]
    public class HorseBondProgressDesc
    {
        [HideInInspector] public int kJsonIgnore = -1;
        /// <summary>
        /// The BondSP amount listed for this bond stage.
        /// </summary>
        public int BondSP;
        public string AbilityName;
        public string AbilityDesc;
        public float AbsoluteValue;
        public float MultiplierValue;
        public EHorseBondType BondType;
        /// <summary>
        /// Items listed for this bond stage.
        /// </summary>
        public WorldGroup.ItemAmountDescription[] Requirements;
    }

    [System.Serializable]
    public class HorseBondSettingsDesc
    {
        [HideInInspector] public int kJsonIgnore = -1;
        public ItemContainer Bag;
        /// <summary>
        /// Items listed for healing the horse, alongside the HealAmount value.
        /// </summary>
        public WorldGroup.ItemAmountDescription[] HealHorseItems;
        public float HealAmount = 50f;

        [Header("Start Improvements")]
        public int BagImprove = 25;
        public int HealthImprove = 50;
        public float SpeedImprove = 1.1f;

        [Header("Bond Level")]
        public int KillOnHorseSP = 50;
        public int DistancePassedSP = 30;
        /// <summary>
        /// The distance ridden for each DistancePassedSP. OnDistancePassed itself adds
        /// DistancePassedSP (30 by default) whenever it is called while the horse is mounted.
        /// </summary>
        public float DistanceToPass = 300f;
    }

    public void EnableMapIcon()
    {
        MapIcon.SetActive(true);
    }

    public void DisableMapIcon()
    {
        MapIcon.SetActive(false);
    }

    public enum EHorseBondType { Health, Speed, Bag }
}
