/*
 * Drives the player's per-frame behaviour after animation has run. It first eases the cached
 * obstacle back to its default size and tracks the nearest settlement for the audio snapshot,
 * entry banners and CurrentGroup. It then updates stamina and, unless gameplay is blocked,
 * resolves what the player is looking at with a sphere cast from the screen centre, filters the
 * candidate components, and picks melee, kill, stun and unmount targets. Input is then dispatched
 * to coroutines and methods of the class: interact, hold, drag, melee, stun, fire and the wheels.
 * Later steps read LookingAt and the Tracked* fields set earlier in the same call, so the order of
 * the blocks matters.
 */
using Ballistics;
using Cinemachine;
using System;
using UnityEngine;

public partial class PlayerActions : MonoBehaviour, CutsceneSetup.ICutsceneActor, CinemachineStateDrivenCamera.ICutsceneActor
{
	#region LateUpdate
    /// <summary>
    /// Three early returns cut the frame short: an open features menu on a controller, blocked
    /// gameplay or a hit reaction, and an active reload. Everything after each return is skipped
    /// for that frame.
    /// </summary>
    private void LateUpdate()
    {
        // Moves radius and height a fraction of the remaining gap each frame, because Lerp with
        // Time.deltaTime as t never lands exactly. For example, radius 1, default 0.5 and
        // deltaTime 0.02 give 1 + (0.5 - 1) * 0.02 = 0.99. Once within 0.01 the value is snapped
        // to the default so this stops running.
        if (cachedObstacle.enabled)
        {
            if (Mathf.Abs(cachedObstacle.radius - defaultObstacleRadius) > 0.01f)
            {
                cachedObstacle.radius = Mathf.Lerp(cachedObstacle.radius, defaultObstacleRadius, Time.deltaTime);
                if (Mathf.Abs(cachedObstacle.radius - defaultObstacleRadius) <= 0.01f)
                {
                    cachedObstacle.radius = defaultObstacleRadius;
                }
            }
            if (Mathf.Abs(cachedObstacle.height - defaultObstacleHeight) > 0.01f)
            {
                cachedObstacle.height = Mathf.Lerp(cachedObstacle.height, defaultObstacleHeight, Time.deltaTime);
                if (Mathf.Abs(cachedObstacle.height - defaultObstacleHeight) <= 0.01f)
                {
                    cachedObstacle.height = defaultObstacleHeight;
                }
            }
        }
        // While CallHorseAbilityUsed is set, the path endpoints are left as they are instead of
        // tracking the player and map highlight. The Interact and horse-bag paths below clear the
        // flag again.
        if (!CallHorseAbilityUsed)
        {
            PathCalculator.From = entity.cachedTransform.position;
            PathCalculator.To = WorldState.Instance.MapHighlightPoint;
        }
        // The tracked targets are cleared before any early return, so a skipped frame never leaves
        // a stale target from an earlier frame. A detect value of 1 counts as fully detected until
        // the melee block lowers it.
        TrackedMeleeTarget = null;
        TrackedKillTarget = null;
        TrackedStunTarget = null;
        TrackedUnmountTarget = null;
        TrackedKillOrStunDetectValue = 1f;
        // This return comes after the reset, so with the features menu open on a controller the
        // targets stay empty. Settlement tracking, stamina and every input are skipped for the
        // frame.
        if (MenuFeatures.Active && PlayerInputManager.Instance.ControllerUsed)
        {
            return;
        }
        // Set only when the player is inside the nearest group with a margin of 1. It decides
        // whether the settlement snapshot is switched off after this block.
        bool flag = false;
        WorldGroup worldGroup = WorldGroup.WorldGroup_FindNearest(null, cachedTransform.position, true, 0, entity.Faction);
        if (worldGroup != null)
        {
            if (worldGroup.ContainsPoint(cachedTransform.position, 1f))
            {
                flag = true;
                if (!SettlementSnapshot.gameObject.activeSelf)
                {
                    SettlementSnapshot.gameObject.SetActive(true);
                }
                // Dividing deltaTime by 5 makes both snapshot parameters drift slowly toward their
                // targets instead of jumping. The type target is SettlementMaxUnits / 4 clamped to
                // 0..4: 12 units give 3, and 20 or more give 4.
                settlementDistance = Mathf.Lerp(settlementDistance, worldGroup.Distance(cachedTransform.position), Time.deltaTime / 5f);
                settlementType = Mathf.Lerp(settlementType, Mathf.Clamp(worldGroup.SettlementMaxUnits / 4, 0f, 4f), Time.deltaTime / 5f);
                SettlementSnapshot.SetParameter("Settlement Distance", settlementDistance, false);
                SettlementSnapshot.SetParameter("Settlement Type", settlementType, false);
            }
            // A wider margin of 5 is used for CurrentGroup, and it is never cleared here. After
            // the player leaves, it keeps the last group entered.
            if (worldGroup.ContainsPoint(cachedTransform.position, 5f))
            {
                CurrentGroup = worldGroup;
            }
            // The banner is shown once per group name. lastEnteredGroupName blocks repeats until a
            // group with another name is entered.
            if (worldGroup.name != lastEnteredGroupName)
            {
                // Centre and point are both flattened to the XZ plane. The box size is SpawnIn *
                // 0.5 per axis, so SpawnIn 100 gives a 50-wide box the player must be within 25 of
                // on X and Z. A settlement override replaces the size with its own bounds times
                // 3.5.
                Bounds bounds = new Bounds(worldGroup.Center.ToPlaneXZ(), Vector3.one * worldGroup.SpawnIn * 0.5f);
                if (worldGroup.SettlementSetupOverride != null)
                {
                    bounds.size = worldGroup.SettlementSetupOverride.Bounds.size * 3.5f;
                }
                if (bounds.Contains(cachedTransform.position.ToPlaneXZ()))
                {
                    // Groups that are not hostile to the player's faction show just their name in
                    // a coloured banner. Hostile groups use the localized entering-area text with
                    // the name filled in.
                    if (!worldGroup.Faction.EnemyFactions.Has(entity.Faction))
                    {
                        InformationalScreen.Instance.AddMessage(string.Format("<color=#41d2c8>\n<b>{0}</b></color>", worldGroup.name), InformationalScreen_InGame.EMessageSize.CenterUp, 5f, 0.5f, false);
                    }
                    else
                    {
                        InformationalScreen.Instance.AddMessage("$PlayerActions_EnteringArea".Localize(new object[] { worldGroup.name }), InformationalScreen_InGame.EMessageSize.CenterUp, 5f, 0.5f, false);
                    }
                    lastEnteredGroupName = worldGroup.name;
                    // Records the entry position, plus the override's name when there is one and
                    // an empty string otherwise.
                    Statistics.Add("player:EnteredWorldGroup", cachedTransform.position, (!(worldGroup.SettlementSetupOverride != null)) ? string.Empty : worldGroup.SettlementSetupOverride.name, 0, Array.Empty<string>());
                }
            }
        }
        if (!flag && SettlementSnapshot.gameObject.activeSelf)
        {
            SettlementSnapshot.gameObject.SetActive(false);
        }
        // The sign of StaminaConsumption picks the multiplier: positive values scale by
        // staminaGain.Base and zero or negative by staminaLose.Base, then the result is applied
        // per second. For example, -2 with a lose base of 1.5 gives -3 per second, or -0.06 at
        // deltaTime 0.02.
        if (stamina != null)
        {
            float num = characterWeaponController.Locomotion.StaminaConsumption;
            if (num > 0f)
            {
                num *= staminaGain.Base;
            }
            else
            {
                num *= staminaLose.Base;
            }
            stamina.Current += num * Time.deltaTime;
        }
        // A per-frame countdown that stops at zero. Whatever sets it decides how many frames the
        // melee effect lasts.
        if (playingMeleeEffect > 0)
        {
            playingMeleeEffect--;
            if (playingMeleeEffect <= 0)
            {
                playingMeleeEffect = 0;
            }
        }
        // Settlement and stamina updates still run while gameplay is blocked or the player is
        // taking a hit. Everything input-driven below does not.
        if (GameplayExtensions.GameplayNotAllowed(false) || !characterMovementController.Locomotion.IsNotTakingHit())
        {
            return;
        }
        if (PlayerInputManager.Instance.TurnFeaturesMenu)
        {
            StartCoroutine(ShowFeaturesMenu());
        }
        // Aiming is cleared every frame and set again near the end only while Aim is held and
        // other conditions pass. Code between here and there sees it as not aiming.
        characterWeaponController.Aiming = false;
        if (PlayerInputManager.Instance.Reload)
        {
            // With no active item, ForceReload is used instead of the normal Reload.
            if (entity.ActiveItem == null)
            {
                StartCoroutine(ForceReload());
            }
            else
            {
                StartCoroutine(Reload());
            }
        }
        // Stamps the last aim time that the auto-holster check compares with HideWeaponAfter.
        // Respawning sets it to -1 so that check treats the weapon as long unused.
        if (PlayerInputManager.Instance.Aim && !interacting && !MenuFeatures.Active && !PlayerInputManager.Instance.IsSneaking() && !GetIsHorseSneaking())
        {
            lastAiming = Time.time;
        }
        if (PlayerEventsHandler.Instance.RespawningPlayer)
        {
            lastAiming = -1f;
        }
        // These three are cleared before the targeting pass refills them. Any branch that skips
        // the pass leaves them null for this frame.
        LookingAt = null;
        NearestDraggableBody = null;
        NearestInteractableObject = null;
        characterMovementController.Locomotion.ResetJump();
        // Jumping needs the player not sneaking, carried weight within MaxWeight, stamina at 1% or
        // more and above 5.
        if (!characterMovementController.Sneak)
        {
            float num2 = entity.CalculateItemsWeight();
            if (PlayerInputManager.Instance.JumpOrClimb && entity.MaxWeight >= num2 && stamina.GetPercentage() >= 0.01f && stamina.Current > 5f)
            {
                StartCoroutine(Jump());
            }
        }
        // While a reload runs, melee, firing with rounds already loaded, interact or being in a
        // jump asks it to abort. The frame ends here either way, so no targeting or interaction
        // happens during a reload.
        if (characterWeaponController.Reloading())
        {
            if (PlayerInputManager.Instance.Melee || (PlayerInputManager.Instance.Fire && entity.ActiveItem is RangedWeaponItem && (entity.ActiveItem as RangedWeaponItem).Description.CurrentBullets > 0) || PlayerInputManager.Instance.Interact || InJump)
            {
                characterWeaponController.AbortReloading = true;
            }
            return;
        }
        if (!interacting && !InCutscene && !characterWeaponController.Aiming)
        {
            // The look-at scan runs only on foot (no horse or wagon) and with aiming below half.
            bool flag2 = !characterWeaponController.Mounted && !characterWeaponController.MountedWagon && characterWeaponController.CurrentAiming < 0.5f;
            bool flag3 = true;
            if (flag2)
            {
                if (flag3)
                {
                    NearestInteractableObject = null;
                    NearestDraggableBody = null;
                    // The 0.1-radius sphere starts from the screen centre of the UI camera. Its
                    // origin is pushed forward by 0.11 plus 1.05 times the main camera's near
                    // clip, so with a near clip of 0.3 the cast begins 0.425 ahead and does not
                    // hit geometry behind the near plane.
                    float num3 = 0.1f;
                    Ray ray = MainCameraAccessor.UICamera.ScreenPointToRay(new Vector3(Screen.width / 2, Screen.height / 2, 0f));
                    ray.origin += ray.direction * (num3 * 1.1f + MainCameraAccessor.CameraMain.nearClipPlane * 1.05f);
                    bool flag4 = false;
                    RaycastHit raycastHit = default(RaycastHit);
                    float num4 = float.MaxValue;
                    AINavMeshHumanoid aINavMeshHumanoid = null;
                    float num5 = float.MaxValue;
                    // Hits are written into the interactionHits buffer, so any hits beyond its
                    // length are dropped, and the cast reaches 16 units. SphereCastNonAlloc does
                    // not sort hits, which is why the loop keeps its own closest distance in num4.
                    int num6 = Physics.SphereCastNonAlloc(ray, num3, interactionHits, 16f, LookingAtMask);
                    for (int i = 0; i < num6; i++)
                    {
                        RaycastHit raycastHit2 = interactionHits[i];
                        // Distance is measured from the player's centre, not the camera. A hit
                        // must be within CheckDistance and closer than the best so far to become
                        // the look target.
                        Vector3 vector = raycastHit2.point - entity.Center;
                        float magnitude = vector.magnitude;
                        if (magnitude < CheckDistance && magnitude < num4)
                        {
                            ItemBase component = raycastHit2.transform.GetComponent<ItemBase>();
                            // Items that already have an owner are skipped entirely. The continue
                            // also skips the hostile-rider checks below for that hit.
                            if (component != null && component.HasOwner())
                            {
                                continue;
                            }
                            // Line of sight: the first ray-cast point that reaches the hit point
                            // unblocked, or whose first blocker is the same transform, accepts the
                            // hit. If every point is blocked by something else, the hit is
                            // ignored.
                            for (int j = 0; j < entity.RayCastPoints.Length; j++)
                            {
                                Vector3 position = entity.RayCastPoints[j].position;
                                if (Physics.Linecast(position, raycastHit2.point, out RaycastHit raycastHit3, LookingAtMask))
                                {
                                    if (raycastHit2.transform == raycastHit3.transform)
                                    {
                                        num4 = magnitude;
                                        raycastHit = raycastHit2;
                                        flag4 = true;
                                        break;
                                    }
                                }
                                else
                                {
                                    num4 = magnitude;
                                    raycastHit = raycastHit2;
                                    flag4 = true;
                                    break;
                                }
                            }
                        }
                        // Separately from the look target, this tracks the closest hostile rider
                        // among all hits, with its own distance in num5 and no CheckDistance
                        // limit. The rider is found either through a mounted animal's rider or as
                        // a mounted humanoid hit directly, and it feeds the unmount check.
                        AnimalController component2 = raycastHit2.transform.GetComponent<AnimalController>();
                        if (component2 != null && component2.MountedBy is CharacterWeaponController && magnitude < num5)
                        {
                            CharacterWeaponController characterWeaponController = component2.MountedBy as CharacterWeaponController;
                            if (characterWeaponController != null && characterWeaponController.entity != null && characterWeaponController.entity.AINavMeshHumanoid != null && entity.Faction.EnemyFactions.Has(characterWeaponController.entity.Faction))
                            {
                                num5 = magnitude;
                                aINavMeshHumanoid = characterWeaponController.entity.AINavMeshHumanoid;
                            }
                        }
                        else
                        {
                            AINavMeshHumanoid component3 = raycastHit2.transform.GetComponent<AINavMeshHumanoid>();
                            if (component3 != null && component3.Entity != null && entity.Faction.EnemyFactions.Has(component3.Entity.Faction) && component3.characterWeaponController.Mounted && magnitude < num5)
                            {
                                num5 = magnitude;
                                aINavMeshHumanoid = component3;
                            }
                        }
                    }
                    if (flag4)
                    {
                        LookingAt = raycastHit.transform.gameObject;
                        CharacterWeaponController componentInParent = LookingAt.GetComponent<CharacterWeaponController>();
                        // Slot order is fixed and the filters below index it: 0 item, 1 container,
                        // 2 source, 3 animal, 4 rest point, 5 dead body, 6 wagon, 7 door, 8 idle
                        // point of interest, 9 switchable point. Reordering the array breaks every
                        // later index.
                        Component[] array = new Component[]
                        {
                            LookingAt.GetComponent<ItemBase>(),
                            LookingAt.GetComponentInParent<ItemContainer>(),
                            LookingAt.GetComponentInParent<ItemSource>(),
                            LookingAt.GetComponent<AnimalController>(),
                            LookingAt.GetComponentInParent<RestPoint>(),
                            LookingAt.GetComponentInParent<PersistentDeadBody>(),
                            LookingAt.GetComponentInParent<WagonControllerEx>(),
                            LookingAt.GetComponentInParent<Door>(),
                            LookingAt.GetComponentInParent<IdlePointOfInterest>(),
                            LookingAt.GetComponentInParent<ConditionSwitchablePoint>()
                        };
                        // A hit on an AnimalReference is redirected to its parent animal, both in
                        // slot 3 and in LookingAt. Later interact and mount code then acts on the
                        // animal itself.
                        AnimalReference componentInParent2 = LookingAt.GetComponentInParent<AnimalReference>();
                        if (componentInParent2 != null && componentInParent2.Parent != null)
                        {
                            array[3] = componentInParent2.Parent;
                            LookingAt = componentInParent2.Parent.gameObject;
                        }
                        // Disabled interactable and draggable components count as absent.
                        NearestInteractableObject = LookingAt.GetComponentInParent<InteractableObject>();
                        if (NearestInteractableObject != null && !NearestInteractableObject.enabled)
                        {
                            NearestInteractableObject = null;
                        }
                        NearestDraggableBody = LookingAt.GetComponentInParent<DraggableBody>();
                        if (NearestDraggableBody != null && !NearestDraggableBody.enabled)
                        {
                            NearestDraggableBody = null;
                        }
                        // A character riding a horse or wagon is never a look target. A walking
                        // one is also dropped when CheckNavmeshOrRaycast returns true for the path
                        // from the player.
                        if (componentInParent != null)
                        {
                            if (componentInParent.Mounted || componentInParent.MountedWagon)
                            {
                                LookingAt = null;
                                componentInParent = null;
                            }
                            else
                            {
                                bool flag5 = CheckNavmeshOrRaycast(cachedTransform.position, componentInParent.cachedTransform.position);
                                if (flag5)
                                {
                                    LookingAt = null;
                                    componentInParent = null;
                                }
                            }
                        }
                        if (array[0] is ItemBase && (array[0] as ItemBase).HasOwner())
                        {
                            array[0] = null;
                        }
                        // An enabled container suppresses the wagon and animal slots, so a
                        // container on a wagon or animal takes precedence. A disabled container is
                        // dropped and leaves those slots alone.
                        if (array[1] is ItemContainer)
                        {
                            if (!(array[1] as ItemContainer).enabled)
                            {
                                array[1] = null;
                            }
                            else
                            {
                                array[6] = null;
                                array[3] = null;
                            }
                        }
                        if (array[2] is ItemSource && !(array[2] as ItemSource).enabled)
                        {
                            array[2] = null;
                        }
                        if (array[3] is AnimalController)
                        {
                            AnimalController animalController = array[3] as AnimalController;
                            // An animal counts only when nobody rides it and its State is None.
                            if (animalController.MountedBy != null || animalController.State != AnimalController.EState.None)
                            {
                                array[3] = null;
                            }
                        }
                        if (array[4] is RestPoint)
                        {
                            // A rest point inside a group of another faction is dropped. One with
                            // no parent group stays.
                            WorldGroup componentInParent3 = array[4].GetComponentInParent<WorldGroup>();
                            if (componentInParent3 != null && componentInParent3.Faction != entity.Faction)
                            {
                                array[4] = null;
                            }
                        }
                        if (array[5] is PersistentDeadBody)
                        {
                            PersistentDeadBody persistentDeadBody = array[5] as PersistentDeadBody;
                            if (!persistentDeadBody.enabled || persistentDeadBody.AvailableItems.Count == 0)
                            {
                                array[5] = null;
                            }
                        }
                        if (array[6] is WagonControllerEx)
                        {
                            WagonControllerEx wagonControllerEx = array[6] as WagonControllerEx;
                            // An enabled lock on a prisoner wagon becomes the interactable object,
                            // so Interact targets the lock. The wagon slot itself is left in
                            // place.
                            if (wagonControllerEx != null && wagonControllerEx.VisualWagonType == WagonControllerEx.EWagonType.Prisoners && wagonControllerEx.WagonLock != null && wagonControllerEx.WagonLock.enabled)
                            {
                                NearestInteractableObject = wagonControllerEx.WagonLock;
                            }
                        }
                        if (array[7] is Door)
                        {
                            Door door = array[7] as Door;
                            // A door counts only when the hit was on its Trigger transform, not on
                            // other parts of the door.
                            if (LookingAt.transform != door.Trigger)
                            {
                                array[7] = null;
                            }
                        }
                        if (array[8] is IdlePointOfInterest)
                        {
                            IdlePointOfInterest idlePointOfInterest = array[8] as IdlePointOfInterest;
                            // A point of interest with no actions is dropped. Otherwise the player
                            // must be within the radius of at least one action's reference
                            // transform; squared values are compared, so a radius of 2 means a
                            // squared distance of 4 or less.
                            if (idlePointOfInterest.AvailableActions.Length == 0)
                            {
                                array[8] = null;
                            }
                            else
                            {
                                bool flag6 = false;
                                for (int k = 0; k < idlePointOfInterest.AvailableActions.Length; k++)
                                {
                                    IdlePointOfInterest.AvailableActionDescription availableActionDescription = idlePointOfInterest.AvailableActions[k];
                                    if (availableActionDescription.ReferenceTransform != null)
                                    {
                                        Vector3 vector2 = availableActionDescription.ReferenceTransform.position - cachedTransform.position;
                                        float sqrMagnitude = vector2.sqrMagnitude;
                                        if (sqrMagnitude <= availableActionDescription.ReferenceTransformRadius * availableActionDescription.ReferenceTransformRadius)
                                        {
                                            flag6 = true;
                                            break;
                                        }
                                    }
                                }
                                if (!flag6)
                                {
                                    array[8] = null;
                                }
                            }
                        }
                        if (array[9] is ConditionSwitchablePoint)
                        {
                            ConditionSwitchablePoint conditionSwitchablePoint = array[9] as ConditionSwitchablePoint;
                            // A switchable point needs to be Active and usable by the player, and
                            // the player must be within its ActivationRadius.
                            if (!conditionSwitchablePoint.Active || !conditionSwitchablePoint.CanBeUsedByPlayer || Vector3.Distance(conditionSwitchablePoint.cachedTransform.position, cachedTransform.position) > conditionSwitchablePoint.ActivationRadius)
                            {
                                array[9] = null;
                            }
                        }
                        // LookingAt survives only if a character or at least one slot survived the
                        // filters.
                        bool flag7 = componentInParent != null;
                        if (!flag7)
                        {
                            for (int l = 0; l < array.Length; l++)
                            {
                                if (array[l] != null)
                                {
                                    flag7 = true;
                                    break;
                                }
                            }
                        }
                        // Otherwise it falls back to the first AI auto door in AllDoors whose
                        // AutoOpenRadius contains the player. This is the first one in list order,
                        // not the nearest.
                        if (!flag7)
                        {
                            LookingAt = null;
                            foreach (Door door2 in Door.AllDoors)
                            {
                                if (door2.DoorType == Door.EDoorType.AiAutoDoor)
                                {
                                    float sqrMagnitude2 = (door2.cachedTransform.position - cachedTransform.position).sqrMagnitude;
                                    if (sqrMagnitude2 <= door2.AutoOpenRadius * door2.AutoOpenRadius)
                                    {
                                        LookingAt = door2.gameObject;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    // An unmount target is chosen only when nothing else is looked at, the player
                    // is on foot, and the rider is within 1.5 × CheckDistance. The player must
                    // also be behind the rider: the dot of the rider's forward with the flattened
                    // direction to the player must be below -0.3. Straight behind gives -1 and
                    // accepts; directly to the side gives 0 and rejects.
                    if (LookingAt == null && aINavMeshHumanoid != null && !characterWeaponController.Mounted && !characterWeaponController.MountedWagon && Vector3.Distance(aINavMeshHumanoid.cachedTransform.position, cachedTransform.position) <= CheckDistance * 1.5f)
                    {
                        Vector3 rhs = aINavMeshHumanoid.cachedTransform.forward;
                        Vector3 vector3 = (cachedTransform.position - aINavMeshHumanoid.cachedTransform.position).ToPlaneXZ();
                        if (Vector3.Dot(rhs, vector3.normalized) < -0.3f)
                        {
                            TrackedUnmountTarget = aINavMeshHumanoid;
                        }
                    }
                }
            }
            bool flag11 = false;
            // The player counts as enemy-aware if any hostile senses is gaining or has seen any
            // enemy, not only the player, or sits within 24 units of the player's centre (576 is
            // 24 squared).
            foreach (AIHumanoidSenses aihumanoidSenses in AIHumanoidSenses.AllSenses)
            {
                if (aihumanoidSenses.EnemyFactions.Has(entity.Faction) && (aihumanoidSenses.GainingEnemy != null || aihumanoidSenses.SeenEnemy != null || (aihumanoidSenses.cachedTransform.position - entity.Center).sqrMagnitude <= 576f))
                {
                    flag11 = true;
                    break;
                }
            }
            characterMovementController.Locomotion.SetEnemyAware(flag11);
            if (flag3)
            {
                // Finds the nearest landed projectile that can be picked up. With none found,
                // num19 stays at float.MaxValue, whose square root of about 1.8e19 fails the
                // distance test before projectile is used.
                Projectile projectile = null;
                float num19 = float.MaxValue;
                for (int num20 = 0; num20 < Projectile.AllProjectiles.Count; num20++)
                {
                    Projectile projectile2 = Projectile.AllProjectiles[num20];
                    if (projectile2.CanBePickedUp && projectile2.collided)
                    {
                        float sqrMagnitude7 = (projectile2.cachedTransform.position - entity.Center).sqrMagnitude;
                        if (sqrMagnitude7 < num19)
                        {
                            projectile = projectile2;
                            num19 = sqrMagnitude7;
                        }
                    }
                }
                num19 = Mathf.Sqrt(num19);
                // Only one projectile is collected per frame, as a single round. It is destroyed
                // immediately, so the next frame finds the next nearest.
                if (num19 <= CheckDistance && characterWeaponController.CanAddAmmo(projectile.AmmoType) > 0)
                {
                    int num21 = 1;
                    characterWeaponController.AddAmmo(projectile.AmmoType, num21);
                    InformationalScreen.Instance.AddSmallMessage("$PlayerActions_PickedUp".Localize(new object[] { num21, projectile.AmmoType.Name }), 2f, 0.5f, false);
                    UnityEngine.Object.DestroyImmediate(projectile.gameObject);
                }
            }
            bool flag12 = true;
            if (flag12)
            {
                // A container within CheckDistance, compared squared, is taken only if at least
                // one of its ammo types has room.
                for (int num22 = 0; num22 < AmmoContainer.AllAmmoContainers.Count; num22++)
                {
                    AmmoContainer ammoContainer = AmmoContainer.AllAmmoContainers[num22];
                    float sqrMagnitude8 = (ammoContainer.cachedTransform.position - entity.Center).sqrMagnitude;
                    if (sqrMagnitude8 < CheckDistance * CheckDistance)
                    {
                        bool flag13 = false;
                        for (int num23 = 0; num23 < ammoContainer.Ammo.Length; num23++)
                        {
                            if (characterWeaponController.CanAddAmmo(ammoContainer.Ammo[num23].AmmoType) > 0)
                            {
                                flag13 = true;
                                break;
                            }
                        }
                        if (flag13)
                        {
                            for (int num24 = 0; num24 < ammoContainer.Ammo.Length; num24++)
                            {
                                // AddAmmo's return is treated as the amount that did not fit. For
                                // example, Amount 10 with 3 returned reports 7 picked up. A
                                // message is shown for every entry, even one that added nothing.
                                int num25 = ammoContainer.Ammo[num24].Amount - characterWeaponController.AddAmmo(ammoContainer.Ammo[num24].AmmoType, ammoContainer.Ammo[num24].Amount);
                                InformationalScreen.Instance.AddSmallMessage("$PlayerActions_PickedUp".Localize(new object[] { num25, ammoContainer.Ammo[num24].AmmoType.Name }), 2f, 0.5f, false);
                            }
                            // The container is destroyed whole after its entries are processed.
                            UnityEngine.Object.Destroy(ammoContainer.gameObject);
                        }
                    }
                }
            }
            bool flag15 = true;
            if (flag15)
            {
                // Holstering: once HideWeaponAfter seconds have passed since the last aim, the
                // active item goes to the first spare attach point whose MaxItemSize equals the
                // item's size. If the player aimed recently with empty hands, the weapon is drawn
                // again from ActiveWeaponSlot.
                if (Time.time - lastAiming >= HideWeaponAfter)
                {
                    if (entity.ActiveItem != null)
                    {
                        for (int num28 = 0; num28 < entity.SpareAttachPoints.Length; num28++)
                        {
                            if (entity.ActiveItem.Size == entity.SpareAttachPoints[num28].MaxItemSize)
                            {
                                SwitchToSpareItem(num28);
                                break;
                            }
                        }
                    }
                }
                else if (ActiveWeaponSlot != -1 && entity.ActiveItem == null && entity.SpareAttachPoints[ActiveWeaponSlot].Item != null)
                {
                    SwitchToSpareItem(ActiveWeaponSlot);
                }
            }
        }
        // Holding Interact on a stunned humanoid starts a capture. LookingAt can point at a
        // character only if it passed the targeting filters this frame.
        if (PlayerInputManager.Instance.InteractHold)
        {
            Entity entity3 = null;
            if (LookingAt != null)
            {
                entity3 = LookingAt.GetComponent<Entity>();
            }
            if (entity3 != null && entity3 != null && entity3.AINavMeshHumanoid != null && entity3.AINavMeshHumanoid.State == AINavMeshHumanoid.EState.Stunned)
            {
                StartCoroutine(CaptureHumanoid(entity3.AINavMeshHumanoid));
            }
        }
        // The same Interact press is also handled by the dialog and interaction chain and by the
        // interactable-object step further down, so one press can start more than one coroutine.
        if (PlayerInputManager.Instance.Interact)
        {
            if (characterWeaponController.Mounted || characterWeaponController.MountedWagon)
            {
                StartCoroutine(Dismount());
            }
            if (TrackedUnmountTarget != null)
            {
                StartCoroutine(UnmountHumanoid(TrackedUnmountTarget));
            }
            Entity entity4 = null;
            AnimalController animalController4 = null;
            if (LookingAt != null)
            {
                entity4 = LookingAt.GetComponent<Entity>();
                animalController4 = LookingAt.GetComponent<AnimalController>();
            }
            if (entity4 != null)
            {
                // A stunned humanoid carrying items opens the stunned dialog. A captured humanoid
                // that is not hostile is released instead.
                if (entity4 != null && entity4.AINavMeshHumanoid != null && entity4.AINavMeshHumanoid.State == AINavMeshHumanoid.EState.Stunned && entity4.hasAnyItem())
                {
                    StartCoroutine(ShowStunnedDialog(entity4));
                }
                else if (entity4 != null && !this.entity.Faction.EnemyFactions.Has(entity4.Faction) && entity4.AINavMeshHumanoid != null && entity4.AINavMeshHumanoid.State == AINavMeshHumanoid.EState.Captured)
                {
                    StartCoroutine(ReleaseHumanoid(entity4.AINavMeshHumanoid));
                }
            }
            else if (animalController4 != null && animalController4.Mount.MountCutscenes != null && animalController4.Mount.MountCutscenes.Length > 0)
            {
                PersonalHorse personalHorse = animalController4 as PersonalHorse;
                if (personalHorse != null)
                {
                    if (!personalHorse.GetIsKnocked())
                    {
                        CallHorseAbilityUsed = false;
                        StartCoroutine(Mount(animalController4));
                    }
                }
                else
                {
                    StartCoroutine(Mount(animalController4));
                }
            }
        }
        // Melee targeting runs only with empty hands and on foot.
        if (this.entity.ActiveItem == null && !characterWeaponController.Mounted && !characterWeaponController.MountedWagon)
        {
            // The attack direction defaults to the flattened camera forward. While the player
            // moves faster than 0.1, it becomes the camera rotation applied to the velocity.
            // vector5 is the point 4 units ahead along that direction, and both are passed to
            // MeleeAttack.
            Vector3 vector4 = MainCameraAccessor.CameraMainTransform.forward.ToPlaneXZ().normalized;
            if (characterMovementController.velocity.magnitude > 0.1f)
            {
                vector4 = MainCameraAccessor.CameraMainTransform.rotation * characterMovementController.velocity;
            }
            Vector3 vector5 = cachedTransform.position + vector4.ToPlaneXZ().normalized * 4f;
            Transform y = null;
            if (LookingAt != null)
            {
                Vector3 vector6 = LookingAt.transform.position - cachedTransform.position;
                if (y == null || vector6.magnitude < Vector3.Distance(cachedTransform.position, y.position))
                {
                    Entity component4 = LookingAt.GetComponent<Entity>();
                    AnimalController component5 = LookingAt.GetComponent<AnimalController>();
                    bool flag16 = false;
                    // When the looked-at entity or animal passes its cast check, the attack
                    // direction is re-aimed from the camera toward that target.
                    // isValidEntityTarget can still make an entity the target without that re-aim.
                    if (component4 != null && checkEntityCast(component4))
                    {
                        y = component4.cachedTransform;
                        flag16 = true;
                    }
                    if (component5 != null && checkAnimalCast(component5))
                    {
                        y = component5.cachedTransform;
                        flag16 = true;
                    }
                    if (flag16)
                    {
                        vector4 = (y.position - MainCameraAccessor.CameraMainTransform.position).ToPlaneXZ().normalized;
                        vector5 = cachedTransform.position + vector4.ToPlaneXZ().normalized * 4f;
                    }
                    if (component4 != null && isValidEntityTarget(component4))
                    {
                        y = component4.cachedTransform;
                    }
                }
            }
            if (y != null && Vector3.Distance(y.position, cachedTransform.position) < CheckDistance)
            {
                TrackedMeleeTarget = y;
                bool melee = PlayerInputManager.Instance.Melee;
                bool stun = PlayerInputManager.Instance.Stun;
                Entity component6 = TrackedMeleeTarget.GetComponent<Entity>();
                bool longLasting = false;
                if (component6 != null)
                {
                    // Detection time is the longer of EnemyAwareFor and, when the player is the
                    // seen enemy, SeenEnemyFor. Beyond EnemySafeKillStunTime it counts as
                    // long-lasting. With a safe time of 2, being aware for 0.5 gives a detect
                    // value of 0.25, and 3 gives 1 with longLasting true. A reacting target is
                    // raised to at least 0.1.
                    AIHumanoidSenses component7 = component6.GetComponent<AIHumanoidSenses>();
                    if (component7 != null)
                    {
                        float num29 = component7.EnemyAwareFor();
                        if (component7.ValidSeenEnemy() == entity)
                        {
                            float num30 = component7.SeenEnemyFor();
                            if (num30 > num29)
                            {
                                num29 = num30;
                            }
                        }
                        longLasting = (num29 > EnemySafeKillStunTime);
                        TrackedKillOrStunDetectValue = Mathf.Clamp01(num29 / EnemySafeKillStunTime);
                        if (component6.AINavMeshHumanoid.locomotion.IsInReaction)
                        {
                            TrackedKillOrStunDetectValue = Mathf.Max(TrackedKillOrStunDetectValue, 0.1f);
                        }
                    }
                }
                CutsceneSetup cutsceneSetup = null;
                CutsceneSetup cutsceneSetup2 = null;
                CutsceneSetup cutsceneSetup3 = null;
                CutsceneSetup cutsceneSetup4 = null;
                Animator cachedAnimator = this.cachedAnimator;
                Animator animator = null;
                // Cutscenes are chosen only when the target is the looked-at object, has AI, and
                // either stun is pressed or its State is None, and only for hostile factions.
                if (component6 != null && component6.gameObject == LookingAt && component6.AINavMeshHumanoid != null && (stun || component6.AINavMeshHumanoid.State == AINavMeshHumanoid.EState.None))
                {
                    animator = component6.GetComponent<Animator>();
                    if (component6 != null && this.entity.Faction.EnemyFactions.Has(component6.Faction))
                    {
                        Vector3 rhs2 = component6.cachedTransform.forward;
                        Vector3 normalized3 = (cachedTransform.position - component6.cachedTransform.position).normalized;
                        // A positive dot means the target faces the player, so face-to-face sets
                        // are used; otherwise the from-behind sets. Each of the four picks draws
                        // its own random interaction, so the success and failure cutscenes may
                        // come from different interactions.
                        if (Vector3.Dot(rhs2, normalized3) > 0f)
                        {
                            cutsceneSetup = CutsceneInteractions.FaceToFaceHumanoidInteractions.RandomElement<CutsceneInteractionsDescription.HumanoidInteraction>().Successful.RandomElement<CutsceneSetup>();
                            cutsceneSetup2 = CutsceneInteractions.FaceToFaceHumanoidInteractions.RandomElement<CutsceneInteractionsDescription.HumanoidInteraction>().Failed.RandomElement<CutsceneSetup>();
                            cutsceneSetup3 = CutsceneInteractions.FaceToFaceStunHumanoidInteractions.RandomElement<CutsceneInteractionsDescription.HumanoidInteraction>().Successful.RandomElement<CutsceneSetup>();
                            cutsceneSetup4 = CutsceneInteractions.FaceToFaceStunHumanoidInteractions.RandomElement<CutsceneInteractionsDescription.HumanoidInteraction>().Failed.RandomElement<CutsceneSetup>();
                        }
                        else
                        {
                            cutsceneSetup = CutsceneInteractions.HumanoidInteractions.RandomElement<CutsceneInteractionsDescription.HumanoidInteraction>().Successful.RandomElement<CutsceneSetup>();
                            cutsceneSetup2 = CutsceneInteractions.HumanoidInteractions.RandomElement<CutsceneInteractionsDescription.HumanoidInteraction>().Failed.RandomElement<CutsceneSetup>();
                            cutsceneSetup3 = CutsceneInteractions.StunHumanoidInteractions.RandomElement<CutsceneInteractionsDescription.HumanoidInteraction>().Successful.RandomElement<CutsceneSetup>();
                            cutsceneSetup4 = CutsceneInteractions.StunHumanoidInteractions.RandomElement<CutsceneInteractionsDescription.HumanoidInteraction>().Failed.RandomElement<CutsceneSetup>();
                        }
                    }
                    // A kill target exists only when a kill cutscene was found.
                    TrackedKillTarget = ((cutsceneSetup == null) ? null : y);
                }
                // A humanoid in a lying activity is a kill target even without a cutscene, with
                // its detect value forced to 0.
                if (TrackedKillTarget == null && component6 != null && component6.AINavMeshHumanoid != null && LyingHumanoidActivityIds.Has(component6.AINavMeshHumanoid.locomotion.currentActivityType))
                {
                    TrackedKillTarget = component6.cachedTransform;
                    TrackedKillOrStunDetectValue = 0f;
                }
                // TrackedKillTarget is non-null here only when component6 was found, so its AI is
                // available. An already stunned target is not offered as a stun target.
                if (TrackedKillTarget != null && component6.AINavMeshHumanoid.State != AINavMeshHumanoid.EState.Stunned)
                {
                    TrackedStunTarget = TrackedKillTarget;
                }
                if (stun && TrackedStunTarget != null && cutsceneSetup3 != null)
                {
                    Entity.StatusVariable statusVariable = this.entity.Status.Find("Interrogation Start Health");
                    // Stunning needs the detect value below 0.99, or the target's health
                    // percentage at or below the player's "Interrogation Start Health" status
                    // base. A target already in or playing a cutscene is skipped.
                    if (TrackedKillOrStunDetectValue < 0.99f || (statusVariable != null && component6.Health.GetPercentage() <= statusVariable.Base))
                    {
                        CutsceneSetup.ICutsceneActor cutsceneActor = component6.GetComponent<CutsceneSetup.ICutsceneActor>();
                        if (cutsceneActor == null || (!cutsceneActor.InCutscene && !cutsceneActor.PlayingCutscene))
                        {
                            StartCoroutine(Interrogate(component6.AINavMeshHumanoid, longLasting, cutsceneSetup3, cutsceneSetup4, 0, new Animator[]
                            {
                                cachedAnimator,
                                animator
                            }));
                        }
                    }
                }
                // With a kill cutscene, a long-detected target gets an ordinary melee attack
                // instead. Otherwise the target hides or drops its weapon and the kill cutscene
                // plays on both animators. Without a cutscene, melee is always an ordinary attack.
                if (melee && TrackedMeleeTarget != null)
                {
                    if (cutsceneSetup != null)
                    {
                        CutsceneSetup.ICutsceneActor cutsceneActor2 = component6.GetComponent<CutsceneSetup.ICutsceneActor>();
                        if (cutsceneActor2 == null || (!cutsceneActor2.InCutscene && !cutsceneActor2.PlayingCutscene))
                        {
                            if (longLasting)
                            {
                                StartCoroutine(MeleeAttack(y, vector4, vector5, false));
                            }
                            else
                            {
                                if (component6.AINavMeshHumanoid != null && component6.AINavMeshHumanoid.characterWeaponController != null)
                                {
                                    component6.AINavMeshHumanoid.characterWeaponController.HideOrDropActiveItem(true);
                                }
                                StartCoroutine(PlayCutscene(cutsceneSetup, 0, new Animator[]
                                {
                                    cachedAnimator,
                                    animator
                                }));
                            }
                        }
                    }
                    else
                    {
                        StartCoroutine(MeleeAttack(y, vector4, vector5, false));
                    }
                }
            }
        }
        // Opening the item selector closes the auto-closable dialogs from the top of the stack down,
        // stopping at the first one that cannot be closed.
        if (PlayerInputManager.Instance.ShowItemSelector)
        {
            BaseDialogBox.RemoveAllEmptyDialogs();
            while (BaseDialogBox.AllDialogs.Count > 0)
            {
                BaseDialogBox baseDialogBox = BaseDialogBox.AllDialogs[BaseDialogBox.AllDialogs.Count - 1];
                if (baseDialogBox != null && baseDialogBox.CanBeAutoClosed())
                {
                    baseDialogBox.Close();
                }
                else
                {
                    break;
                }
            }
        }
        // Interact priority: the topmost auto-closable dialog is closed first. Failing that, a
        // usable active item is used. Only then does the world-interaction chain run.
        if (PlayerInputManager.Instance.Interact)
        {
            BaseDialogBox.RemoveAllEmptyDialogs();
            if (BaseDialogBox.AllDialogs.Count > 0)
            {
                BaseDialogBox baseDialogBox2 = BaseDialogBox.AllDialogs[BaseDialogBox.AllDialogs.Count - 1];
                if (baseDialogBox2 != null && baseDialogBox2.CanBeAutoClosed())
                {
                    baseDialogBox2.Close();
                }
            }
            else if (entity.ActiveItem != null && entity.ActiveItem.CanBeUsed)
            {
                entity.ActiveItem.Use(entity, characterWeaponController.Aiming);
            }
            else
            {
                ItemBase itemBase3 = null;
                ItemContainer itemContainer2 = null;
                ItemSource itemSource2 = null;
                PersistentDeadBody persistentDeadBody2 = null;
                WagonControllerEx wagonControllerEx2 = null;
                IdlePointOfInterest idlePointOfInterest2 = null;
                ConditionSwitchablePoint conditionSwitchablePoint2 = null;
                AnimalController animalController5 = null;
                // Components are re-queried from LookingAt here without the earlier filters. Only
                // the enabled checks and the order of the else-if chain below decide what happens.
                if (LookingAt != null)
                {
                    animalController5 = LookingAt.GetComponent<AnimalController>();
                    itemBase3 = LookingAt.GetComponent<ItemBase>();
                    itemContainer2 = LookingAt.GetComponentInParent<ItemContainer>();
                    itemSource2 = LookingAt.GetComponentInParent<ItemSource>();
                    persistentDeadBody2 = LookingAt.GetComponentInParent<PersistentDeadBody>();
                    wagonControllerEx2 = LookingAt.GetComponentInParent<WagonControllerEx>();
                    // A wagon is kept only if its nearest mount trigger is within CheckDistance.
                    // It then clears the container so the wagon, later in the chain, can be
                    // reached.
                    if (wagonControllerEx2 != null && wagonControllerEx2.CanInteract())
                    {
                        WagonMountTriggers nearestMountTrigger = wagonControllerEx2.GetNearestMountTrigger(cachedTransform.position);
                        Vector3 vector7 = nearestMountTrigger.cachedTransform.position - cachedTransform.position;
                        if (vector7.magnitude > CheckDistance)
                        {
                            wagonControllerEx2 = null;
                        }
                        else
                        {
                            itemContainer2 = null;
                        }
                    }
                    idlePointOfInterest2 = LookingAt.GetComponentInParent<IdlePointOfInterest>();
                    conditionSwitchablePoint2 = LookingAt.GetComponentInParent<ConditionSwitchablePoint>();
                }
                // Chain order sets precedence: item, then container (not on an animal), source,
                // dead body, wagon, point of interest and switchable point. An item is picked up
                // if allowed, otherwise used.
                if (itemBase3 != null && itemBase3.enabled)
                {
                    if (itemBase3.CanBePickedUp)
                    {
                        StartCoroutine(PickUpItem(itemBase3, true));
                    }
                    else if (itemBase3.CanBeUsed)
                    {
                        StartCoroutine(UseItem(itemBase3));
                    }
                }
                else if (animalController5 == null && itemContainer2 != null && itemContainer2.enabled)
                {
                    StartCoroutine(ShowItemContainerDialog(itemContainer2, string.Empty));
                }
                else if (itemSource2 != null && itemSource2.enabled)
                {
                    StartCoroutine(PickUpItemSource(itemSource2));
                }
                else if (persistentDeadBody2 != null && persistentDeadBody2.enabled)
                {
                    StartCoroutine(ShowDeadBodyDialog(persistentDeadBody2));
                }
                else if (wagonControllerEx2 != null)
                {
                    StartCoroutine(MountWagon(wagonControllerEx2));
                }
                else if (idlePointOfInterest2 != null)
                {
                    StartCoroutine(InteractWithIdlePointOfInterest(idlePointOfInterest2));
                }
                else if (conditionSwitchablePoint2 != null)
                {
                    StartCoroutine(InteractWithConditionSwitchablePoint(conditionSwitchablePoint2));
                }
            }
        }
        // Hold actions need a look target and no interaction in progress.
        if (!interacting && LookingAt != null)
        {
            if (PlayerInputManager.Instance.InteractHold || PlayerInputManager.Instance.DragBodyHold)
            {
                RestPoint componentInParent4 = LookingAt.GetComponentInParent<RestPoint>();
                if (componentInParent4 != null)
                {
                    bool isDiscovered = true;
                    // The first hold on an undiscovered save point only marks it discovered.
                    // Resting and saving with DefaultSaveName happen on a later hold, with
                    // DragBodyHold passed as modifyWorld.
                    if (componentInParent4 is WorldSavePoint)
                    {
                        WorldSavePoint worldSavePoint = componentInParent4 as WorldSavePoint;
                        isDiscovered = worldSavePoint.IsDiscovered;
                        if (!worldSavePoint.IsDiscovered)
                        {
                            worldSavePoint.IsDiscovered = true;
                            worldSavePoint.UpdateDiscoveredStatus();
                        }
                    }
                    if (isDiscovered)
                    {
                        string saveName = DefaultSaveName;
                        bool modifyWorld = PlayerInputManager.Instance.DragBodyHold;
                        StartCoroutine(RestAndSave(saveName, null, modifyWorld, null));
                    }
                }
                if (PlayerInputManager.Instance.InteractHold)
                {
                    Door componentInParent5 = LookingAt.GetComponentInParent<Door>();
                    if (componentInParent5 != null)
                    {
                        StartCoroutine(OpenCloseDoor(componentInParent5));
                    }
                }
                if (PlayerInputManager.Instance.DragBodyHold)
                {
                    // DragBodyHold disassembles a wagon. It also adds a captured, non-hostile
                    // humanoid to the squads, but only when both squad delegates exist and
                    // CanAddToSquads allows it.
                    WagonControllerEx component8 = LookingAt.GetComponent<WagonControllerEx>();
                    if (component8 != null)
                    {
                        StartCoroutine(component8.Disassemble());
                    }
                    Entity component9 = LookingAt.GetComponent<Entity>();
                    if (component9 != null && !entity.Faction.EnemyFactions.Has(component9.Faction) && component9.AINavMeshHumanoid != null && component9.AINavMeshHumanoid.State == AINavMeshHumanoid.EState.Captured && FeaturesTribeControl.SquadController.CanAddToSquads != null && FeaturesTribeControl.SquadController.CanAddToSquads() && FeaturesTribeControl.SquadController.AddToSquads != null)
                    {
                        FeaturesTribeControl.SquadController.AddToSquads(component9);
                    }
                    AnimalController component10 = LookingAt.GetComponent<AnimalController>();
                    if (component10 != null)
                    {
                        // On the personal horse, the hold heals it if knocked and otherwise opens
                        // its bag. Other animals open paint only when no personal horse exists.
                        PersonalHorse personalHorse2 = component10 as PersonalHorse;
                        if (personalHorse2 != null)
                        {
                            if (personalHorse2.GetIsKnocked())
                            {
                                personalHorse2.HealKnocked();
                            }
                            else
                            {
                                ItemContainer component11 = LookingAt.GetComponent<ItemContainer>();
                                if (component11 != null)
                                {
                                    CallHorseAbilityUsed = false;
                                    StartCoroutine(ShowHorseBag(component11));
                                }
                            }
                        }
                        else if (PersonalHorse.Instance == null)
                        {
                            StartCoroutine(ShowHorsePaint(component10));
                        }
                    }
                }
            }
        }
        // Dragging starts only after the cooldown reaches zero. The cooldown keeps falling every
        // frame, even below zero, so it must be set positive again elsewhere.
        if (NearestDraggableBody != null && !characterMovementController.Dragging && dragCooldown <= 0f && PlayerInputManager.Instance.DragBodyHold)
        {
            StartCoroutine(DragDraggableBody(NearestDraggableBody));
        }
        dragCooldown -= Time.deltaTime;
        if (NearestInteractableObject != null && !interacting && PlayerInputManager.Instance.Interact)
        {
            InteractableObject interact = NearestInteractableObject;
            InteractWith(interact);
        }
        // Aim is granted only when not reloading and not sneaking on foot or horse. This is the
        // only place in the method that sets Aiming back to true.
        if (PlayerInputManager.Instance.Aim && !characterWeaponController.Reloading() && !PlayerInputManager.Instance.IsSneaking() && !GetIsHorseSneaking())
        {
            characterWeaponController.Aiming = true;
        }
        if (PlayerInputManager.Instance.Fire || PlayerInputManager.Instance.FireHold)
        {
            // Firing needs aiming, no item selector, CanAttack, weapon hands state below 0.1 and
            // an active item. A held fire needs CanBeUsedHold; a single press needs a WeaponItem.
            if (characterWeaponController.Aiming && !PlayerInputManager.Instance.ShowItemSelector && characterWeaponController.CanAttack() && characterWeaponController.Locomotion.WeaponHandsState < 0.1f && entity.ActiveItem != null && ((PlayerInputManager.Instance.FireHold && entity.ActiveItem.CanBeUsedHold) || (PlayerInputManager.Instance.Fire && entity.ActiveItem is WeaponItem)))
            {
                bool flag17 = true;
                RangedWeaponItem rangedWeaponItem = entity.ActiveItem as RangedWeaponItem;
                if (rangedWeaponItem != null)
                {
                    // A ranged weapon of Broken grade never fires. An empty magazine or a random
                    // roll under JamChance also blocks the shot and is logged as a jam, with an
                    // empty sound played for the weapon type when its index is within
                    // EmptyWeaponSound.
                    if (rangedWeaponItem.Description.Grade == RangedWeaponItem.WeaponDescription.EWeaponGrade.Broken)
                    {
                        flag17 = false;
                    }
                    if (rangedWeaponItem.Description.CurrentBullets == 0 || UnityEngine.Random.value < rangedWeaponItem.Description.JamChance)
                    {
                        flag17 = false;
                        Statistics.Add("player:WeaponJammed", cachedTransform.position, rangedWeaponItem.Name, 0, new string[] { rangedWeaponItem.Description.Grade.ToString() });
                        int weaponType = (int)rangedWeaponItem.WeaponType;
                        if (weaponType >= 0 && weaponType < EmptyWeaponSound.Length)
                        {
                            GameObject gameObject3 = EmptyWeaponSound[weaponType];
                            if (gameObject3 != null)
                            {
                                gameObject3.SetActive(true);
                            }
                        }
                    }
                }
                bool flag18 = false;
                if (flag17)
                {
                    // Loaded rounds are read before Use, so wear applies only to shots fired with
                    // a round in the weapon.
                    flag18 = (rangedWeaponItem != null && rangedWeaponItem.Description.CurrentBullets > 0);
                    entity.ActiveItem.Use(entity, characterWeaponController.Aiming);
                }
                if (rangedWeaponItem != null)
                {
                    if (flag18)
                    {
                        // -1 means the free-use count has not been rolled yet; it is rolled from
                        // the range on the first shot. For example, a roll of 5 counts down to 0
                        // on the fifth shot, and from that shot on each shot risks BreakChance,
                        // provided a lower-grade weapon exists.
                        if (rangedWeaponItem.Description.BreakFreeUses == -1)
                        {
                            rangedWeaponItem.Description.BreakFreeUses = rangedWeaponItem.Description.BreakFreeUsesRange.RandomValue();
                        }
                        if (rangedWeaponItem.Description.BreakFreeUses > 0)
                        {
                            rangedWeaponItem.Description.BreakFreeUses--;
                        }
                        if (rangedWeaponItem.Description.LowerGradeWeapon != null && rangedWeaponItem.Description.BreakFreeUses <= 0 && UnityEngine.Random.value < rangedWeaponItem.Description.BreakChance)
                        {
                            // Low-quality weapons report breaking; other grades report degrading.
                            // Both become the lower-grade weapon.
                            int currentBullets = rangedWeaponItem.Description.CurrentBullets;
                            if (rangedWeaponItem.Description.Grade == RangedWeaponItem.WeaponDescription.EWeaponGrade.LowQuality)
                            {
                                Statistics.Add("player:WeaponBroke", cachedTransform.position, rangedWeaponItem.Name, 0, new string[] { rangedWeaponItem.Description.Grade.ToString() });
                                InformationalScreen.Instance.AddMessage("$PlayerActions_HasBroke".Localize(new object[] { rangedWeaponItem.Name }), InformationalScreen_InGame.EMessageSize.Center, 3f, 0.5f, false);
                            }
                            else
                            {
                                Statistics.Add("player:WeaponDegraded", cachedTransform.position, rangedWeaponItem.Name, 0, new string[] { rangedWeaponItem.Description.Grade.ToString() });
                                InformationalScreen.Instance.AddMessage("$PlayerActions_HasDegraded".Localize(new object[] { rangedWeaponItem.Name }), InformationalScreen_InGame.EMessageSize.Center, 3f, 0.5f, false);
                            }
                            // The replacement is created under the same parent, marked owned,
                            // keeps the loaded round count and becomes the active item. The old
                            // weapon is hidden, detached and destroyed after 10 seconds.
                            RangedWeaponItem rangedWeaponItem2 = UnityEngine.Object.Instantiate<RangedWeaponItem>(rangedWeaponItem.Description.LowerGradeWeapon, rangedWeaponItem.cachedTransform.parent);
                            rangedWeaponItem2.MarkAsOwned();
                            rangedWeaponItem2.Description.CurrentBullets = currentBullets;
                            entity.ActiveItem = rangedWeaponItem2;
                            rangedWeaponItem.Destroy(10f);
                            rangedWeaponItem.gameObject.SetActive(false);
                            rangedWeaponItem.cachedTransform.parent = null;
                        }
                    }
                }
            }
        }
        // An empty bow reloads automatically when reserve ammo exists and no reload is already
        // running.
        if (entity.ActiveItem != null && entity.ActiveItem is BowItem)
        {
            BowItem bowItem = entity.ActiveItem as BowItem;
            if (bowItem != null && bowItem.Description.CurrentBullets == 0 && characterWeaponController.TotalAmmo(bowItem.Description.AmmoType) > 0 && !characterWeaponController.Reloading())
            {
                StartCoroutine(Reload());
            }
        }
        // Abilities fire only on foot, not aiming or interacting, with no features menu or item
        // exchange dialog open.
        if (!interacting && !characterWeaponController.Aiming && !characterWeaponController.Mounted && !characterWeaponController.MountedWagon && !MenuFeatures.Active && ItemExchangeDialogBox.ActiveExchangeDialogs == 0 && PlayerInputManager.Instance.AbilityPress)
        {
            UseAbility(ActiveAbilitySlot);
        }
        // The ability wheel needs at least one known ability, no free camera, no interaction and
        // no features menu.
        bool flag19 = entity.KnownAbilities.Count > 0 && !CharacterCamera.Instance.InFreeCamera && !interacting && !MenuFeatures.Active;
        if (flag19)
        {
            if (PlayerInputManager.Instance.AbilitySlot.HoldBinding && SelectionWheelHandler.ActiveSelectionWheel == null)
            {
                ShowAbilitySelectionWheel();
            }
            // The switch binding closes any open wheel and restores LastActiveAbilitySlot as the
            // active slot.
            if (PlayerInputManager.Instance.AbilitySlot.SwitchBinding)
            {
                if (SelectionWheelHandler.ActiveSelectionWheel != null)
                {
                    SelectionWheelHandler.ActiveSelectionWheel.Close();
                }
                ActiveAbilitySlot = LastActiveAbilitySlot;
            }
        }
        // The usable-item wheel opens only with empty hands, under the same camera, interaction
        // and menu conditions.
        bool flag20 = this.entity.ActiveItem == null && !CharacterCamera.Instance.InFreeCamera && !interacting && !MenuFeatures.Active;
        if (flag20)
        {
            if (PlayerInputManager.Instance.UseItemSlot.HoldBinding && SelectionWheelHandler.ActiveSelectionWheel == null)
            {
                ShowUsableItemSelector();
            }
            if (PlayerInputManager.Instance.UseItemSlot.SwitchBinding && SelectionWheelHandler.ActiveSelectionWheel != null)
            {
                SelectionWheelHandler.ActiveSelectionWheel.Close();
            }
        }
        bool flag21 = !interacting && !MenuFeatures.Active;
        if (flag21)
        {
            CheckWeaponBinding(PlayerInputManager.Instance.WeaponSlot, ItemBase.EItemSlot.Bow);
        }
        // The dragged body is moved to the drag target each frame with MovePosition.
        if (draggingBody != null && draggingTarget != null)
        {
            draggingBody.MovePosition(draggingTarget.position);
        }
        // The first N visuals are shown, where N is the total ammo across the visualization's
        // types. For example, 3 rounds with 5 visuals shows the first three and hides the last
        // two.
        for (int num31 = 0; num31 < AmmoVisualizations.Length; num31++)
        {
            PlayerActions.AmmoVisualization ammoVisualization = AmmoVisualizations[num31];
            int num32 = 0;
            for (int num33 = 0; num33 < ammoVisualization.AmmoTypes.Length; num33++)
            {
                num32 += characterWeaponController.TotalAmmo(ammoVisualization.AmmoTypes[num33]);
            }
            for (int num34 = 0; num34 < ammoVisualization.Visuals.Length; num34++)
            {
                ammoVisualization.Visuals[num34].gameObject.SetActive(num34 < num32);
            }
        }
        // A slot's colliders are enabled only when the spare attach point on the same transform
        // holds an item. If no attach point matches, they stay disabled.
        for (int num35 = 0; num35 < SlotsToDynamicBone.Length; num35++)
        {
            bool flag22 = false;
            PlayerActions.SlotToDynamicBone slotToDynamicBone = SlotsToDynamicBone[num35];
            for (int num36 = 0; num36 < entity.SpareAttachPoints.Length; num36++)
            {
                if (entity.SpareAttachPoints[num36].Point == slotToDynamicBone.Transform)
                {
                    flag22 = (entity.SpareAttachPoints[num36].Item != null);
                    break;
                }
            }
            for (int num37 = 0; num37 < slotToDynamicBone.Colliders.Length; num37++)
            {
                slotToDynamicBone.Colliders[num37].enabled = flag22;
            }
        }
        // The totem prompt needs the tutorial done, no totem animal set, no interaction, a time
        // scale between 0.99 and 1.01 and no dialogs open. At least one world group must also
        // belong to the player's faction.
        if (WorldState.Instance.InitialTutorialCompleted && string.IsNullOrEmpty(WorldState.Instance.TotemAnimal) && !interacting && TimeManager.Instance.CurrentTimeScale > 0.99f && TimeManager.Instance.CurrentTimeScale < 1.01f && BaseDialogBox.AllDialogs.Count == 0)
        {
            bool flag23 = false;
            for (int num38 = 0; num38 < WorldGroup.AllGroups.Count; num38++)
            {
                WorldGroup worldGroup2 = WorldGroup.AllGroups[num38];
                if (worldGroup2.Faction == entity.Faction)
                {
                    flag23 = true;
                    break;
                }
            }
            if (flag23)
            {
                TotemAnimalSelector.Show();
            }
        }
        // Grounder IK is off during interactions, cutscenes and riding. It is assigned only when
        // its state changes.
        bool flag24 = true;
        if (inInteraction || InCutscene || characterWeaponController.Mounted || characterWeaponController.MountedWagon)
        {
            flag24 = false;
        }
        if (grounderIk.enabled != flag24)
        {
            grounderIk.enabled = flag24;
        }
        // A pending blood hit spawns two flesh hit objects, facing forward and backward. The field
        // is then cleared so each request spawns once.
        if (spawnBloodHitAt != null)
        {
            BulletHandler.instance.CreateHitObjectAt(spawnBloodHitAt.position, spawnBloodHitAt.forward, EnvironmentVariables.Instance.FleshMaterial);
            BulletHandler.instance.CreateHitObjectAt(spawnBloodHitAt.position, -spawnBloodHitAt.forward, EnvironmentVariables.Instance.FleshMaterial);
            spawnBloodHitAt = null;
        }
    }
	#endregion
}
