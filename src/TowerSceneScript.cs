/*
 * Calls StartFaderOut on start and runs tutorial step 0 if it is not complete; the two public
 * methods pass sound names to AudioMain.
 */
using Audio;
using UnityEngine;
using UnityEngine.UI;

public class TowerSceneScript : MonoBehaviour
{
	private void Start()
	{
		FaderMain.Instance.StartFaderOut();
		if(!TutorialSystem.TutorialSystemUpdater.Instance.Steps[0].StepComplete)
		{
			TutorialSystem.TutorialSystemUpdater.Instance.TutorialStep(0);
		}
	}
	
	public void SoundAudio (string Sound)
	{
		AudioMain.PlaySound (Sound);
	}
	public void UIAudio (string Sound)
	{
		AudioMain.PlayUISound (Sound);
	}
}
