/*
 * Attribute for classes and structs that passes CustomClzAttribute either a class name with an
 * assembly name, or a Type.
 */
using System;

namespace Zenteto.CommonModelLibrary.Attr
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public class CustomImplClzAttribute : CustomClzAttribute
    {
        public CustomImplClzAttribute(string clzname, string assemblyName)
            : base(clzname, assemblyName)
        { }

        public CustomImplClzAttribute(Type type)
            : base(type)
        { }
    }
}
