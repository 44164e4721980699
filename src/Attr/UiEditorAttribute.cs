/*
 * Attribute for classes and structs that passes CustomClzAttribute a class name with an assembly
 * name, or a Type.
 */
using System;

namespace Zenteto.CommonModelLibrary.Attr
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public class UiEditorAttribute : CustomClzAttribute
    {
        public UiEditorAttribute(string clzname, string assemblyName)
            : base(clzname, assemblyName)
        { }

        public UiEditorAttribute(Type type)
            : base(type)
        { }
    }
}
