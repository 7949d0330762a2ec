// Stand-in for EffectSettings (a particle effects pack's component): the object an effect flies at, kept as state.
using UnityEngine;

public class EffectSettings : MonoBehaviour
{
    public GameObject Target;
}
