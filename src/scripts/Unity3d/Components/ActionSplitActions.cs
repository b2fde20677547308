/*
 * Calls a named public method on ObjectClass through reflection. Depending on its boolean result,
 * it raises OnTrueAction or OnFalseAction with the sender. Only the first method with a matching
 * name is invoked, and with no match neither event fires.
 */
using UnityEngine;

using System;
using System.Reflection;


[ComponentDescriptionAttribute(Name = "Action Split Actions")]
public class ActionSplitActions : ActionBase
{
	public UnityEngine.Object	ObjectClass;
	public string	SplitCheckMethod;

	public EventPoint OnTrueAction = new EventPoint();
	public EventPoint OnFalseAction = new EventPoint();

	protected override void DoActionImpl (GameObject sender)
	{
		MethodInfo[] methods = ObjectClass.GetType().GetMethods();
		foreach(MethodInfo m in methods)
		{
			if (m.Name == SplitCheckMethod)
			{
				bool res = (bool)m.Invoke(ObjectClass, null);
				if (res)
				{
					OnTrueAction.Raise(sender);
				}
				else
				{
					OnFalseAction.Raise(sender);
				}

				break;
			}
		}
	}
}
