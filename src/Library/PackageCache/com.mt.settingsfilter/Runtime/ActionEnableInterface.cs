/*
 * Toggles up to four on-screen interface elements in one step. Each bit set in Flags sends the
 * same Enable value to the matching element, and unset bits leave that element untouched.
 */
using UnityEngine;

[ComponentDescriptionAttribute(Name = "Enable Interface", TargetUnused = true)]
public class ActionEnableInterface : ActionBase
{
	[System.Flags]
	public enum ElementFlag
	{
		Teller = 0x1,
		Help = 0x2,
		TaskText = 0x4,
		ProgressText = 0x8,
	}

	/// <summary>
	/// All four bits are set by default, so a newly added action affects every element.
	/// </summary>
	public ElementFlag Flags = ElementFlag.Teller | ElementFlag.Help | ElementFlag.TaskText | ElementFlag.ProgressText;
	public bool	Enable = true;
	
	protected override void DoActionImpl (GameObject target)
	{
		if ((Flags & ElementFlag.Teller) != 0)
		{
			TellerIcon.EnableIcon.Call(Enable);
		}

		if ((Flags & ElementFlag.Help) != 0)
		{
			HelpControl.EnableIcon.Call(Enable);
		}

		if ((Flags & ElementFlag.TaskText) != 0)
		{
			ServiceText.ShowTaskText.Call(Enable);
		}

		if ((Flags & ElementFlag.ProgressText) != 0)
		{
			ServiceText.ShowProgressText.Call(Enable);
		}
	}
}
