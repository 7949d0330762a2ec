using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TutorialSystem
{
    /// <summary>
    /// The tutorial of one scene. Steps: 0 scene entry, 1 first fight, 2 charge spent, 3 first cast
    /// after 2, 4 low health, 5 fatigue. A requested step shows its panel once, blocking play
    /// (StepBlock) until the player closes it with CloseStep; it is then complete, and the completed
    /// steps are saved per scene, so a done step stays done.
    /// </summary>
    public class TutorialSystemUpdater : MonoBehaviour
    {
        [Serializable]
        public class Step
        {
            /// <summary>
            /// Shown while the step blocks play; hidden otherwise.
            /// </summary>
            public GameObject Panel;

            /// <summary>
            /// The step has been asked for and waits to be shown (set by TutorialStep, or directly
            /// by a caller that prepares the step).
            /// </summary>
            [NonSerialized]
            public bool StepReady;

            /// <summary>
            /// The player has closed the step's panel; loaded from and saved to the prefs.
            /// </summary>
            [NonSerialized]
            public bool StepComplete;
        }

        public static TutorialSystemUpdater Instance { set; get; }

        public List<Step> Steps = new List<Step>();

        /// <summary>
        /// The panel on screen while a step blocks play; null when nothing blocks.
        /// </summary>
        public GameObject StepBlock { private set; get; }

        /// <summary>
        /// True once every step of this scene is complete.
        /// </summary>
        public bool TutorialEnd
        {
            get
            {
                for (int i = 0; i < Steps.Count; i++)
                {
                    if (!Steps[i].StepComplete)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        const int StepsCount = 6;

        /// <summary>
        /// Index of the step whose panel is up, or -1.
        /// </summary>
        private int CurrentStep = -1;

        private string SaveKey;

        void Awake()
        {
            Instance = this;
            SaveKey = "Tutorial_" + SceneManager.GetActiveScene().buildIndex;

            // Scenes set up without panels get a blank panel object for each step.
            while (Steps.Count < StepsCount)
            {
                Steps.Add(new Step());
            }
            int saved = AppSettings.PlayerPrefsLoader.HasKey(SaveKey) ? AppSettings.PlayerPrefsLoader.GetInt(SaveKey) : 0;
            for (int i = 0; i < Steps.Count; i++)
            {
                if (Steps[i].Panel == null)
                {
                    Steps[i].Panel = new GameObject("Step" + i);
                    Steps[i].Panel.transform.parent = transform;
                }
                Steps[i].Panel.SetActive(false);
                Steps[i].StepComplete = (saved & (1 << i)) != 0;
            }
        }

        void Update()
        {
            ShowNextStep();
        }

        /// <summary>
        /// Asks for step id. Callers may ask every frame: a complete step is ignored, and a step
        /// asked for while another one blocks waits for its turn.
        /// </summary>
        public void TutorialStep(int id)
        {
            if (id < 0 || id >= Steps.Count || Steps[id].StepComplete)
            {
                return;
            }
            Steps[id].StepReady = true;
            ShowNextStep();
        }

        /// <summary>
        /// The panel's close button: the step on screen becomes complete and is saved.
        /// </summary>
        public void CloseStep()
        {
            if (CurrentStep < 0)
            {
                return;
            }
            Step step = Steps[CurrentStep];
            step.StepComplete = true;
            step.StepReady = false;
            if (step.Panel != null)
            {
                step.Panel.SetActive(false);
            }
            CurrentStep = -1;
            StepBlock = null;
            SaveSteps();
        }

        /// <summary>
        /// Shows the first step that waits, when no step blocks.
        /// </summary>
        void ShowNextStep()
        {
            if (CurrentStep >= 0)
            {
                return;
            }
            for (int i = 0; i < Steps.Count; i++)
            {
                if (Steps[i].StepReady && !Steps[i].StepComplete)
                {
                    CurrentStep = i;
                    Steps[i].Panel.SetActive(true);
                    StepBlock = Steps[i].Panel;
                    Debug.Log("Tutorial step " + i);
                    return;
                }
            }
        }

        void SaveSteps()
        {
            int saved = 0;
            for (int i = 0; i < Steps.Count; i++)
            {
                if (Steps[i].StepComplete)
                {
                    saved |= 1 << i;
                }
            }
            AppSettings.PlayerPrefsLoader.SetInt(SaveKey, saved);
        }
    }
}
