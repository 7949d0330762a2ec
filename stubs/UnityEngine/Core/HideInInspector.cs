// Stand-in for UnityEngine.HideInInspector (Unity engine): a serialized field not shown in the editor (the stand-in's wiring gives it no objects).
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }
}
