/*
 * Checks the dialog entry points against box prefabs built in code and registered under the
 * resource paths they are shown from. Each test then opens a box through a flow-canvas node, an
 * Invoke-style node or the static Show call. It asserts on the shown text and button captions, and
 * on whether the box is in BaseDialogBox.AllDialogs. After pressing a button, it checks that the
 * box has left that registry.
 */
using FlowCanvas.Nodes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class DialogTests : SceneTest
    {
        /// <summary>
        /// The caption goes on a child Text named "Label", so tests read it back with
        /// GetComponentInChildren&lt;Text&gt; rather than from the button itself.
        /// </summary>
        private static Button LabelledButton(GameObject parent, string name)
        {
            var button = Make<Button>(name, parent.transform);
            Make<Text>("Label", button.transform);
            return button;
        }

        [Fact]
        public void ShowDialogBoxFiresDoneOnShowAndClosedWhenAnAnswerIsPressed()
        {
            Resources.Register("UI/Dialog Box/Default", Engine.CreateAsset("Dialog Box", go =>
            {
                var box = go.AddComponent<DialogBoxHandler>();
                box.HeaderUpper = Make<TMPro.TextMeshProUGUI>("Upper", go.transform);
                box.HeaderLower = Make<TMPro.TextMeshProUGUI>("Lower", go.transform);
                box.Text = Make<TMPro.TextMeshProUGUI>("Text", go.transform);
                box.Question = Make<TMPro.TextMeshProUGUI>("Question", go.transform);
                box.ButtonTemplate = LabelledButton(go, "Answer");
                // The template is kept inactive so that only the answer buttons made from it are
                // active; the answer lookup further down depends on this to skip the template.
                box.ButtonTemplate.gameObject.SetActive(false);
            }));
            var node = new ShowDialogBox();
            node.Register();
            node.SetInput("Text", "The bridge is out.");
            node.SetInput("Buttons", new[] { "Turn back" });
            // Counters are used instead of flags, so the assertions prove each output fired
            // exactly once and not repeatedly.
            int done = 0, closed = 0;
            node.FlowOutputs["Done"].target = f => done++;
            node.FlowOutputs["Closed"].target = f => closed++;

            // Firing the "In" input shows the box synchronously: Done must already count 1 here,
            // while Closed stays 0 until an answer is pressed.
            node.FlowInputs["In"](new FlowCanvas.Flow());
            var dialog = node.GetOutput<DialogBoxHandler>("Result");
            Assert.Equal(1, done);
            Assert.Equal("The bridge is out.", dialog.Text.text);
            Assert.Contains(dialog, BaseDialogBox.AllDialogs);

            // GetComponentsInChildren skips inactive objects by default, so index 0 is the first
            // answer button and never the hidden template.
            var answer = dialog.ButtonTemplate.transform.parent.GetComponentsInChildren<Button>()[0];
            Assert.Equal("Turn back", answer.GetComponentInChildren<Text>().text);
            answer.Press();
            Assert.Equal(1, closed);
            Assert.DoesNotContain(dialog, BaseDialogBox.AllDialogs);
        }

        [Fact]
        public void ShowMessageBoxShowsTheTextWithOnlyAnOkButtonThatClosesIt()
        {
            Resources.Register("UI/Message Box", Engine.CreateAsset("Message Box", go =>
            {
                var box = go.AddComponent<MessageBoxHandler>();
                box.BodyText = Make<TMPro.TextMeshProUGUI>("Body", go.transform);
                box.LeftButton = LabelledButton(go, "Left");
                box.RightButton = LabelledButton(go, "Right");
            }));
            // A message box with only body text must hide the left button and caption the right
            // one "OK"; pressing that button removes the box from AllDialogs.
            Assert.True(new ShowMessageBox().Invoke("The game was saved."));
            var message = Object.FindObjectOfType<MessageBoxHandler>();
            Assert.Equal("The game was saved.", message.BodyText.text);
            Assert.False(message.LeftButton.gameObject.activeSelf);
            Assert.Equal("OK", message.RightButton.GetComponentInChildren<Text>().text);
            Assert.Contains(message, BaseDialogBox.AllDialogs);

            message.RightButton.Press();
            Assert.DoesNotContain(message, BaseDialogBox.AllDialogs);
        }

        [Fact]
        public void ExtensionNodesCompareDestroyedObjectsAsNullAndAppendListsInPlace()
        {
            var crate = new GameObject("Crate");
            Object.DestroyImmediate(crate);
            // A destroyed GameObject compares equal to null through Unity's overloaded equality,
            // so CheckObject returns true for it against null.
            Assert.True(new CheckObject().Invoke(crate, null));
            Assert.False(new CheckComponent().Invoke(Make<Entity>(), null));
            Assert.False(new InvertBool().Invoke(true));
            Assert.Null(new GetFSMOwner().Invoke(new GameObject("No graph")));

            var list = new System.Collections.Generic.List<int> { 1 };
            // AddListToList must hand back the same list instance with the second list appended,
            // so afterwards the original holds 1, 2, 3.
            Assert.Same(list, new AddListToList<int>().Invoke(list, new System.Collections.Generic.List<int> { 2, 3 }));
            Assert.Equal(new[] { 1, 2, 3 }, list);
        }

        [Fact]
        public void InputFieldBoxShowsTheCursorHandsTheTypedTextToItsButtonAndReleasesTheTimeScale()
        {
            Resources.Register("UI/Input Field Box", Engine.CreateAsset("Input Field Box", go =>
            {
                var box = go.AddComponent<InputFieldHandler>();
                box.BodyText = Make<TMPro.TextMeshProUGUI>("Body", go.transform);
                box.InputBox = Make<InputField>("Input", go.transform);
                box.LeftButton = LabelledButton(go, "Left");
                box.RightButton = LabelledButton(go, "Right");
            }));
            string typed = null;
            Make<HUD>();
            var dialog = InputFieldHandler.Show("Name your horse", rightButton: "OK", onRightButton: text => typed = text);
            // Two frames let the box finish showing before the cursor and button state are read.
            Engine.Frames(2);
            Assert.True(Cursor.visible);
            Assert.False(dialog.LeftButton.gameObject.activeSelf);
            Assert.Equal(1, InputFieldHandler.Instances);

            dialog.InputBox.text = "Ash";
            dialog.RightButton.Press();
            // Sixty frames give the box time to close fully. After that the instance count drops
            // to 0, the cursor is hidden again and the time scale is back at 1 to two decimals.
            Engine.Frames(60);

            Assert.Equal("Ash", typed);
            Assert.Equal(0, InputFieldHandler.Instances);
            Assert.False(Cursor.visible);
            Assert.Equal(1f, TimeManager.Instance.CurrentTimeScale, 2);
        }
    }
}
