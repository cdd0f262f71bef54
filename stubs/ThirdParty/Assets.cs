// Stand-ins for third-party Unity assets the game's scripts name: Odin Inspector (Sirenix), Roslyn C#
// (RoslynCSharp), I2 Localization, Final IK (RootMotion.FinalIK), A* Pathfinding, BNG,
// UnityFx.Outline, Unity.Linq, UIWidgets, LoopScrollRect and TheasTools.
// Called members only; plain code written from the callers, not the vendors' code.
using System;
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public class ButtonAttribute : Attribute { public ButtonAttribute(string name = null) { } }
}
namespace Sirenix.Serialization { public class OdinSerializeAttribute : Attribute { } }
namespace RoslynCSharp { public class ScriptDomain { } }
namespace RoslynCSharp.Compiler { public class CompilationResult { } }
namespace I2.Loc { public static class LocalizationManager { public static string CurrentLanguage = "English"; } }
namespace Pathfinding { public class Seeker : MonoBehaviour { } }
namespace BNG { public class Grabbable : MonoBehaviour { } }
namespace UnityFx.Outline { public class OutlineEffect : MonoBehaviour { } }
namespace Unity.Linq { public static class GameObjectExtensions { } }
namespace TheasTools { public static class Tools { } }
namespace TheasTools.NPC { public class NPC : MonoBehaviour { } }

namespace RootMotion.FinalIK
{
    public class IKSolverGrounderBiped { public float heightOffset; }
    public class GrounderBipedIK : MonoBehaviour { public IKSolverGrounderBiped solver = new IKSolverGrounderBiped(); }
}

namespace UIWidgets
{
    [Serializable] public class Tab { public string Name; public GameObject TabObject; }
    public class Tabs : MonoBehaviour
    {
        public Tab[] TabObjects = new Tab[0];
        public string[] LocalizedNames;
        /// <summary>Button labels, from the localized names where given.</summary>
        public string[] ButtonNames = new string[0];
        public void UpdateButtonNames()
        {
            ButtonNames = new string[TabObjects.Length];
            for (int i = 0; i < TabObjects.Length; i++)
                ButtonNames[i] = LocalizedNames != null && i < LocalizedNames.Length ? LocalizedNames[i] : TabObjects[i].Name;
        }
    }
}

public class LoopScrollRect : MonoBehaviour { public int totalCount; public void RefillCells() { } }
