/*
 * Gives a Unity object a ParametersClass instance, created when the component is constructed.
 */
using Characters.Calculations;
using Characters.Parameters;
using UnityEngine;

namespace Characters.Enemy
{
    public class EnemyParameters : MonoBehaviour
    {
        public ParametersClass Parameters = new ParametersClass();
    }
}
