/*
 * Invoke passes its string to MessageBoxHandler.Show and hands back true as the node's bool
 * result.
 */
using FlowCanvas.Nodes;

namespace FlowCanvas.Nodes
{
    [ParadoxNotion.Design.Category("Helper")]
    public class ShowMessageBox : CallableFunctionNode<bool, string>
    {
        public override bool Invoke(string text)
        {
            MessageBoxHandler.Show(text, TMPro.TextAlignmentOptions.Top, "OK", null, null, null);

            // True is returned unconditionally, so it carries no choice from the box.
            return true;
        }

    }
}
