/*
 * Manual save points join a static list on Awake and leave it on OnDestroy. CheckAllPoints loops
 * forever, every 32–63 frames destroying points older than their Lifetime in world hours, and
 * backs off during loading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class WorldSavePoint_Manual : WorldSavePoint {

    public static List<WorldSavePoint_Manual> AllManualWorldSavePoints = new List<WorldSavePoint_Manual>();

    public SettingsDescription Settings;

    [Serializable]
    public class SettingsDescription {
        [HideInInspector]
        public int kJsonIgnore = -1;

        public float Lifetime = 36f;
    }

    public float CreatedAt = -1f;

    public override void Awake() {
        base.Awake();

        AllManualWorldSavePoints.Add(this);

        // Only a non-positive CreatedAt is stamped with the current hour, so a positive value set
        // before Awake survives.
        if (CreatedAt <= 0f) {
            CreatedAt = TimeManager.Instance.CurrentWorldHour;
        }
    }

    void OnDestroy() {
        AllManualWorldSavePoints.Remove(this);
    }

    public static IEnumerator CheckAllPoints() {
        while (true) {
            yield return YieldExtensions.WaitForFrames(UnityEngine.Random.Range(32, 64));

            if (WorldState.LoadingWorldState) {
                yield return YieldExtensions.WaitForFrames(UnityEngine.Random.Range(32, 64));
                continue;
            }

            for (int i = 0; i < AllManualWorldSavePoints.Count; i++) {

                if (WorldState.LoadingWorldState || LoadingScreen.IsActive) {
                    yield return YieldExtensions.WaitForFrames(UnityEngine.Random.Range(32, 64));
                    break;
                }


                WorldSavePoint_Manual p = AllManualWorldSavePoints[i];


                float currentHour = TimeManager.Instance.CurrentWorldHour;
                float delta = currentHour - p.CreatedAt;
                // With CreatedAt 10 and Lifetime 36, the point goes once the world hour exceeds
                // 46.
                if (delta > p.Settings.Lifetime) {
                    UnityEngine.Object.Destroy(p.gameObject);
                    // Destroy lands after this frame, and OnDestroy then shifts later entries
                    // down, so i-- revisits this index after the wait.
                    i--;

                    yield return YieldExtensions.WaitForFrames(UnityEngine.Random.Range(32, 64));
                }

            }
        }
    }

}
