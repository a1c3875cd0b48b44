/*
 * Steps through a list of question screens. Enabling it logs a question start when logging exists,
 * switches input to mouse mode with a visible cursor, and hides the Kinect user map.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestionScreen : MonoBehaviour
{
    public Transform[] screens;

    public Transform followUpScreen;

    public Text txtScore;

    int iCurrentScreen;

    // Use this for initialization
    void Start()
    {
        if (gameObject.activeInHierarchy)
        {
            KinectManager.Instance.displayUserMap = false;
        }
    }

    void OnEnable()
    {
        if (WELVEVELData.instance != null)
        {
            WELVEVELData.instance.Log(Game.instance.userID, "LL_QuestionStart", "1");
        }

        WELVEVELInput.instance.mouseMode = true;
        Cursor.visible = true;
        KinectManager.Instance.displayUserMap = false;
    }

    /// <summary>
    /// Hides the current screen and shows the next one if any remain. Either way, the follow-up
    /// screen appears and this object deactivates, so enabling it again logs another start.
    /// </summary>
    public void Continue()
    {
        screens[iCurrentScreen].gameObject.SetActive(false);

        iCurrentScreen++;

        if (iCurrentScreen < screens.Length)
        {
            screens[iCurrentScreen].gameObject.SetActive(true);
        }

        followUpScreen.gameObject.SetActive(true);
        gameObject.SetActive(false);
    }

    public void UpdateScore(int iScore)
    {
        txtScore.text = iScore.ToString();
    }
}
