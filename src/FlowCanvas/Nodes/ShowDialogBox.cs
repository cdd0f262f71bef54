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
			ValueInput<DialogBoxHandler.EType> typeIn = this.AddValueInput<DialogBoxHandler.EType>("Type", string.Empty);
			ValueInput<string> headerUpperIn = this.AddValueInput<string>("Header Upper", string.Empty);
			ValueInput<string> headerLowerIn = this.AddValueInput<string>("Header Lower", string.Empty);
			ValueInput<string> textIn = this.AddValueInput<string>("Text", string.Empty);
			ValueInput<string> questionIn = this.AddValueInput<string>("Question", string.Empty);
			ValueInput<string[]> buttonsIn = this.AddValueInput<string[]>("Buttons", string.Empty);
			FlowOutput doneOut = this.AddFlowOutput("Done", string.Empty);
			FlowOutput closedOut = this.AddFlowOutput("Closed", string.Empty);
			// Reads the stored field, so Result is null until In has run and then holds the latest
			// dialog.
			this.AddValueOutput<DialogBoxHandler>("Result", () => this.resultDialog , string.Empty);
			this.AddFlowInput("In", delegate (Flow f)
			{
				DialogBoxHandler dialogBoxHandler = DialogBoxHandler.Show(typeIn.value);
				dialogBoxHandler.SetupHeader(headerUpperIn.value, headerLowerIn.value);
				dialogBoxHandler.SetupText(textIn.value);
				dialogBoxHandler.SetupQuestion(questionIn.value);
				string[] buttons = buttonsIn.value ?? new string[0];
				// An empty or unconnected Buttons array adds no buttons, so Closed cannot fire through one.
				for (int i = 0; i < buttons.Length; i++)
				{
					Button button;
					// Every button shares the same callback, so Closed does not tell which button
					// was pressed.
					dialogBoxHandler.SetupButton(buttons[i].DB(), () =>
					{
						closedOut.Call(f);
						return true;
					}, out button);
				}
				this.resultDialog = dialogBoxHandler;
				// Done fires as soon as the dialog is shown, before any button press.
				doneOut.Call(f);
			}, string.Empty);
		}

		private DialogBoxHandler resultDialog;
	}
}
