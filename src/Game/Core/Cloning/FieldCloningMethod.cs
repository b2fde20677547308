/*
 * Sets the handler contract used by CloneUtils: a FieldCloningMethod subclass implements the typed
 * Clone, and the untyped ClonePostprocess casts its arguments to T and forwards them to it.
 */
using System;
using UnityEngine;


namespace InteractiveFramework
{
    [AttributeUsage( AttributeTargets.Field )]
    public class SpecialCloningAttribute : Attribute
    {

    }

    public partial interface ISpecialCloning
    {
        [InspectorIgnore]
        object ClonePostprocess( object source, object destination, GameObject host );
    }

    public abstract class FieldCloningMethod<T> : ISpecialCloning
    {
        public abstract T Clone( T source, T destination, GameObject host );

        object ISpecialCloning.ClonePostprocess( object source, object destination, GameObject host )
        {
            return Clone( (T)source, (T)destination, host );
        }
    }
}
