/*
 * Declares the attribute that C# attaches to extension methods, so the this-parameter helpers such
 * as ToMaybe, Map and TryInvoke can be declared.
 */
namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false)]
    public sealed class ExtensionAttribute : Attribute
    {
        public ExtensionAttribute()
        {
        }
    }
}
