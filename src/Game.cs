using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Settings read through Game.instance.options. The keypad handlers in Update keep the three
/// volumes within 0 to 1.
/// </summary>
[System.Serializable]
public class Options
{
    public ResearchCondition condition;
    public DelayTimes delayTimes;

    public float FXVolume = 0.5f;
    public float musicVolume = 0.5f;
    public float ambientVolume = 0.5f;
}

// quick data structs and classes


[System.Serializable]
public class QuickAtomData
{
    public int numberOfProtons;
    public int numberOfElectrons;
    public int numberOfNeutrons;
    public float targetCharge;
    public bool isWin; // this is set by atom when it gets to negative or positive charge depending on particle
}

/// <summary>
/// Timings in seconds. Of these, Game itself reads only timeToShowFader.
/// </summary>
[System.Serializable]
public class DelayTimes
{
    public float timeToShowHelp = 5f;
    public float minTimeToShowHelp = 2f;
    public float delayBetweenQuestions = 2f;
    public float delayBetweenItemsWithinQuestion = 1f;
    public float delayBeforeWorkedExampleStarts = 2f;
    public float timeToShowFinalVector = 1f;
    public float timeToShowTraceVector = 1f;
    public float timeToShowFader = 0.5f;
    public float countDelayBetweenGlows = 0.3f;
    public float timeToShowActiveUniverse = 5f;
    public float timeBetweenLogPulses = 0.1f;
}

/// <summary>
/// Drives section loading, feedback animations and the researcher shortcuts. currentSection is an
/// index into levels.
/// </summary>
public class Game : MonoBehaviour
{ 
    /// <summary>
    /// Set in Awake, so other scripts can reach it from their own Start. If more than one Game
    /// wakes, the last one wins.
    /// </summary>
    public static Game instance; 
    public string userID = "test";
    public string displayName = "Test User";


    public Level[] levels;

    public int pretestSection;
    public int posttestSection;

    public GameObject ServerConnector;

    public bool PrintDebugsInGame;
    public bool isPaused;

    public SoundList sounds;
    public PrefabList prefabs;
    public Options options;
    public Text DebugPanel;

    public Vector3 cameraOffset;

    public Animation victoryAnimation;
    public Animation tryAgainAnimation;
    public Animation stageCompleteAnimation;


    public Transform objectsToBeDeleted;

    public bool isMouseActive = true;

    public bool acceptInputs = true;
    /// <summary>
    /// True while the LoadSection coroutine runs. LoadSectionNum, NextSection and PreviousSection
    /// do nothing while it is set.
    /// </summary>
    private bool changingSections;

    public int currentSection;
    public int currentSubsection;

    public float timeMod = 1f; 
    public float kMod = 1.5f;

    public TextMesh conditionTextDeleteMe;

    /// <summary>
    /// Section loading waits for the first Update, by which time every object present at scene
    /// start has run its Start.
    /// </summary>
    private bool firstUpdate = true;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// OnDisable checks the same flag, so subscribe and unsubscribe stay paired only if the flag is
    /// unchanged in between.
    /// </summary>
    void OnEnable()
    {
        //only sub if we are printing debugs in game
        if (PrintDebugsInGame)
        {
            //to check for error messages
            Application.logMessageReceived += PrintLogs;
        }
    }

    void OnDisable()
    {
        //only sub if we are printing debugs in game
        if (PrintDebugsInGame)
        {
            //to check for error messages
            Application.logMessageReceived -= PrintLogs;
        }
    }

    /// <summary>
    /// Each message replaces the panel text, so only the latest log and its stack trace are shown.
    /// </summary>
    void PrintLogs(string logString, string stackTrace, LogType type)
    {
        DebugPanel.text = logString + " \n " + stackTrace;
    }

	private Text txtLevel;

    // Use this for initialization
    void Start()
    {
		// Requires an object at UI/txtCurrentLevel with a Text component. Without it,
		// UpdateLevelText throws.
		txtLevel = GameObject.Find ("UI/txtCurrentLevel").GetComponent<Text> ();
		UpdateLevelText ();

        //Load Players Game Prefs
        //Load Session ID

        if (WELVEVELData.instance != null)
            WELVEVELData.customEpoch = new System.DateTime(2013, 10, 1, 0, 0, 0, System.DateTimeKind.Utc);

        if (WELVEVELData.instance != null && PlayerPrefs.GetString("SessionID") != string.Empty)
        {
            WELVEVELData.instance.sessionID = PlayerPrefs.GetString("SessionID");
            WELVEVELData.instance.sessionIDSet = true;
            Debug.Log("Session ID in player prefs is : " + WELVEVELData.instance.sessionID);
        }
        else
        {
            Debug.Log("No session ID stored in player prefs.");
        }
      }


   /// <summary>
   /// Only marks the session ID as set. It yields once so it can run as a coroutine.
   /// </summary>
   public IEnumerator SetToken()
    {
        
        WELVEVELData.instance.sessionIDSet = true;
        

        yield return null;
    }

    public void StageCompleteFeedback()
    {
        StartCoroutine("DoStageComplete");
    }

    /// <summary>
    /// Blocks input until the animation stops. With no animation assigned, it returns before
    /// playing sound or touching input.
    /// </summary>
    public IEnumerator DoStageComplete()
    {
        if (stageCompleteAnimation == null)
            yield break;



        Debug.Log("STAGE COMPLETE");

        acceptInputs = false;
        stageCompleteAnimation.gameObject.SetActive(true);
        stageCompleteAnimation.Play();

        if (sounds.success != null)
        {
            AudioSource.PlayClipAtPoint(sounds.success, Camera.main.transform.position, instance.options.FXVolume);
        }

        while (stageCompleteAnimation.isPlaying)
        {
            Debug.Log("STAGE COMPLETE is " + stageCompleteAnimation.isPlaying);

            yield return null;

        }

        acceptInputs = true;

        stageCompleteAnimation.gameObject.SetActive(false);
        yield return null;
    }

    public void VictoryFeedback()
    {
        StartCoroutine("DoVictory");
    }



    /// <summary>
    /// Restores the input state saved at the start rather than forcing it on, so a lock already in
    /// place when this began stays in place.
    /// </summary>
    public IEnumerator DoVictory()
    {
        // save the current state of accepting inputs for restore
        // after animation is over
        bool previousInputState = Game.instance.acceptInputs;

        // do not accept inputs during an animation
        Game.instance.acceptInputs = false;

        // if the success object is set
        if (sounds.success != null)
        {
            // play the success noise
            AudioSource.PlayClipAtPoint(sounds.success, Camera.main.transform.position, instance.options.FXVolume);
        }

        // if no animation is specified
        if (victoryAnimation == null)
        {
            // end coroutine here
            yield return null;
        }
        else
        {
            // animation has been specified so play it
            victoryAnimation.gameObject.SetActive(true);
            victoryAnimation.Play();

            // yield until animation is done
            while (victoryAnimation.isPlaying)
            {
                yield return null;
            }

            // disable victory animation
            victoryAnimation.gameObject.SetActive(false);

        }

        // reset state of accepting inputs
        Game.instance.acceptInputs = previousInputState;
    }

    public void TryAgainFeedback()
    {
        StartCoroutine("DoTryAgain");
    }

    public IEnumerator DoTryAgain()
    {
        // save the current state of accepting inputs for restore
        // after animation is over
        bool previousInputState = Game.instance.acceptInputs;

        // do not accept inputs during an animation
        Game.instance.acceptInputs = false;

        if (sounds.failure != null)
        {
            AudioSource.PlayClipAtPoint(sounds.failure, Camera.main.transform.position, instance.options.FXVolume);
        }

        // if no animation is specified
        if (tryAgainAnimation == null)
        {
            yield return null;
        }
        else
        {

            // setup animation
            tryAgainAnimation.gameObject.SetActive(true);
            // Plays the "Take 001" state backwards at double speed from its end. A 1.5 s clip
            // finishes in 0.75 s.
            tryAgainAnimation["Take 001"].speed = -2;
            tryAgainAnimation["Take 001"].time = tryAgainAnimation["Take 001"].length;
            tryAgainAnimation.Play();

            // wait for animation to finish
            while (tryAgainAnimation.isPlaying)
            {
                yield return null;
            }
        }

        // revert state of accepting inputs
        Game.instance.acceptInputs = previousInputState;
    }



    // Update is called once per frame
    void Update()
    {
        if (firstUpdate)
        {
            StartCoroutine("LoadSection", currentSection);
            StartCoroutine("SetToken");
            firstUpdate = false;
        }

        // Shows the condition as 1 to 4 in the order None, Observational, Interactive, Gamified.
        // Any other value leaves the text as it was.
        if (conditionTextDeleteMe != null)
        {
            if (options.condition == ResearchCondition.None)
            {
                conditionTextDeleteMe.text = "1";
            }
            else if (options.condition == ResearchCondition.Observational)
            {
                conditionTextDeleteMe.text = "2";
            }
            else if (options.condition == ResearchCondition.Interactive)
            {
                conditionTextDeleteMe.text = "3";
            }
            else if (options.condition == ResearchCondition.Gamified)
            {
                conditionTextDeleteMe.text = "4";
            }
        }

        // These shortcuts need Ctrl held. Q further down works only when Ctrl is not held.
        if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
            if (Input.GetKeyDown(KeyCode.R))
            {
                levels[currentSection].Reset();
            }

        if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
            if (Input.GetKeyDown(KeyCode.I))
            {
                if (WELVEVELData.instance != null)
                    WELVEVELData.instance.SaveAllDataToCSV();
                Application.LoadLevel(0);
            }

        if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
            if (Input.GetKeyDown(KeyCode.L))
            {
                #region Cursor lock
                Screen.lockCursor = !Screen.lockCursor;
                Cursor.visible = true;
                #endregion
            }

        if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                //before moving the section we Log
                if (WELVEVELData.instance != null)
                    WELVEVELData.instance.Log(instance.userID, "ResearcherPreviousSection", string.Empty);
                
                // Data is written to CSV before the move, so events logged so far are saved even
                // if the section change is refused.
                if (WELVEVELData.instance != null)
                    WELVEVELData.instance.SaveAllDataToCSV();
               
                PreviousSection();
            }
        if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
            if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                //before moving the section we Log
                if (WELVEVELData.instance != null)
                    WELVEVELData.instance.Log(instance.userID, "ResearcherNextSection", string.Empty);

                if (WELVEVELData.instance != null)
                    WELVEVELData.instance.SaveAllDataToCSV();
           
                NextSection();
            }

        // Reloads the active scene, discarding all state held in this instance.
        if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
            if (Input.GetKeyDown(KeyCode.F12))
            {
                // restart game

                //before moving the section we Log
                if (WELVEVELData.instance != null)
                {
                    WELVEVELData.instance.Log(instance.userID, "NewSession", string.Empty);
                    WELVEVELData.instance.SaveAllDataToCSV();
                }

                // restart game
                Application.LoadLevel(Application.loadedLevel);
               
            }

        if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
            if (Input.GetKeyDown(KeyCode.T))
            {
                // restart section
                 
                    if (WELVEVELData.instance != null)
                        WELVEVELData.instance.Log(instance.userID, "RestartSection", string.Empty);
                
                    // Goes through LoadSectionNum, so the restart is ignored while a load is
                    // running or if the section does not match the condition.
                    LoadSectionNum(currentSection);
            }

        //quit with Q when no control key is held
        if (!Input.GetKey(KeyCode.LeftControl) && !Input.GetKey(KeyCode.RightControl))
            if (Input.GetKeyDown(KeyCode.Q))
            {
                
                    if (WELVEVELData.instance != null)
                    {
                        WELVEVELData.instance.Log(instance.userID, "ResearcherQuit", string.Empty);
                        WELVEVELData.instance.SaveAllDataToCSV();
                    }

                    StopAllCoroutines();
                    Application.Quit();
                


            }
        //----------------New Key Binding

        if (Input.GetKeyDown(KeyCode.KeypadPlus))
        {
            // Each press moves all three volumes by 0.1 and clamps them to 0..1, e.g. 0.95 becomes
            // 1. Only the camera's AudioSource is updated here; FX volume is read each time a clip
            // plays.
            instance.options.ambientVolume += .1f;
            instance.options.FXVolume += .1f;
            instance.options.musicVolume += .1f;
            instance.options.ambientVolume = Mathf.Clamp01(instance.options.ambientVolume);
            instance.options.FXVolume = Mathf.Clamp01(instance.options.FXVolume);
            instance.options.musicVolume = Mathf.Clamp01(instance.options.musicVolume);
            if (Camera.main.gameObject.GetComponent<AudioSource>() != null)
                Camera.main.gameObject.GetComponent<AudioSource>().volume = instance.options.ambientVolume;
        }

        if (Input.GetKeyDown(KeyCode.KeypadMinus))
        {
            instance.options.ambientVolume -= .1f;
            instance.options.FXVolume -= .1f;
            instance.options.musicVolume -= .1f;
            instance.options.ambientVolume = Mathf.Clamp01(instance.options.ambientVolume);
            instance.options.FXVolume = Mathf.Clamp01(instance.options.FXVolume);
            instance.options.musicVolume = Mathf.Clamp01(instance.options.musicVolume);
            if (Camera.main.gameObject.GetComponent<AudioSource>() != null)
                Camera.main.gameObject.GetComponent<AudioSource>().volume = instance.options.ambientVolume;
        }

    }

    /// <summary>
    /// Stops every coroutine on Game, including feedback animations and a running LoadSection, then
    /// destroys the children of objectsToBeDeleted.
    /// </summary>
    public void GarbageCollection()
    {
        StopAllCoroutines();

        foreach (Transform child in objectsToBeDeleted)
        {
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// sectionToLoad must be a valid index into levels. changingSections stays true from the first
    /// line until the level is about to be reset, so a level's Reset can move on to another section.
    /// </summary>
    public IEnumerator LoadSection(int sectionToLoad)
    {
        changingSections = true;

        // log the section being loaded
        if (WELVEVELData.instance != null)
            WELVEVELData.instance.Log(instance.userID, "LoadSection", levels[sectionToLoad].name);



        // stop music for previous section
        if (Camera.main.GetComponent<AudioSource>() != null)
            Camera.main.GetComponent<AudioSource>().Stop();


        Debug.Log("Loading Section " + sectionToLoad + ".");

        UpdateLevelText();

        // The wait comes before levels are hidden, so the previous section stays visible for
        // timeToShowFader seconds.
        yield return new WaitForSeconds(instance.options.delayTimes.timeToShowFader);

        for (int i = 0; i < levels.Length; i++)
        {
            levels[i].gameObject.SetActive(false);
        }

        GarbageCollection();

        Level sectionLevel = levels[sectionToLoad];
        sectionLevel.gameObject.SetActive(true);

        //Teleport to specific section
        Camera.main.transform.position = sectionLevel.transform.position + cameraOffset;

        // Level.Reset clears objectsToBeDeleted again and logs LevelReset.
        changingSections = false;
        sectionLevel.Reset();
    }

    private void UpdateLevelText()
    {
		// Reads "Mode A - Level 1" in the scene named GameA and "Mode B - ..." in any other scene.
		txtLevel.text = (SceneManager.GetActiveScene ().name == "GameA" ? "Mode A" : "Mode B") + " - " + CURRENTLEVEL;
    }

    /// <summary>
    /// Loads only a section that exists and matches the current condition. Any other index is just
    /// logged.
    /// </summary>
    public void LoadSectionNum(int sectionToLoad)
    {
        if (changingSections)
        {
            Debug.Log("Load Cancelled - Still changing sections");
            return;
        }

        if (sectionToLoad >= 0 && sectionToLoad < levels.Length)
        {
            if (!levels[sectionToLoad].IsCondition(instance.options.condition))
            {
                Debug.Log("Error: Trying to load section " + sectionToLoad + " which is not condition " + instance.options.condition + ".");
                return;
            }

            currentSection = sectionToLoad;
            currentSubsection = 0;
            StartCoroutine("LoadSection", currentSection);
			UpdateLevelText ();
        }
        else
        {
            Debug.Log("Error: Trying to load section " + sectionToLoad + " which does not exist.");
        }

        
    }

    public string CURRENTLEVEL = "Level 1";

    /// <summary>
    /// Skips non-matching sections by recursion. Moving past the last section loads scene 0. With 5
    /// levels and currentSection 3, if level 4 does not match, the next call loads scene 0.
    /// </summary>
    public void NextSection()
    {

        // dont load a new section if im already changing sections
        if (changingSections)
            return;

        // go to the next section
        if (currentSection >= levels.Length - 1)
        {

            // end the experiment
            if (WELVEVELData.instance != null)
                WELVEVELData.instance.SaveAllDataToCSV();
            Application.LoadLevel(0);

            // return
            return;

        }
        else
        {
            currentSection += 1;
            currentSubsection = 0;

            // if current level is not condition
            if (!levels[currentSection].IsCondition(instance.options.condition))
            {
                acceptInputs = true;
                NextSection();
            }
            else
            {
                StartCoroutine("LoadSection", currentSection);
            }

        }

    }

    /// <summary>
    /// Steps back over non-matching sections, never below 0. With currentSection 2 and sections 1
    /// and 0 not matching, it stays at 2 and loads nothing.
    /// </summary>
    public void PreviousSection()
    {

        // dont load a new section if im already changing sections
        if (changingSections)
            return;
        else if (currentSection < 1)
            return;


        currentSection -= 1;
        currentSubsection = 0;

        // if current level is not condition
        if (!levels[currentSection].IsCondition(instance.options.condition))
        {
            PreviousSection();
            // nothing earlier matched: stay on the section this step started from
            if (!levels[currentSection].IsCondition(instance.options.condition))
                currentSection += 1;
        }
        else
        {
            StartCoroutine("LoadSection", currentSection);
        }
    }

    public bool ConfirmReset()
    {
        return true;
    }

    /// <summary>
    /// Loads section 0 without the condition check or the changingSections guard used by
    /// LoadSectionNum.
    /// </summary>
    public void Reset()
    {
        // reset the first section
        currentSection = 0;
        currentSubsection = 0;

        // reset the game and switch levels to the first condition

        StartCoroutine("LoadSection", currentSection);
    }

}
