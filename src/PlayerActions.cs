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
        bool insideGroup = false;
        WorldGroup worldGroup = WorldGroup.WorldGroup_FindNearest(null, cachedTransform.position, true, 0, entity.Faction);
        if (worldGroup != null)
        {
            if (worldGroup.ContainsPoint(cachedTransform.position, 1f))
            {
                insideGroup = true;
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
                        InformationalScreen.Instance.AddMessage("$PlayerActions_EnteringArea".Localize(worldGroup.name), InformationalScreen_InGame.EMessageSize.CenterUp, 5f, 0.5f, false);
                    }
                    lastEnteredGroupName = worldGroup.name;
                    // Records the entry position, plus the override's name when there is one and
                    // an empty string otherwise.
                    Statistics.Add("player:EnteredWorldGroup", cachedTransform.position, worldGroup.SettlementSetupOverride != null ? worldGroup.SettlementSetupOverride.name : string.Empty, 0, Array.Empty<string>());
                }
            }
        }
        if (!insideGroup && SettlementSnapshot.gameObject.activeSelf)
        {
            SettlementSnapshot.gameObject.SetActive(false);
        }
        // The sign of StaminaConsumption picks the multiplier: positive values scale by
        // staminaGain.Base and zero or negative by staminaLose.Base, then the result is applied
        // per second. For example, -2 with a lose base of 1.5 gives -3 per second, or -0.06 at
        // deltaTime 0.02.
        if (stamina != null)
        {
            float staminaChange = characterWeaponController.Locomotion.StaminaConsumption;
            if (staminaChange > 0f)
            {
                staminaChange *= staminaGain.Base;
            }
            else
            {
                staminaChange *= staminaLose.Base;
            }
            stamina.Current += staminaChange * Time.deltaTime;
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
            float itemsWeight = entity.CalculateItemsWeight();
            if (PlayerInputManager.Instance.JumpOrClimb && entity.MaxWeight >= itemsWeight && stamina.GetPercentage() >= 0.01f && stamina.Current > 5f)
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
            bool scanLookAt = !characterWeaponController.Mounted && !characterWeaponController.MountedWagon && characterWeaponController.CurrentAiming < 0.5f;
            bool flag3 = true;
            if (scanLookAt)
            {
                if (flag3)
                {
                    NearestInteractableObject = null;
                    NearestDraggableBody = null;
                    // The 0.1-radius sphere starts from the screen centre of the UI camera. Its
                    // origin is pushed forward by 0.11 plus 1.05 times the main camera's near
                    // clip, so with a near clip of 0.3 the cast begins 0.425 ahead and does not
                    // hit geometry behind the near plane.
                    float sphereRadius = 0.1f;
                    Ray ray = MainCameraAccessor.UICamera.ScreenPointToRay(new Vector3(Screen.width / 2, Screen.height / 2, 0f));
                    ray.origin += ray.direction * (sphereRadius * 1.1f + MainCameraAccessor.CameraMain.nearClipPlane * 1.05f);
                    bool lookHitFound = false;
                    RaycastHit lookHit = default(RaycastHit);
                    float lookHitDistance = float.MaxValue;
                    AINavMeshHumanoid hostileRider = null;
                    float hostileRiderDistance = float.MaxValue;
                    // Hits are written into the interactionHits buffer, so any hits beyond its
                    // length are dropped, and the cast reaches 16 units. SphereCastNonAlloc does
                    // not sort hits, which is why the loop keeps its own closest distance in lookHitDistance.
                    int hitCount = Physics.SphereCastNonAlloc(ray, sphereRadius, interactionHits, 16f, LookingAtMask);
                    for (int i = 0; i < hitCount; i++)
                    {
                        RaycastHit hit = interactionHits[i];
                        // Distance is measured from the player's centre, not the camera. A hit
                        // must be within CheckDistance and closer than the best so far to become
                        // the look target.
                        float distance = (hit.point - entity.Center).magnitude;
                        if (distance < CheckDistance && distance < lookHitDistance)
                        {
                            ItemBase item = hit.transform.GetComponent<ItemBase>();
                            // Items that already have an owner are skipped entirely. The continue
                            // also skips the hostile-rider checks below for that hit.
                            if (item != null && item.HasOwner())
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
                                if (Physics.Linecast(position, hit.point, out RaycastHit blocker, LookingAtMask))
                                {
                                    if (hit.transform == blocker.transform)
                                    {
                                        lookHitDistance = distance;
                                        lookHit = hit;
                                        lookHitFound = true;
                                        break;
                                    }
                                }
                                else
                                {
                                    lookHitDistance = distance;
                                    lookHit = hit;
                                    lookHitFound = true;
                                    break;
                                }
                            }
                        }
                        // Separately from the look target, this tracks the closest hostile rider
                        // among all hits, with its own distance in hostileRiderDistance and no CheckDistance
                        // limit. The rider is found either through a mounted animal's rider or as
                        // a mounted humanoid hit directly, and it feeds the unmount check.
                        AnimalController animal = hit.transform.GetComponent<AnimalController>();
                        if (animal != null && animal.MountedBy is CharacterWeaponController && distance < hostileRiderDistance)
                        {
                            CharacterWeaponController rider = animal.MountedBy as CharacterWeaponController;
                            if (rider != null && rider.entity != null && rider.entity.AINavMeshHumanoid != null && entity.Faction.EnemyFactions.Has(rider.entity.Faction))
                            {
                                hostileRiderDistance = distance;
                                hostileRider = rider.entity.AINavMeshHumanoid;
                            }
                        }
                        else
                        {
                            AINavMeshHumanoid humanoid = hit.transform.GetComponent<AINavMeshHumanoid>();
                            if (humanoid != null && humanoid.Entity != null && entity.Faction.EnemyFactions.Has(humanoid.Entity.Faction) && humanoid.characterWeaponController.Mounted && distance < hostileRiderDistance)
                            {
                                hostileRiderDistance = distance;
                                hostileRider = humanoid;
                            }
                        }
                    }
                    if (lookHitFound)
                    {
                        LookingAt = lookHit.transform.gameObject;
                        CharacterWeaponController character = LookingAt.GetComponent<CharacterWeaponController>();
                        // Slot order is fixed and the filters below index it: 0 item, 1 container,
                        // 2 source, 3 animal, 4 rest point, 5 dead body, 6 wagon, 7 door, 8 idle
                        // point of interest, 9 switchable point. Reordering the slots breaks every
                        // later index.
                        Component[] slots = new Component[]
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
                        AnimalReference animalReference = LookingAt.GetComponentInParent<AnimalReference>();
                        if (animalReference != null && animalReference.Parent != null)
                        {
                            slots[3] = animalReference.Parent;
                            LookingAt = animalReference.Parent.gameObject;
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
                        if (character != null)
                        {
                            if (character.Mounted || character.MountedWagon)
                            {
                                LookingAt = null;
                                character = null;
                            }
                            else
                            {
                                if (CheckNavmeshOrRaycast(cachedTransform.position, character.cachedTransform.position))
                                {
                                    LookingAt = null;
                                    character = null;
                                }
                            }
                        }
                        if (slots[0] is ItemBase && (slots[0] as ItemBase).HasOwner())
                        {
                            slots[0] = null;
                        }
                        // An enabled container suppresses the wagon and animal slots, so a
                        // container on a wagon or animal takes precedence. A disabled container is
                        // dropped and leaves those slots alone.
                        if (slots[1] is ItemContainer)
                        {
                            if (!(slots[1] as ItemContainer).enabled)
                            {
                                slots[1] = null;
                            }
                            else
                            {
                                slots[6] = null;
                                slots[3] = null;
                            }
                        }
                        if (slots[2] is ItemSource && !(slots[2] as ItemSource).enabled)
                        {
                            slots[2] = null;
                        }
                        if (slots[3] is AnimalController)
                        {
                            AnimalController animalController = slots[3] as AnimalController;
                            // An animal counts only when nobody rides it and its State is None.
                            if (animalController.MountedBy != null || animalController.State != AnimalController.EState.None)
                            {
                                slots[3] = null;
                            }
                        }
                        if (slots[4] is RestPoint)
                        {
                            // A rest point inside a group of another faction is dropped. One with
                            // no parent group stays.
                            WorldGroup restPointGroup = slots[4].GetComponentInParent<WorldGroup>();
                            if (restPointGroup != null && restPointGroup.Faction != entity.Faction)
                            {
                                slots[4] = null;
                            }
                        }
                        if (slots[5] is PersistentDeadBody)
                        {
                            PersistentDeadBody persistentDeadBody = slots[5] as PersistentDeadBody;
                            if (!persistentDeadBody.enabled || persistentDeadBody.AvailableItems.Count == 0)
                            {
                                slots[5] = null;
                            }
                        }
                        if (slots[6] is WagonControllerEx)
                        {
                            WagonControllerEx wagonControllerEx = slots[6] as WagonControllerEx;
                            // An enabled lock on a prisoner wagon becomes the interactable object,
                            // so Interact targets the lock. The wagon slot itself is left in
                            // place.
                            if (wagonControllerEx != null && wagonControllerEx.VisualWagonType == WagonControllerEx.EWagonType.Prisoners && wagonControllerEx.WagonLock != null && wagonControllerEx.WagonLock.enabled)
                            {
                                NearestInteractableObject = wagonControllerEx.WagonLock;
                            }
                        }
                        if (slots[7] is Door)
                        {
                            Door door = slots[7] as Door;
                            // A door counts only when the hit was on its Trigger transform, not on
                            // other parts of the door.
                            if (LookingAt.transform != door.Trigger)
                            {
                                slots[7] = null;
                            }
                        }
                        if (slots[8] is IdlePointOfInterest)
                        {
                            IdlePointOfInterest idlePointOfInterest = slots[8] as IdlePointOfInterest;
                            // A point of interest with no actions is dropped. Otherwise the player
                            // must be within the radius of at least one action's reference
                            // transform; squared values are compared, so a radius of 2 means a
                            // squared distance of 4 or less.
                            if (idlePointOfInterest.AvailableActions.Length == 0)
                            {
                                slots[8] = null;
                            }
                            else
                            {
                                bool inActionRadius = false;
                                for (int k = 0; k < idlePointOfInterest.AvailableActions.Length; k++)
                                {
                                    IdlePointOfInterest.AvailableActionDescription availableActionDescription = idlePointOfInterest.AvailableActions[k];
                                    if (availableActionDescription.ReferenceTransform != null)
                                    {
                                        float sqrMagnitude = (availableActionDescription.ReferenceTransform.position - cachedTransform.position).sqrMagnitude;
                                        if (sqrMagnitude <= availableActionDescription.ReferenceTransformRadius * availableActionDescription.ReferenceTransformRadius)
                                        {
                                            inActionRadius = true;
                                            break;
                                        }
                                    }
                                }
                                if (!inActionRadius)
                                {
                                    slots[8] = null;
                                }
                            }
                        }
                        if (slots[9] is ConditionSwitchablePoint)
                        {
                            ConditionSwitchablePoint conditionSwitchablePoint = slots[9] as ConditionSwitchablePoint;
                            // A switchable point needs to be Active and usable by the player, and
                            // the player must be within its ActivationRadius.
                            if (!conditionSwitchablePoint.Active || !conditionSwitchablePoint.CanBeUsedByPlayer || Vector3.Distance(conditionSwitchablePoint.cachedTransform.position, cachedTransform.position) > conditionSwitchablePoint.ActivationRadius)
                            {
                                slots[9] = null;
                            }
                        }
                        // LookingAt survives only if a character or at least one slot survived the
                        // filters.
                        bool anyTarget = character != null;
                        if (!anyTarget)
                        {
                            for (int l = 0; l < slots.Length; l++)
                            {
                                if (slots[l] != null)
                                {
                                    anyTarget = true;
                                    break;
                                }
                            }
                        }
                        // Otherwise it falls back to the first AI auto door in AllDoors whose
                        // AutoOpenRadius contains the player. This is the first one in list order,
                        // not the nearest.
                        if (!anyTarget)
                        {
                            LookingAt = null;
                            foreach (Door autoDoor in Door.AllDoors)
                            {
                                if (autoDoor.DoorType == Door.EDoorType.AiAutoDoor)
                                {
                                    float sqrDistance = (autoDoor.cachedTransform.position - cachedTransform.position).sqrMagnitude;
                                    if (sqrDistance <= autoDoor.AutoOpenRadius * autoDoor.AutoOpenRadius)
                                    {
                                        LookingAt = autoDoor.gameObject;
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
                    if (LookingAt == null && hostileRider != null && !characterWeaponController.Mounted && !characterWeaponController.MountedWagon && Vector3.Distance(hostileRider.cachedTransform.position, cachedTransform.position) <= CheckDistance * 1.5f)
                    {
                        Vector3 riderForward = hostileRider.cachedTransform.forward;
                        Vector3 toPlayer = (cachedTransform.position - hostileRider.cachedTransform.position).ToPlaneXZ();
                        if (Vector3.Dot(riderForward, toPlayer.normalized) < -0.3f)
                        {
                            TrackedUnmountTarget = hostileRider;
                        }
                    }
                }
            }
            bool enemyAware = false;
            // The player counts as enemy-aware if any hostile senses is gaining or has seen any
            // enemy, not only the player, or sits within 24 units of the player's centre (576 is
            // 24 squared).
            foreach (AIHumanoidSenses aihumanoidSenses in AIHumanoidSenses.AllSenses)
            {
                if (aihumanoidSenses.EnemyFactions.Has(entity.Faction) && (aihumanoidSenses.GainingEnemy != null || aihumanoidSenses.SeenEnemy != null || (aihumanoidSenses.cachedTransform.position - entity.Center).sqrMagnitude <= 576f))
                {
                    enemyAware = true;
                    break;
                }
            }
            characterMovementController.Locomotion.SetEnemyAware(enemyAware);
            // Finds the nearest landed projectile that can be picked up. With none found,
            // projectileDistance stays at float.MaxValue, whose square root of about 1.8e19 fails the
            // distance test before projectile is used.
            Projectile projectile = null;
            float projectileDistance = float.MaxValue;
            for (int i = 0; i < Projectile.AllProjectiles.Count; i++)
            {
                Projectile candidate = Projectile.AllProjectiles[i];
                if (candidate.CanBePickedUp && candidate.collided)
                {
                    float sqrDistance = (candidate.cachedTransform.position - entity.Center).sqrMagnitude;
                    if (sqrDistance < projectileDistance)
                    {
                        projectile = candidate;
                        projectileDistance = sqrDistance;
                    }
                }
            }
            projectileDistance = Mathf.Sqrt(projectileDistance);
            // Only one projectile is collected per frame, as a single round. It is destroyed
            // immediately, so the next frame finds the next nearest.
            if (projectileDistance <= CheckDistance && characterWeaponController.CanAddAmmo(projectile.AmmoType) > 0)
            {
                int amount = 1;
                characterWeaponController.AddAmmo(projectile.AmmoType, amount);
                InformationalScreen.Instance.AddSmallMessage("$PlayerActions_PickedUp".Localize(amount, projectile.AmmoType.Name), 2f, 0.5f, false);
                UnityEngine.Object.DestroyImmediate(projectile.gameObject);
            }
            // A container within CheckDistance, compared squared, is taken only if at least
            // one of its ammo types has room.
            for (int i = 0; i < AmmoContainer.AllAmmoContainers.Count; i++)
            {
                AmmoContainer ammoContainer = AmmoContainer.AllAmmoContainers[i];
                float sqrDistance = (ammoContainer.cachedTransform.position - entity.Center).sqrMagnitude;
                if (sqrDistance < CheckDistance * CheckDistance)
                {
                    bool hasRoom = false;
                    for (int j = 0; j < ammoContainer.Ammo.Length; j++)
                    {
                        if (characterWeaponController.CanAddAmmo(ammoContainer.Ammo[j].AmmoType) > 0)
                        {
                            hasRoom = true;
                            break;
                        }
                    }
                    if (hasRoom)
                    {
                        for (int j = 0; j < ammoContainer.Ammo.Length; j++)
                        {
                            // AddAmmo's return is treated as the amount that did not fit. For
                            // example, Amount 10 with 3 returned reports 7 picked up. A
                            // message is shown for every entry, even one that added nothing.
                            int pickedUp = ammoContainer.Ammo[j].Amount - characterWeaponController.AddAmmo(ammoContainer.Ammo[j].AmmoType, ammoContainer.Ammo[j].Amount);
                            InformationalScreen.Instance.AddSmallMessage("$PlayerActions_PickedUp".Localize(pickedUp, ammoContainer.Ammo[j].AmmoType.Name), 2f, 0.5f, false);
                        }
                        // The container is destroyed whole after its entries are processed.
                        UnityEngine.Object.Destroy(ammoContainer.gameObject);
                    }
                }
            }
            // Holstering: once HideWeaponAfter seconds have passed since the last aim, the
            // active item goes to the first spare attach point whose MaxItemSize equals the
            // item's size. If the player aimed recently with empty hands, the weapon is drawn
            // again from ActiveWeaponSlot.
            if (Time.time - lastAiming >= HideWeaponAfter)
            {
                if (entity.ActiveItem != null)
                {
                    for (int i = 0; i < entity.SpareAttachPoints.Length; i++)
                    {
                        if (entity.ActiveItem.Size == entity.SpareAttachPoints[i].MaxItemSize)
                        {
                            SwitchToSpareItem(i);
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
        // Holding Interact on a stunned humanoid starts a capture. LookingAt can point at a
        // character only if it passed the targeting filters this frame.
        if (PlayerInputManager.Instance.InteractHold)
        {
            Entity captive = null;
            if (LookingAt != null)
            {
                captive = LookingAt.GetComponent<Entity>();
            }
            if (captive != null && captive.AINavMeshHumanoid != null && captive.AINavMeshHumanoid.State == AINavMeshHumanoid.EState.Stunned)
            {
                StartCoroutine(CaptureHumanoid(captive.AINavMeshHumanoid));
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
            Entity lookedAtEntity = null;
            AnimalController lookedAtAnimal = null;
            if (LookingAt != null)
            {
                lookedAtEntity = LookingAt.GetComponent<Entity>();
                lookedAtAnimal = LookingAt.GetComponent<AnimalController>();
            }
            if (lookedAtEntity != null)
            {
                // A stunned humanoid carrying items opens the stunned dialog. A captured humanoid
                // that is not hostile is released instead.
                if (lookedAtEntity.AINavMeshHumanoid != null && lookedAtEntity.AINavMeshHumanoid.State == AINavMeshHumanoid.EState.Stunned && lookedAtEntity.hasAnyItem())
                {
                    StartCoroutine(ShowStunnedDialog(lookedAtEntity));
                }
                else if (!this.entity.Faction.EnemyFactions.Has(lookedAtEntity.Faction) && lookedAtEntity.AINavMeshHumanoid != null && lookedAtEntity.AINavMeshHumanoid.State == AINavMeshHumanoid.EState.Captured)
                {
                    StartCoroutine(ReleaseHumanoid(lookedAtEntity.AINavMeshHumanoid));
                }
            }
            else if (lookedAtAnimal != null && lookedAtAnimal.Mount.MountCutscenes != null && lookedAtAnimal.Mount.MountCutscenes.Length > 0)
            {
                PersonalHorse personalHorse = lookedAtAnimal as PersonalHorse;
                if (personalHorse != null)
                {
                    if (!personalHorse.GetIsKnocked())
                    {
                        CallHorseAbilityUsed = false;
                        StartCoroutine(Mount(lookedAtAnimal));
                    }
                }
                else
                {
                    StartCoroutine(Mount(lookedAtAnimal));
                }
            }
        }
        // Melee targeting runs only with empty hands and on foot.
        if (this.entity.ActiveItem == null && !characterWeaponController.Mounted && !characterWeaponController.MountedWagon)
        {
            // The attack direction defaults to the flattened camera forward. While the player
            // moves faster than 0.1, it becomes the camera rotation applied to the velocity.
            // attackPoint is the point 4 units ahead along that direction, and both are passed to
            // MeleeAttack.
            Vector3 attackDirection = MainCameraAccessor.CameraMainTransform.forward.ToPlaneXZ().normalized;
            if (characterMovementController.velocity.magnitude > 0.1f)
            {
                attackDirection = MainCameraAccessor.CameraMainTransform.rotation * characterMovementController.velocity;
            }
            Vector3 attackPoint = cachedTransform.position + attackDirection.ToPlaneXZ().normalized * 4f;
            Transform meleeTarget = null;
            if (LookingAt != null)
            {
                if (meleeTarget == null || (LookingAt.transform.position - cachedTransform.position).magnitude < Vector3.Distance(cachedTransform.position, meleeTarget.position))
                {
                    Entity targetEntity = LookingAt.GetComponent<Entity>();
                    AnimalController targetAnimal = LookingAt.GetComponent<AnimalController>();
                    bool reAim = false;
                    // When the looked-at entity or animal passes its cast check, the attack
                    // direction is re-aimed from the camera toward that target.
                    // isValidEntityTarget can still make an entity the target without that re-aim.
                    if (targetEntity != null && checkEntityCast(targetEntity))
                    {
                        meleeTarget = targetEntity.cachedTransform;
                        reAim = true;
                    }
                    if (targetAnimal != null && checkAnimalCast(targetAnimal))
                    {
                        meleeTarget = targetAnimal.cachedTransform;
                        reAim = true;
                    }
                    if (reAim)
                    {
                        attackDirection = (meleeTarget.position - MainCameraAccessor.CameraMainTransform.position).ToPlaneXZ().normalized;
                        attackPoint = cachedTransform.position + attackDirection.ToPlaneXZ().normalized * 4f;
                    }
                    if (targetEntity != null && isValidEntityTarget(targetEntity))
                    {
                        meleeTarget = targetEntity.cachedTransform;
                    }
                }
            }
            if (meleeTarget != null && Vector3.Distance(meleeTarget.position, cachedTransform.position) < CheckDistance)
            {
                TrackedMeleeTarget = meleeTarget;
                bool melee = PlayerInputManager.Instance.Melee;
                bool stun = PlayerInputManager.Instance.Stun;
                Entity meleeEntity = TrackedMeleeTarget.GetComponent<Entity>();
                bool longLasting = false;
                if (meleeEntity != null)
                {
                    // Detection time is the longer of EnemyAwareFor and, when the player is the
                    // seen enemy, SeenEnemyFor. Beyond EnemySafeKillStunTime it counts as
                    // long-lasting. With a safe time of 2, being aware for 0.5 gives a detect
                    // value of 0.25, and 3 gives 1 with longLasting true. A reacting target is
                    // raised to at least 0.1.
                    AIHumanoidSenses senses = meleeEntity.GetComponent<AIHumanoidSenses>();
                    if (senses != null)
                    {
                        float detectedFor = senses.EnemyAwareFor();
                        if (senses.ValidSeenEnemy() == entity)
                        {
                            float seenFor = senses.SeenEnemyFor();
                            if (seenFor > detectedFor)
                            {
                                detectedFor = seenFor;
                            }
                        }
                        longLasting = (detectedFor > EnemySafeKillStunTime);
                        TrackedKillOrStunDetectValue = Mathf.Clamp01(detectedFor / EnemySafeKillStunTime);
                        if (meleeEntity.AINavMeshHumanoid.locomotion.IsInReaction)
                        {
                            TrackedKillOrStunDetectValue = Mathf.Max(TrackedKillOrStunDetectValue, 0.1f);
                        }
                    }
                }
                CutsceneSetup killCutscene = null;
                CutsceneSetup killFailedCutscene = null;
                CutsceneSetup stunCutscene = null;
                CutsceneSetup stunFailedCutscene = null;
                Animator targetAnimator = null;
                // Cutscenes are chosen only when the target is the looked-at object, has AI, and
                // either stun is pressed or its State is None, and only for hostile factions.
                if (meleeEntity != null && meleeEntity.gameObject == LookingAt && meleeEntity.AINavMeshHumanoid != null && (stun || meleeEntity.AINavMeshHumanoid.State == AINavMeshHumanoid.EState.None))
                {
                    targetAnimator = meleeEntity.GetComponent<Animator>();
                    if (this.entity.Faction.EnemyFactions.Has(meleeEntity.Faction))
                    {
                        Vector3 targetForward = meleeEntity.cachedTransform.forward;
                        Vector3 toPlayer = (cachedTransform.position - meleeEntity.cachedTransform.position).normalized;
                        // A positive dot means the target faces the player, so face-to-face sets
                        // are used; otherwise the from-behind sets. Each of the four picks draws
                        // its own random interaction, so the success and failure cutscenes may
                        // come from different interactions.
                        if (Vector3.Dot(targetForward, toPlayer) > 0f)
                        {
                            killCutscene = CutsceneInteractions.FaceToFaceHumanoidInteractions.RandomElement().Successful.RandomElement();
                            killFailedCutscene = CutsceneInteractions.FaceToFaceHumanoidInteractions.RandomElement().Failed.RandomElement();
                            stunCutscene = CutsceneInteractions.FaceToFaceStunHumanoidInteractions.RandomElement().Successful.RandomElement();
                            stunFailedCutscene = CutsceneInteractions.FaceToFaceStunHumanoidInteractions.RandomElement().Failed.RandomElement();
                        }
                        else
                        {
                            killCutscene = CutsceneInteractions.HumanoidInteractions.RandomElement().Successful.RandomElement();
                            killFailedCutscene = CutsceneInteractions.HumanoidInteractions.RandomElement().Failed.RandomElement();
                            stunCutscene = CutsceneInteractions.StunHumanoidInteractions.RandomElement().Successful.RandomElement();
                            stunFailedCutscene = CutsceneInteractions.StunHumanoidInteractions.RandomElement().Failed.RandomElement();
                        }
                    }
                    // A kill target exists only when a kill cutscene was found.
                    TrackedKillTarget = ((killCutscene == null) ? null : meleeTarget);
                }
                // A humanoid in a lying activity is a kill target even without a cutscene, with
                // its detect value forced to 0.
                if (TrackedKillTarget == null && meleeEntity != null && meleeEntity.AINavMeshHumanoid != null && LyingHumanoidActivityIds.Has(meleeEntity.AINavMeshHumanoid.locomotion.currentActivityType))
                {
                    TrackedKillTarget = meleeEntity.cachedTransform;
                    TrackedKillOrStunDetectValue = 0f;
                }
                // TrackedKillTarget is non-null here only when meleeEntity was found, so its AI is
                // available. An already stunned target is not offered as a stun target.
                if (TrackedKillTarget != null && meleeEntity.AINavMeshHumanoid.State != AINavMeshHumanoid.EState.Stunned)
                {
                    TrackedStunTarget = TrackedKillTarget;
                }
                if (stun && TrackedStunTarget != null && stunCutscene != null)
                {
                    Entity.StatusVariable interrogationStartHealth = this.entity.Status.Find("Interrogation Start Health");
                    // Stunning needs the detect value below 0.99, or the target's health
                    // percentage at or below the player's "Interrogation Start Health" status
                    // base. A target already in or playing a cutscene is skipped.
                    if (TrackedKillOrStunDetectValue < 0.99f || (interrogationStartHealth != null && meleeEntity.Health.GetPercentage() <= interrogationStartHealth.Base))
                    {
                        CutsceneSetup.ICutsceneActor cutsceneActor = meleeEntity.GetComponent<CutsceneSetup.ICutsceneActor>();
                        if (cutsceneActor == null || (!cutsceneActor.InCutscene && !cutsceneActor.PlayingCutscene))
                        {
                            StartCoroutine(Interrogate(meleeEntity.AINavMeshHumanoid, longLasting, stunCutscene, stunFailedCutscene, 0, new Animator[]
                            {
                                cachedAnimator,
                                targetAnimator
                            }));
                        }
                    }
                }
                // With a kill cutscene, a long-detected target gets an ordinary melee attack
                // instead. Otherwise the target hides or drops its weapon and the kill cutscene
                // plays on both animators. Without a cutscene, melee is always an ordinary attack.
                if (melee && TrackedMeleeTarget != null)
                {
                    if (killCutscene != null)
                    {
                        CutsceneSetup.ICutsceneActor cutsceneActor2 = meleeEntity.GetComponent<CutsceneSetup.ICutsceneActor>();
                        if (cutsceneActor2 == null || (!cutsceneActor2.InCutscene && !cutsceneActor2.PlayingCutscene))
                        {
                            if (longLasting)
                            {
                                StartCoroutine(MeleeAttack(meleeTarget, attackDirection, attackPoint, false));
                            }
                            else
                            {
                                if (meleeEntity.AINavMeshHumanoid != null && meleeEntity.AINavMeshHumanoid.characterWeaponController != null)
                                {
                                    meleeEntity.AINavMeshHumanoid.characterWeaponController.HideOrDropActiveItem(true);
                                }
                                StartCoroutine(PlayCutscene(killCutscene, 0, new Animator[]
                                {
                                    cachedAnimator,
                                    targetAnimator
                                }));
                            }
                        }
                    }
                    else
                    {
                        StartCoroutine(MeleeAttack(meleeTarget, attackDirection, attackPoint, false));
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
                BaseDialogBox topDialog = BaseDialogBox.AllDialogs[BaseDialogBox.AllDialogs.Count - 1];
                if (topDialog != null && topDialog.CanBeAutoClosed())
                {
                    topDialog.Close();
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
                BaseDialogBox topDialog = BaseDialogBox.AllDialogs[BaseDialogBox.AllDialogs.Count - 1];
                if (topDialog != null && topDialog.CanBeAutoClosed())
                {
                    topDialog.Close();
                }
            }
            else if (entity.ActiveItem != null && entity.ActiveItem.CanBeUsed)
            {
                entity.ActiveItem.Use(entity, characterWeaponController.Aiming);
            }
            else
            {
                ItemBase item = null;
                ItemContainer container = null;
                ItemSource itemSource = null;
                PersistentDeadBody deadBody = null;
                WagonControllerEx wagon = null;
                IdlePointOfInterest pointOfInterest = null;
                ConditionSwitchablePoint switchablePoint = null;
                AnimalController animal = null;
                // Components are re-queried from LookingAt here without the earlier filters. Only
                // the enabled checks and the order of the else-if chain below decide what happens.
                if (LookingAt != null)
                {
                    animal = LookingAt.GetComponent<AnimalController>();
                    item = LookingAt.GetComponent<ItemBase>();
                    container = LookingAt.GetComponentInParent<ItemContainer>();
                    itemSource = LookingAt.GetComponentInParent<ItemSource>();
                    deadBody = LookingAt.GetComponentInParent<PersistentDeadBody>();
                    wagon = LookingAt.GetComponentInParent<WagonControllerEx>();
                    // A wagon is kept only if its nearest mount trigger is within CheckDistance.
                    // It then clears the container so the wagon, later in the chain, can be
                    // reached.
                    if (wagon != null && wagon.CanInteract())
                    {
                        WagonMountTriggers nearestMountTrigger = wagon.GetNearestMountTrigger(cachedTransform.position);
                        if ((nearestMountTrigger.cachedTransform.position - cachedTransform.position).magnitude > CheckDistance)
                        {
                            wagon = null;
                        }
                        else
                        {
                            container = null;
                        }
                    }
                    pointOfInterest = LookingAt.GetComponentInParent<IdlePointOfInterest>();
                    switchablePoint = LookingAt.GetComponentInParent<ConditionSwitchablePoint>();
                }
                // Chain order sets precedence: item, then container (not on an animal), source,
                // dead body, wagon, point of interest and switchable point. An item is picked up
                // if allowed, otherwise used.
                if (item != null && item.enabled)
                {
                    if (item.CanBePickedUp)
                    {
                        StartCoroutine(PickUpItem(item, true));
                    }
                    else if (item.CanBeUsed)
                    {
                        StartCoroutine(UseItem(item));
                    }
                }
                else if (animal == null && container != null && container.enabled)
                {
                    StartCoroutine(ShowItemContainerDialog(container, string.Empty));
                }
                else if (itemSource != null && itemSource.enabled)
                {
                    StartCoroutine(PickUpItemSource(itemSource));
                }
                else if (deadBody != null && deadBody.enabled)
                {
                    StartCoroutine(ShowDeadBodyDialog(deadBody));
                }
                else if (wagon != null)
                {
                    StartCoroutine(MountWagon(wagon));
                }
                else if (pointOfInterest != null)
                {
                    StartCoroutine(InteractWithIdlePointOfInterest(pointOfInterest));
                }
                else if (switchablePoint != null)
                {
                    StartCoroutine(InteractWithConditionSwitchablePoint(switchablePoint));
                }
            }
        }
        // Hold actions need a look target and no interaction in progress.
        if (!interacting && LookingAt != null)
        {
            if (PlayerInputManager.Instance.InteractHold || PlayerInputManager.Instance.DragBodyHold)
            {
                RestPoint restPoint = LookingAt.GetComponentInParent<RestPoint>();
                if (restPoint != null)
                {
                    bool isDiscovered = true;
                    // The first hold on an undiscovered save point only marks it discovered.
                    // Resting and saving with DefaultSaveName happen on a later hold, with
                    // DragBodyHold passed as modifyWorld.
                    if (restPoint is WorldSavePoint)
                    {
                        WorldSavePoint worldSavePoint = restPoint as WorldSavePoint;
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
                    Door door = LookingAt.GetComponentInParent<Door>();
                    if (door != null)
                    {
                        StartCoroutine(OpenCloseDoor(door));
                    }
                }
                if (PlayerInputManager.Instance.DragBodyHold)
                {
                    // DragBodyHold disassembles a wagon. It also adds a captured, non-hostile
                    // humanoid to the squads, but only when both squad delegates exist and
                    // CanAddToSquads allows it.
                    WagonControllerEx wagon = LookingAt.GetComponent<WagonControllerEx>();
                    if (wagon != null)
                    {
                        StartCoroutine(wagon.Disassemble());
                    }
                    Entity captive = LookingAt.GetComponent<Entity>();
                    if (captive != null && !entity.Faction.EnemyFactions.Has(captive.Faction) && captive.AINavMeshHumanoid != null && captive.AINavMeshHumanoid.State == AINavMeshHumanoid.EState.Captured && FeaturesTribeControl.SquadController.CanAddToSquads != null && FeaturesTribeControl.SquadController.CanAddToSquads() && FeaturesTribeControl.SquadController.AddToSquads != null)
                    {
                        FeaturesTribeControl.SquadController.AddToSquads(captive);
                    }
                    AnimalController animal = LookingAt.GetComponent<AnimalController>();
                    if (animal != null)
                    {
                        // On the personal horse, the hold heals it if knocked and otherwise opens
                        // its bag. Other animals open paint only when no personal horse exists.
                        PersonalHorse horse = animal as PersonalHorse;
                        if (horse != null)
                        {
                            if (horse.GetIsKnocked())
                            {
                                horse.HealKnocked();
                            }
                            else
                            {
                                ItemContainer bag = LookingAt.GetComponent<ItemContainer>();
                                if (bag != null)
                                {
                                    CallHorseAbilityUsed = false;
                                    StartCoroutine(ShowHorseBag(bag));
                                }
                            }
                        }
                        else if (PersonalHorse.Instance == null)
                        {
                            StartCoroutine(ShowHorsePaint(animal));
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
            InteractWith(NearestInteractableObject);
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
                bool canFire = true;
                RangedWeaponItem rangedWeaponItem = entity.ActiveItem as RangedWeaponItem;
                if (rangedWeaponItem != null)
                {
                    // A ranged weapon of Broken grade never fires. An empty magazine or a random
                    // roll under JamChance also blocks the shot and is logged as a jam, with an
                    // empty sound played for the weapon type when its index is within
                    // EmptyWeaponSound.
                    if (rangedWeaponItem.Description.Grade == RangedWeaponItem.WeaponDescription.EWeaponGrade.Broken)
                    {
                        canFire = false;
                    }
                    if (rangedWeaponItem.Description.CurrentBullets == 0 || UnityEngine.Random.value < rangedWeaponItem.Description.JamChance)
                    {
                        canFire = false;
                        Statistics.Add("player:WeaponJammed", cachedTransform.position, rangedWeaponItem.Name, 0, new string[] { rangedWeaponItem.Description.Grade.ToString() });
                        int weaponType = (int)rangedWeaponItem.WeaponType;
                        if (weaponType >= 0 && weaponType < EmptyWeaponSound.Length)
                        {
                            GameObject emptySound = EmptyWeaponSound[weaponType];
                            if (emptySound != null)
                            {
                                emptySound.SetActive(true);
                            }
                        }
                    }
                }
                bool roundFired = false;
                if (canFire)
                {
                    // Loaded rounds are read before Use, so wear applies only to shots fired with
                    // a round in the weapon.
                    roundFired = (rangedWeaponItem != null && rangedWeaponItem.Description.CurrentBullets > 0);
                    entity.ActiveItem.Use(entity, characterWeaponController.Aiming);
                }
                if (rangedWeaponItem != null)
                {
                    if (roundFired)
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
                                InformationalScreen.Instance.AddMessage("$PlayerActions_HasBroke".Localize(rangedWeaponItem.Name), InformationalScreen_InGame.EMessageSize.Center, 3f, 0.5f, false);
                            }
                            else
                            {
                                Statistics.Add("player:WeaponDegraded", cachedTransform.position, rangedWeaponItem.Name, 0, new string[] { rangedWeaponItem.Description.Grade.ToString() });
                                InformationalScreen.Instance.AddMessage("$PlayerActions_HasDegraded".Localize(rangedWeaponItem.Name), InformationalScreen_InGame.EMessageSize.Center, 3f, 0.5f, false);
                            }
                            // The replacement is created under the same parent, marked owned,
                            // keeps the loaded round count and becomes the active item. The old
                            // weapon is hidden, detached and destroyed after 10 seconds.
                            RangedWeaponItem lowerGradeWeapon = UnityEngine.Object.Instantiate(rangedWeaponItem.Description.LowerGradeWeapon, rangedWeaponItem.cachedTransform.parent);
                            lowerGradeWeapon.MarkAsOwned();
                            lowerGradeWeapon.Description.CurrentBullets = currentBullets;
                            entity.ActiveItem = lowerGradeWeapon;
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
        if (entity.KnownAbilities.Count > 0 && !CharacterCamera.Instance.InFreeCamera && !interacting && !MenuFeatures.Active)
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
        if (this.entity.ActiveItem == null && !CharacterCamera.Instance.InFreeCamera && !interacting && !MenuFeatures.Active)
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
        if (!interacting && !MenuFeatures.Active)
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
        for (int i = 0; i < AmmoVisualizations.Length; i++)
        {
            PlayerActions.AmmoVisualization ammoVisualization = AmmoVisualizations[i];
            int totalAmmo = 0;
            for (int j = 0; j < ammoVisualization.AmmoTypes.Length; j++)
            {
                totalAmmo += characterWeaponController.TotalAmmo(ammoVisualization.AmmoTypes[j]);
            }
            for (int j = 0; j < ammoVisualization.Visuals.Length; j++)
            {
                ammoVisualization.Visuals[j].gameObject.SetActive(j < totalAmmo);
            }
        }
        // A slot's colliders are enabled only when the spare attach point on the same transform
        // holds an item. If no attach point matches, they stay disabled.
        for (int i = 0; i < SlotsToDynamicBone.Length; i++)
        {
            bool hasItem = false;
            PlayerActions.SlotToDynamicBone slotToDynamicBone = SlotsToDynamicBone[i];
            for (int j = 0; j < entity.SpareAttachPoints.Length; j++)
            {
                if (entity.SpareAttachPoints[j].Point == slotToDynamicBone.Transform)
                {
                    hasItem = (entity.SpareAttachPoints[j].Item != null);
                    break;
                }
            }
            for (int j = 0; j < slotToDynamicBone.Colliders.Length; j++)
            {
                slotToDynamicBone.Colliders[j].enabled = hasItem;
            }
        }
        // The totem prompt needs the tutorial done, no totem animal set, no interaction, a time
        // scale between 0.99 and 1.01 and no dialogs open. At least one world group must also
        // belong to the player's faction.
        if (WorldState.Instance.InitialTutorialCompleted && string.IsNullOrEmpty(WorldState.Instance.TotemAnimal) && !interacting && TimeManager.Instance.CurrentTimeScale > 0.99f && TimeManager.Instance.CurrentTimeScale < 1.01f && BaseDialogBox.AllDialogs.Count == 0)
        {
            bool ownsGroup = false;
            for (int i = 0; i < WorldGroup.AllGroups.Count; i++)
            {
                WorldGroup group = WorldGroup.AllGroups[i];
                if (group.Faction == entity.Faction)
                {
                    ownsGroup = true;
                    break;
                }
            }
            if (ownsGroup)
            {
                TotemAnimalSelector.Show();
            }
        }
        // Grounder IK is off during interactions, cutscenes and riding. It is assigned only when
        // its state changes.
        bool grounderEnabled = true;
        if (inInteraction || InCutscene || characterWeaponController.Mounted || characterWeaponController.MountedWagon)
        {
            grounderEnabled = false;
        }
        if (grounderIk.enabled != grounderEnabled)
        {
            grounderIk.enabled = grounderEnabled;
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
