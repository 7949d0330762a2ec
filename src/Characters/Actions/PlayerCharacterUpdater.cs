/*
 * Moves one character each frame and triggers its animations from a small state machine. Start
 * registers the first non-chat instance as PlayerCharacterMain.UpdaterForMainCharacter and records
 * the starting position as NormalPoint. Update does nothing in scenes with build index below 2.
 * Chat-walking instances always slide sideways toward a chat position. Other instances act only if
 * they are the registered updater or the scene has build index 6. Those copy Walking or Fighting
 * from EventBehaviorMain, ease toward NormalPoint or FightingPoint, and call the death animation
 * once.
 */
using AppSettings;
using ChatSystem;
using ChatSystem.UI;
using TimelapseSystem;
using TimelapseSystem.Bahaviors;
using UI.InSceneInfo.CharTopInfo;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

namespace Characters.Actions
{
    public class PlayerCharacterUpdater : MonoBehaviour
    {
        public enum CharacterState
        {
            Idle,
            Walking,
            Fighting,
            Death,
            ChatWalking
        }

        public PlayerCharacterAnimatorEvents AnimatorEventsScript;
        /// <summary>
        /// Defaults to Walking; an instance set to ChatWalking before Start is never registered as
        /// the main-character updater.
        /// </summary>
        public CharacterState CurrentCharacterState = CharacterState.Walking;

        public CharTopInfoCanvasStarter CharTopInfo;

        public SortingGroup Sorting;

        public ChatSystemMessageBubble SpeechBubble;

        private Transform ThisTransform;

        public Vector3 NormalPoint = default;

        public Vector3 FightingPoint = default;

        private void Start()
        {
            // Registration is first-come: later instances leave the shared reference unchanged, so
            // which one wins depends on Start order.
            if (CurrentCharacterState != CharacterState.ChatWalking && !PlayerCharacterMain.UpdaterForMainCharacter)
            {
                PlayerCharacterMain.UpdaterForMainCharacter = this;
            }

            ThisTransform = transform;
            // Taken once here, so any NormalPoint value set beforehand is overwritten by the spawn
            // position.
            NormalPoint = ThisTransform.position;

            if (SceneManager.GetActiveScene().buildIndex == 6)
            {
                AnimatorEventsScript.Run(0);
            }
        }

        private void Update()
        {
            if (SceneManager.GetActiveScene().buildIndex < 2)
            {
                return;
            }

            // Handled before the main-updater check, so every chat-walking instance moves,
            // registered or not.
            if (CurrentCharacterState == CharacterState.ChatWalking)
            {
                MoveForward();

                return;
            }

            if (SceneManager.GetActiveScene().buildIndex != 6 && PlayerCharacterMain.UpdaterForMainCharacter != this)
            {
                return;
            }

            // While the global state is Walking or Fighting, it overwrites this state every frame,
            // including Idle or Death; other global states leave the current state unchanged.
            if (EventBehaviorMain.CurrentCharacterState == EventBehaviorMain.CharacterState.Walking)
            {
                CurrentCharacterState = CharacterState.Walking;
            }

            if (EventBehaviorMain.CurrentCharacterState == EventBehaviorMain.CharacterState.Fighting)
            {
                CurrentCharacterState = CharacterState.Fighting;
            }

            if (CurrentCharacterState == CharacterState.Walking)
            {
                MoveToNormalPoint();
            }

            if (CurrentCharacterState == CharacterState.Idle)
            {
                MoveToNormalPoint();
            }

            if (CurrentCharacterState == CharacterState.Fighting)
            {
                MoveToFightingPoint();
            }

            if (CurrentCharacterState == CharacterState.Death)
            {
                // Checking the Death bool makes Death() run once instead of every frame.
                if (!AnimatorEventsScript.Anim[0].GetBool("Death"))
                {
                    AnimatorEventsScript.Death();
                }
            }

            // Only the local player object also dies when its stored health reaches zero, whatever
            // its state.
            if (gameObject == CharactersStorage.Instance.LocalPlayerObject)
            {
                if (CharactersStorage.Instance.PlayerCharParams.CharParametes.Health <= 0)
                {
                    if (!AnimatorEventsScript.Anim[0].GetBool("Death"))
                    {
                        AnimatorEventsScript.Death();
                    }
                }
            }
        }

        private void MoveToFightingPoint()
        {
            // Moves a fixed fraction of the remaining distance each frame, then stops within 0.1
            // units; with deltaTime 0.02 and 2 units left, the factor is 0.1 and the move is 0.2.
            if (Vector3.Distance(ThisTransform.position, FightingPoint) > 0.1f)
            {
                ThisTransform.position = Vector3.Lerp(ThisTransform.position, FightingPoint, Time.deltaTime * 5);
            }
        }

        private void MoveToNormalPoint()
        {
            if (Vector3.Distance(ThisTransform.position, NormalPoint) > 0.1f)
            {
                ThisTransform.position = Vector3.Lerp(ThisTransform.position, NormalPoint, Time.deltaTime * 5);
            }
        }

        private void MoveForward()
        {
            // Run(1) is called only when the Run bool is not already set, so it is not retriggered
            // every frame.
            if (!AnimatorEventsScript.Anim[0].GetBool("Run"))
            {
                AnimatorEventsScript.Run(1);
            }

            // The sign of the horizontal scale picks the target side at 1.75 local units per
            // second; with a scale of exactly 0 the character does not move.
            if (ThisTransform.localScale.x > 0)
            {
                ThisTransform.localPosition = Vector3.MoveTowards(ThisTransform.localPosition, ChatSystemChecker.ChatCharRightPos, Time.deltaTime * 1.75f);
            }
            else if (ThisTransform.localScale.x < 0)
            {
                ThisTransform.localPosition = Vector3.MoveTowards(ThisTransform.localPosition, ChatSystemChecker.ChatCharLeftPos, Time.deltaTime * 1.75f);
            }
        }
    }
}
