/*
 * Fatigue timer that counts up while no tutorial step blocks it. Reaching EndTimer zeroes health,
 * shows the tired label, and sends the player to the city three seconds later.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using TutorialSystem;

namespace FatigueSystem
{
	public class fs_UI : MonoBehaviour
	{
		private float Timer;

		public Image Filler;

		public Text FSText;

		private bool end;

		public float EndTimer = 15f;

		private void Start()
		{
			fs_Main.UIElement = this;
			Timer = 0f;
		}

		private void Update()
		{
			if (!end && ((TutorialSystemUpdater.Instance == null) || (TutorialSystemUpdater.Instance != null && TutorialSystemUpdater.Instance.StepBlock == null)))
			{
				// Past 75% of EndTimer, for example 12 of 15 seconds, tutorial step 5 is requested
				// on every frame.
				if (TutorialSystemUpdater.Instance != null && (Timer / (EndTimer / 100f)) > 75f)
				{
					TutorialSystemUpdater.Instance.TutorialStep(5);
				}
				Timer += Time.deltaTime;
				FSText.text = Mathf.RoundToInt(Timer) + "/" + EndTimer;
				// This equals Timer / EndTimer, the fill fraction from 0 to 1.
				Filler.fillAmount = Timer / (EndTimer / 100f) / 100f;
				if (Timer >= EndTimer)
				{
					End();
				}
			}
		}

		private void End()
		{
			Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Health = 0;
			TiredLabel.Instance.Show();
			StartCoroutine(ToCityTimer());
			// end is never cleared here, so the timer stays stopped in this component.
			end = true;
			Timer = 0f;
		}

		private IEnumerator ToCityTimer()
		{
			while (true)
			{
				yield return new WaitForSeconds(3f);
				fs_Main.ToCity();
				break;
			}
		}

		public void AddTimer(float value)
		{
			Timer += value;
		}

		public void RestoreTimer()
		{
			Timer = 0f;
		}
	}
}
