/*
 * Flow control node with no ports or logic of its own, labeled in the editor as not for use.
 */
using ParadoxNotion;
using ParadoxNotion.Design;

namespace FlowCanvas.Nodes
{
    [Name("DO NOT USE NODE")]
    [Category("Extensions")]
    [Description("DO NOT USE")]
    public class SwitchHasPath : FlowControlNode {
    }
}
