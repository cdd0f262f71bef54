/*
 * When In fires, this node opens a dialog box of the chosen type, fills its header, text and
 * question, and adds one button per Buttons string. It then stores the handler for the Result
 * output and fires Done straight away. Pressing any of those buttons later fires Closed with the
 * same flow.
 */
#region

using System;
using FlowCanvas;
using ParadoxNotion.Design;
using UnityEngine;
using UnityEngine.UI;

#endregion

namespace FlowCanvas.Nodes
{
	[Name("Show Dialog Box", 0)]
	[Description("Shows dialog box")]

	public class ShowDialogBox : FlowControlNode
	{
		protected override void RegisterPorts()
		{
			base.RegisterPorts();
			ValueInput<DialogBoxHandler.EType> valueInput = this.AddValueInput<DialogBoxHandler.EType>("Type", string.Empty);
			ValueInput<string> valueInput2 = this.AddValueInput<string>("Header Upper", string.Empty);
			ValueInput<string> valueInput3 = this.AddValueInput<string>("Header Lower", string.Empty);
			ValueInput<string> valueInput4 = this.AddValueInput<string>("Text", string.Empty);
			ValueInput<string> valueInput5 = this.AddValueInput<string>("Question", string.Empty);
			ValueInput<string[]> valueInput6 = this.AddValueInput<string[]>("Buttons", string.Empty);
			FlowOutput flowOutput = this.AddFlowOutput("Done", string.Empty);
			FlowOutput flowOutput2 = this.AddFlowOutput("Closed", string.Empty);
			// Reads the stored field, so Result is null until In has run and then holds the latest
			// dialog.
			this.AddValueOutput<DialogBoxHandler>("Result", () => this.resultDialog , string.Empty);
			this.AddFlowInput("In", delegate (Flow f)
			{
				DialogBoxHandler dialogBoxHandler = DialogBoxHandler.Show(valueInput.value);
				dialogBoxHandler.SetupHeader(valueInput2.value, valueInput3.value);
				dialogBoxHandler.SetupText(valueInput4.value);
				dialogBoxHandler.SetupQuestion(valueInput5.value);
				string[] value = valueInput6.value ?? new string[0];
				// An empty or unconnected Buttons array adds no buttons, so Closed cannot fire through one.
				for (int i = 0; i < value.Length; i++)
				{
					Button button;
					// Every button shares the same callback, so Closed does not tell which button
					// was pressed.
					dialogBoxHandler.SetupButton(value[i].DB(), () =>
					{
						flowOutput2.Call(f);
						return true;
					}, out button);
				}
				this.resultDialog = dialogBoxHandler;
				// Done fires as soon as the dialog is shown, before any button press.
				flowOutput.Call(f);
			}, string.Empty);
		}

		private DialogBoxHandler resultDialog;
	}
}
