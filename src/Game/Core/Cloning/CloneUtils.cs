/*
 * Copies a component onto another GameObject by adding one of the same type and copying each
 * public instance field not marked NonSerialized. Field types with a registered FieldCloningMethod
 * are cloned through that handler rather than copied by reference, so a field such as EventPoint
 * gets its own copy. Handlers are found once through ReflectionHelper and cached by field type.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;

namespace InteractiveFramework
{
    public static class CloneUtils
    {
        static Dictionary<Type, object> m_cloneMethods;

        static object GetCloneMethod( Type fieldType )
        {
            // Built lazily on the first lookup: each pair maps a field type to a new instance of
            // its handler type.
            if ( m_cloneMethods == null )
            {
                m_cloneMethods = new Dictionary<Type, object>();
                foreach ( var genericType in ReflectionHelper.GetAllGenericEditors( typeof(FieldCloningMethod<>) ) )
                {
                    var method = Activator.CreateInstance( genericType.Value );
                    m_cloneMethods.Add( genericType.Key, method );
                }
            }

            object cloneMethod;
            // Null means the field is copied by plain assignment.
            return m_cloneMethods.TryGetValue( fieldType, out cloneMethod ) ? cloneMethod : null;
        }

        public static Component CloneComponent( GameObject dstHost, Component srcComponent )
        {
            if ( dstHost == null || srcComponent == null )
                throw new ArgumentException();


            var type = srcComponent.GetType();
            Component dstComponent = dstHost.AddComponent( type );
            foreach ( var f in type.GetFields( BindingFlags.Instance | BindingFlags.Public ) )
            {
                if ( f.IsNotSerialized )
                    continue;

                // find fields with custom types.
                var srcFieldValue = f.GetValue( srcComponent );

                var cloneMethod = GetCloneMethod( f.FieldType );
                if ( cloneMethod != null )
                {
                    var cloneInterface = (ISpecialCloning)cloneMethod;
                    // A fresh default instance of the field type is passed as the destination, so
                    // that type needs a parameterless constructor.
                    var cloned = cloneInterface.ClonePostprocess( srcFieldValue, Activator.CreateInstance( f.FieldType ), dstHost );
                    f.SetValue( dstComponent, cloned );
                }
                else
                {
                    // Reference-type values end up shared between the source and the copy.
                    f.SetValue( dstComponent, srcFieldValue );
                }
            }

            return dstComponent;
        }
    }
}
