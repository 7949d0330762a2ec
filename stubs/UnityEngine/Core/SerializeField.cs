// Stand-in for UnityEngine.SerializeField (Unity engine): marks a private field as serialized (Instantiate copies it, JsonUtility writes it).
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}
