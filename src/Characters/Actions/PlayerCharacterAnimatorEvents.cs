/*
 * Drives the same boolean parameters on a list of Animators together, so several animated models
 * stay in one state. Run and Punch switch between running and punching. Death and Escape are end
 * states, guarded by checking only the first Animator. Reset clears all four flags so those states
 * can be entered again.
 */
using UnityEngine;
using System.Collections.Generic;
using Characters.Parameters;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

namespace Characters.Actions
{
    public class PlayerCharacterAnimatorEvents : MonoBehaviour
    {
        public List<Animator> Anim;

        public void Run(int state)
        {

            for (int i = 0; i < Anim.Count; i++)
            {
                Anim[i].SetBool("Punch", false);
                // A state other than 0 or 1 leaves Run as it was but still clears Punch.
                if (state == 0) { Anim[i].SetBool("Run", false); }
                if (state == 1) { Anim[i].SetBool("Run", true); }
            }
        }
        public void Punch(int state)
        {

            int scene = SceneManager.GetActiveScene().buildIndex;


            for (int i = 0; i < Anim.Count; i++)
            {
                // In the scene with build index 1, the first Animator is left out of punching and
                // keeps its Run value.
                if (scene == 1 && i == 0)
                {
                    continue;
                }
                Anim[i].SetBool("Run", false);
                if (state == 0) { Anim[i].SetBool("Punch", false); }
                if (state == 1) { Anim[i].SetBool("Punch", true); }
            }
        }
        public void Death()
        {
            // Death and Escape read Anim[0] only, so the list must not be empty. Once either flag
            // is set, further Death calls do nothing until Reset.
            if (Anim[0].GetBool("Death"))
            {
                return;
            }

            if (Anim[0].GetBool("Escape"))
            {
                return;
            }

            for (int i = 0; i < Anim.Count; i++)
            {
                Anim[i].SetBool("Punch", false);
                Anim[i].SetBool("Death", true);
                Anim[i].SetBool("Run", false);
            }
        }
        public void Escape()
        {
            if (Anim[0].GetBool("Death"))
            {
                return;
            }

            for (int i = 0; i < Anim.Count; i++)
            {
                Anim[i].SetBool("Punch", false);
                Anim[i].SetBool("Death", false);
                Anim[i].SetBool("Run", false);
                Anim[i].SetBool("Escape", true);
            }
        }
        public void Reset()
        {
            for (int i = 0; i < Anim.Count; i++)
            {
                Anim[i].SetBool("Punch", false);
                Anim[i].SetBool("Death", false);
                Anim[i].SetBool("Run", false);
                Anim[i].SetBool("Escape", false);
            }
        }



    }
}
