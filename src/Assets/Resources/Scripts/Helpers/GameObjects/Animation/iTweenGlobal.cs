using System.Collections;
using UnityEngine;

/// <summary>
/// Global instance of iTwen helper
/// </summary>
public partial class iTweenGlobal : Singleton<iTweenGlobal> 
{
	/// <summary>
	/// Prepares the parameters.
	/// </summary>
	/// <returns>The parameters.</returns>
	/// <param name="data">Data.</param>
	private Hashtable PrepareParameters(TweenData data, System.Action done)
	{
		// Builds the iTween option table shared by the tweens below. Speed wins over Time; with
		// TweenData's default Speed of -1 the Time value is used. Both zero or negative throws.
		Hashtable arguments = new Hashtable();
		arguments.Add("easetype", data.Easy);
		if (done != null) 
		{
			// iTween calls iTweenDone on this singleton's object with the action as its argument,
			// so completion is routed here rather than to the tweened object.
			arguments.Add("oncompletetarget", gameObject);
			arguments.Add("oncompleteparams", done);
			arguments.Add("oncomplete", "iTweenDone");
		}
		if (data.OnUpdate != null) 
		{
			// iTween calls iTweenUpdate on this object every tween frame, passing data.OnUpdate.
			arguments.Add("onupdate", "iTweenUpdate");
			arguments.Add("onupdatetarget", gameObject);
			arguments.Add("onupdateparams", data.OnUpdate);
		}
		if (data.Speed <= 0.0f)
		{
			if (data.Time <= 0.0f) 
			{
				throw new System.ArgumentException("Speed or Time must be specified fo TweenData");
			} 
			else 
			{
				arguments.Add("time", data.Time);
			}
		} 
		else 
		{
			arguments.Add("speed", data.Speed);
		}
		return arguments;
	}
	
	/// <summary>
	/// Moves to.
	/// </summary>
	/// <param name="o">Object.</param>
	/// <param name="position">Position.</param>
	/// <param name="data">Data.</param>
	/// <param name="done">Done callback.</param>
	public void MoveTo(GameObject o, UnityEngine.Vector3 position, TweenData data, System.Action done)
	{
		Hashtable arguments = PrepareParameters(data, done);
		arguments.AddToHashtable("position", position);
		iTween.MoveTo(o, arguments);
	}

	/// <summary>
	/// Rotates to.
	/// </summary>
	/// <param name="o">Object.</param>
	/// <param name="rotation">Rotation.</param>
	/// <param name="data">Data.</param>
	/// <param name="done">Done callback.</param>
	public void RotateTo(GameObject o, UnityEngine.Vector3 rotation, TweenData data, System.Action done)
	{
		Hashtable arguments = PrepareParameters(data, done);
		arguments.AddToHashtable("rotation", rotation);
		iTween.RotateTo(o, arguments);
	}

	/// <summary>
	/// Punchs the scale.
	/// </summary>
	/// <param name="o">Object.</param>
	/// <param name="amount">Amount.</param>
	/// <param name="data">Data.</param>
	/// <param name="done">Done callback.</param>
	public void PunchScale(GameObject o, float amount, TweenData data, System.Action done)
	{
		Hashtable arguments = PrepareParameters(data, done);
		// Z stays zero so the punch acts only on X and Y.
		arguments.AddToHashtable("amount", new UnityEngine.Vector3(amount, amount, 0.0f));
		iTween.PunchScale(o, arguments);
	}
}

/// <summary>
/// The iTween DoneCallback.
/// </summary>
public partial class iTweenGlobal
{
	/// <summary>
	/// iTweens the done.
	/// </summary>
	/// <param name="callback">Callback.</param>
	private void iTweenDone(System.Action callback) 
	{
		if (callback != null) 
		{
			callback();
		}
	}
	
	/// <summary>
	/// iTweens the update.
	/// </summary>
	/// <param name="callback">Callback.</param>
	private void iTweenUpdate(System.Action callback) 
	{
		if (callback != null) 
		{
			callback();
		}
	}
}
