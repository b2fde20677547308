using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Tween data.
/// </summary>
public class TweenData
{
	/// <summary>
	/// The speed.
	/// </summary>
	public float Speed = -1.0f;
	
	/// <summary>
	/// The time.
	/// </summary>
	public float Time = 1.0f;
	
	/// <summary>
	/// The easy.
	/// </summary>
	public iTween.EaseType Easy = iTween.EaseType.linear;

	/// <summary>
	/// The on update callback
	/// </summary>
	public Action OnUpdate = null;
}

/// <summary>
/// Unity3D iTween wrapper
/// </summary>
public partial class iTweenHelper : MonoBehaviour 
{
    /// <summary>
    /// Gets the action.
    /// </summary>
    /// <returns>The action.</returns>
    /// <param name="callback">Callback.</param>
    private static Action GetAction(Action callback)
    {
        // An empty action instead of null keeps the oncompleteparams entry filled, so iTweenDone
        // always receives a delegate.
        return callback ?? (() => {});
    }
	
    /// <summary>
    /// Moves to.
    /// </summary>
    /// <param name="position">Position.</param>
    /// <param name="data">Data.</param>
    public void MoveTo(Vector3 position, TweenData data, Action callback) 
	{
        // Both the tween and its completion target this component's own object, so iTweenDone
        // below receives the callback. The component must therefore sit on the object being moved.
        Hashtable options = Utils.Hash(
            "position", position,
            "easetype", data.Easy,
            "oncompletetarget", gameObject,
            "oncompleteparams", GetAction(callback),
            "oncomplete", "iTweenDone");
		if (data.OnUpdate != null) 
		{
			options.Add("onupdate", "iTweenUpdate");
			options.Add("onupdatetarget", gameObject);
			options.Add("onupdateparams", data.OnUpdate);
		}
        // Speed wins over Time; with the default Speed of -1 the Time value is used. Both zero or
        // negative is rejected.
        if (data.Speed <= 0.0f)
        {
            if (data.Time <= 0.0f) 
			{
                throw new System.ArgumentException("Speed or Time must be specified fo TweenData");
            } 
            else 
			{
                options.Add("time", data.Time);
            }
        } 
        else 
		{
            options.Add("speed", data.Speed);
        }
        iTween.MoveTo(gameObject, options);
    }

    /// <summary>
    /// Moves to path.
    /// </summary>
    /// <param name="path">Path.</param>
    /// <param name="data">Data.</param>
    /// <param name="orient">If set to <c>true</c> orient.</param>
    public void MoveToPath(Transform[] path, TweenData data, bool orient, Action callback) 
	{
        // With movetopath off, iTween does not generate a curve from the current position to the
        // first node.
        Hashtable options = Utils.Hash("path", path, 
            "orienttopath", orient, 
            "easetype", data.Easy, 
            "oncompletetarget", gameObject, 
            "oncompleteparams", GetAction(callback), 
            "movetopath", false,
            "oncomplete", "iTweenDone");
		if (data.OnUpdate != null) 
		{
			options.Add("onupdate", "iTweenUpdate");
			options.Add("onupdatetarget", gameObject);
			options.Add("onupdateparams", data.OnUpdate);
		}
		if (data.Speed <= 0.0f)
		{
		    if (data.Time <= 0.0f) 
			{
		        throw new System.ArgumentException("Speed or Time must be specified fo TweenData");
		    } 
		    else 
			{
		        options.Add("time", data.Time);
		    }
		} 
		else 
		{
			options.Add("speed", data.Speed);
		}
        iTween.MoveTo(gameObject, options);
    }
    
    /// <summary>
    /// Moves to path reverse.
    /// </summary>
    /// <param name="path">Path.</param>
    /// <param name="data">Data.</param>
    public void MoveToPathReverse(Transform[] path, TweenData data, Action callback) 
	{
        // Copies the nodes in reverse, e.g. [A, B, C] becomes [C, B, A], and leaves the input
        // array untouched. Orientation is always off for the reverse run.
        Transform[] reversePath = new Transform[path.Length];
        for (int i = 0, j = path.Length - 1; i < path.Length; ++i, --j) 
		{
            reversePath[i] = path[j];
        }
        MoveToPath(reversePath, data, false, callback);
    }
    
    /// <summary>
    /// Scales to.
    /// </summary>
    /// <param name="scale">Scale.</param>
    /// <param name="data">Data.</param>
    public void ScaleTo(Vector3 scale, TweenData data, Action callback) 
	{
        Hashtable options = Utils.Hash(
            "scale", scale, 
            "easetype", data.Easy, 
            "oncompletetarget", gameObject, 
            "oncompleteparams", GetAction(callback), 
            "oncomplete", "iTweenDone");
		if (data.OnUpdate != null) 
		{
			options.Add("onupdate", "iTweenUpdate");
			options.Add("onupdatetarget", gameObject);
			options.Add("onupdateparams", data.OnUpdate);
		}
		if (data.Speed <= 0.0f)
		{
		    if (data.Time <= 0.0f) 
			{
		        throw new System.ArgumentException("Speed or Time must be specified fo TweenData");
		    } 
		    else 
			{
		        options.Add("time", data.Time);
		    }
		} 
		else 
		{
			options.Add("speed", data.Speed);
		}
        iTween.ScaleTo(gameObject, options);
    }
}

/// <summary>
/// The iTween DoneCallback.
/// </summary>
public partial class iTweenHelper : MonoBehaviour
{
	/// <summary>
	/// iTweens the done.
	/// </summary>
	/// <param name="callback">Callback.</param>
	private void iTweenDone(Action callback) 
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
	private void iTweenUpdate(Action callback) 
	{
		if (callback != null) 
		{
			callback();
		}
	}
}
