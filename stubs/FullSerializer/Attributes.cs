// Stand-in for FullSerializer (jacobdufault/fullserializer): its two attributes. [fsObject] marks a
// class the serializer handles; [fsIgnore] keeps a field out of the serialized data.
using System;

namespace FullSerializer {
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public sealed class fsObjectAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class fsIgnoreAttribute : Attribute { }
}
