/*
 * Keeps one object per type key and returns it by that same key; Register must come before Get for
 * a type, and a later Register for that type replaces the earlier object.
 */
using System;
using System.Collections.Generic;

namespace BRIRETO.CommLib
{
    public class Container : IContainer
    {
        public T Get<T>()
        {
            try
            {
                // The key is the exact type argument, so an object registered as an interface is
                // found only by asking for that interface; a missing key or a failing cast is
                // rethrown as InvalidOperationException.
                return (T) _registrations[ typeof (T) ];
            }
            catch (Exception e)
            {
                throw new InvalidOperationException("Type not registered in the container: " + typeof (T), e);
            }
        }

        public void Register<T>(T obj)
        {
            _registrations[ typeof (T) ] = obj;
        }

        private readonly IDictionary<System.Type, object> _registrations = new Dictionary<System.Type, object>();
    }
}
