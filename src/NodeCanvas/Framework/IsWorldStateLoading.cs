/*
 * Condition task that passes while the global world-state loading flag is true.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace NodeCanvas.Framework
{
    [Category("Extensions")]
    [Description("A combination of line of sight and view angle check")]
    public class IsWorldStateLoading : ConditionTask
    {
        protected override bool OnCheck() {
            // The flag is read fresh on every check and nothing is cached.
            return global::WorldState.LoadingWorldState;
        }
    }
}
