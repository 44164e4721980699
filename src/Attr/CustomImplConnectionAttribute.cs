/*
 * Attribute for classes and structs, built the same way as CustomImplClzAttribute, that passes
 * CustomClzAttribute a class and assembly name, or a Type.
 */
using System;

namespace Zenteto.CommonModelLibrary.Attr
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public class CustomImplConnectionAttribute : CustomClzAttribute
    {
        public CustomImplConnectionAttribute(string clzname, string assemblyName)
            : base(clzname, assemblyName)
        { }

        public CustomImplConnectionAttribute(Type type)
            : base(type)
        { }
    }


}
