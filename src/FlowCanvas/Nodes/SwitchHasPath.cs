/*
 * Flow control node with only an empty constructor, labeled in the editor as not for use.
 */
using ParadoxNotion;
using ParadoxNotion.Design;

namespace FlowCanvas.Nodes
{
    [Name("DO NOT USE NODE")]
    [Category("Extensions")]
    [Description("DO NOT USE")]
    public class SwitchHasPath : FlowControlNode {
        public SwitchHasPath() {
        }

    }
}
