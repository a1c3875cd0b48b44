/*
 * Steps through a sequence of screens. Each Continue hides the current screen, shows the next one
 * if any, turns on the Kinect user map and uses the new index to choose what follows. Index 1 and
 * 2 write that level's PlayerPrefs settings, reload the current section and disable this object,
 * and any other index ends the sequence. Disabling the object turns mouse mode off and hides the
 * cursor.
 */
using UnityEngine;

public class FollowScreen : MonoBehaviour
{
	private int iCurrentScreen;
	
	public Transform[] screens;

	void OnDisable()
	{
		WELVEVELInput.instance.mouseMode = false;
		Cursor.visible = false;
	}
		
	public void Continue()
	{
		screens[iCurrentScreen].gameObject.SetActive(false);
				
		iCurrentScreen++;
		
		if (iCurrentScreen < screens.Length)
		{
			screens[iCurrentScreen].gameObject.SetActive(true);
		}

		KinectManager.Instance.displayUserMap = true;

		// The index starts at 0, so the first Continue selects case 1.
		switch (iCurrentScreen)
		{
		case 1:
			Game.instance.CURRENTLEVEL = "Level 2";
			PlayerPrefs.SetFloat("movingSpeedMul", 0.8f);
			PlayerPrefs.SetFloat("birdSpeed", 25);
			PlayerPrefs.SetFloat("timeBetweenBirds", 5);
			PlayerPrefs.SetInt("treeline0", 1);
			PlayerPrefs.SetInt("treeline1", 1);
			PlayerPrefs.SetInt("treeline2", 1);
			PlayerPrefs.SetInt("treeline3", 0);

			Game.instance.LoadSectionNum(Game.instance.currentSection);
			gameObject.SetActive(false);
			break;
		
		case 2:
			Game.instance.CURRENTLEVEL = "Level 3";
			PlayerPrefs.SetFloat("movingSpeedMul", 1.2f);
			PlayerPrefs.SetFloat("birdSpeed", 30);
			PlayerPrefs.SetFloat("timeBetweenBirds", 5);
			PlayerPrefs.SetInt("treeline0", 1);
			PlayerPrefs.SetInt("treeline1", 1);
			PlayerPrefs.SetInt("treeline2", 1);
			PlayerPrefs.SetInt("treeline3", 1);
			Game.instance.LoadSectionNum(Game.instance.currentSection);
			gameObject.SetActive(false);
			break;

		default:
			// Any other step saves the log and reloads scene 0.
			if (WELVEVELData.instance != null)
				WELVEVELData.instance.SaveAllDataToCSV();
			Application.LoadLevel(0);
			break;
		}
		
	}
}
