/*
 * Sends a Unity message named MethodName to the target, to the target and its children, or to the
 * target and its ancestors per HowToSend. It can carry one argument taken from the field chosen by
 * ParamType.
 */
using System;
using UnityEngine;

[ComponentDescription(Name = "Unity Message")]
public class ActionUnityMessage : ActionBase
{
    public enum ParameterType
    {
        None,
        Integer,
        Float,
        String,
        Object
    }

    public enum SendType
    {
        Send,
        Broadcast,
        Upwards
    }

    /// <summary>
    /// Send reaches only the target's own components; Broadcast also reaches its children and
    /// Upwards its parents.
    /// </summary>
    public SendType HowToSend = SendType.Send;

    public ParameterType ParamType = ParameterType.None;


    public string MethodName = string.Empty;

    public int IntParam = 0;

    public float FloatParam = 0.0f;

    public string StringParam = string.Empty;

    public UnityEngine.Object ObjectParam = null;

    // unity options
    public SendMessageOptions Options = SendMessageOptions.DontRequireReceiver;

    protected override void DoActionImpl( GameObject target )
    {
        // None uses the overloads that pass no argument.
        if ( ParamType == ParameterType.None )
        {
            switch ( HowToSend )
            {
                case SendType.Send:
                    target.SendMessage( MethodName, Options );
                    break;

                case SendType.Broadcast:
                    target.BroadcastMessage( MethodName, Options );
                    break;

                case SendType.Upwards:
                    target.SendMessageUpwards( MethodName, Options );
                    break;
            }
        }
        else
        {
            object param = null;
            switch ( ParamType )
            {
                case ParameterType.Integer:
                    param = IntParam;
                    break;

                case ParameterType.Float:
                    param = FloatParam;
                    break;

                case ParameterType.String:
                    param = StringParam;
                    break;

                case ParameterType.Object:
                    // An empty Object field falls back to this component's own GameObject, not to
                    // the target.
                    if ( ObjectParam == null )
                        param = gameObject;
                    else
                        param = ObjectParam;
                    break;
            }
            
            // Only a null StringParam leaves param null, which skips sending entirely; the other
            // cases always produce a value.
            if ( param != null )
            {
                switch ( HowToSend )
                {
                    case SendType.Send:
                        target.SendMessage( MethodName, param, Options );
                        break;

                    case SendType.Broadcast:
                        target.BroadcastMessage( MethodName, param, Options );
                        break;

                    case SendType.Upwards:
                        target.SendMessageUpwards( MethodName, param, Options );
                        break;
                }
            }
        }
    }
}
