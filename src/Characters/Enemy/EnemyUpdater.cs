/*
 * Runs one enemy's state each frame. On every enable it resets to Idle, restarts the fight delay
 * and takes its parameters from the matching entry in EnemyMain's active pool. Update checks
 * health first, then the Death and Escape states, which only make sure their animation has
 * started. Otherwise the countdown moves the enemy from Idle to Fighting, and it eases toward
 * NormalPoint or FightingPoint.
 */
using Characters.Actions;
using Characters.Generator.Classes;
using UnityEngine;

namespace Characters.Enemy
{
    public class EnemyUpdater : MonoBehaviour
    {
        public enum CharacterState
        {
            Idle = 0,
            Fighting = 1,
            Death =2,
            Escape =3
        };

        public CharacterState CurrentCharacterState;
        public PlayerCharacterAnimatorEvents AnimatorEventsScript;
        public EnemyParameters EnemyParams;
        public string EnemyKey = string.Empty;
        public Vector3 NormalPoint = new Vector3();
        public Vector3 FightingPoint = new Vector3();
        public float DelayBeforeFight = 1;
        /// <summary>
        /// Working countdown, reset from DelayBeforeFight on each enable, so a reused enemy waits
        /// again.
        /// </summary>
        private float _DelayBeforeFight = 1;

        private Transform ThisTransform;

        private string PoolKey;

        void Start()
        {
            ThisTransform = transform;
        }

        void OnEnable()
        {
            CurrentCharacterState = CharacterState.Idle;
            _DelayBeforeFight = DelayBeforeFight;
            // Computed once, from the instance name without "(Clone)".
            if (PoolKey == null)
                PoolKey = gameObject.name.Replace("(Clone)", string.Empty);
            // Parameters are found only if the pool entry was added before the object was enabled;
            // otherwise EnemyParams keeps whatever Parameters it already had.
            if (EnemyMain.EnemyActiveObjectsPool.ContainsKey(PoolKey))
            {
                for (int i = 0; i < EnemyMain.EnemyActiveObjectsPool[PoolKey].Count; i++)
                {
                    if (EnemyMain.EnemyActiveObjectsPool[PoolKey][i].Object == gameObject)
                    {
                        EnemyParams.Parameters = EnemyMain.EnemyActiveObjectsPool[PoolKey][i].Parameters;
                        break;
                    }
                }
            }
        }

        void Update()
        {
            // Health is checked before any state, so even an escaping enemy switches to Death. The
            // animator's Death flag stops Death() from being triggered again every frame.
            if (EnemyParams.Parameters.CharParametes.Health <= 0)
            {
                if (!AnimatorEventsScript.Anim[0].GetBool("Death"))
                {
                    AnimatorEventsScript.Death();
                }
                if (CurrentCharacterState != CharacterState.Death)
                {
                    CurrentCharacterState = CharacterState.Death;
                }
                return;
            }
            if (CurrentCharacterState == CharacterState.Death)
            {
                if (!AnimatorEventsScript.Anim[0].GetBool("Death"))
                {
                    AnimatorEventsScript.Death();
                }
                return;
            }
            if (CurrentCharacterState == CharacterState.Escape)
            {
                if (!AnimatorEventsScript.Anim[0].GetBool("Escape"))
                {
                    AnimatorEventsScript.Escape();
                }
                return;
            }
            // With a delay of 1 at 60 fps, the enemy stays Idle for about 60 frames. After that
            // the countdown stays at or below zero, so the enemy keeps Fighting until it is
            // re-enabled. Nothing in this class sets Escape.
            if (_DelayBeforeFight>0)_DelayBeforeFight -= Time.deltaTime;
            if (_DelayBeforeFight <= 0)
            {
                CurrentCharacterState = CharacterState.Fighting;
            }
            if (CurrentCharacterState == CharacterState.Idle)
            {
                MoveToNormalPoint();
            }
            if (CurrentCharacterState == CharacterState.Fighting)
            {
                MoveToFightingPoint();
            }
        }
        /// <summary>
        /// Each frame covers 5 × deltaTime of the remaining distance, about 8% at 60 fps, so
        /// movement slows on approach and stops within 0.1 units.
        /// </summary>
        private void MoveToNormalPoint()
        {
            if (Vector3.Distance(ThisTransform.position, NormalPoint) > 0.1f)
            {
                ThisTransform.position = Vector3.Lerp(ThisTransform.position, NormalPoint, Time.deltaTime * 5);
            }
        }

        /// <summary>
        /// Same easing and 0.1-unit stop as MoveToNormalPoint, but toward FightingPoint.
        /// </summary>
        private void MoveToFightingPoint()
        {
            if (Vector3.Distance(ThisTransform.position, FightingPoint) > 0.1f)
            {
                ThisTransform.position = Vector3.Lerp(ThisTransform.position, FightingPoint, Time.deltaTime * 5);
            }
        }
    }
}
