/*
 * Runs a level where movement of the player's hips or feet adds negative charge to a hand ion, and
 * each question sets starting charges on the hand and an orb ion. Reset picks the research
 * condition: Control goes straight to the next section, Observational plays scripted worked
 * examples through RunSimulation, and Interactive or Gamified show help and then let the player
 * act through DoInteraction. Each frame Update feeds AddScuff from Kinect samples or the
 * researcher's S key, while decayScuff drains the shared scuffLevel; whenever scuffLevel passes 1
 * it resets and the hand gains one negative. Won questions are flagged by DoVictory, skipped by
 * NextQuestion and PrevQuestion, and once IsAllWin holds, DoWinGame ends the level.
 */
using UnityEngine;
using System.Collections;
using System;

[System.Serializable]
public class SparkLevel : Level {

    /// <summary>
    /// One scripted step of a worked example: the hand is eased toward target for time seconds,
    /// then, if scuffAtLocationAmount is above zero, scuffed until its charge has fallen by that
    /// many.
    /// </summary>
    [System.Serializable]
    public class WorkedExampleMovement
    {
        public Vector3 target;
        public float time;
        public int scuffAtLocationAmount;
    }

    /// <summary>
    /// The movements for one question; workedExamples is read at index currentQuestion, so it needs
    /// an entry for every question that can play as a worked example.
    /// </summary>
    [System.Serializable]
    public class WorkedExampleData
    {
        public WorkedExampleMovement[] movements;
    }

    /// <summary>
    /// Starting ion counts for one question. isWin is set by DoVictory, cleared by Reset, and read
    /// by NextQuestion, PrevQuestion and IsAllWin to skip questions already solved.
    /// </summary>
    [System.Serializable]
    public class Question
    {
        public int handStartPositives;
        public int handStartNegatives;
        public int orbStartPositives = 20;
        public int orbStartNegatives;
        public bool isWin = false;
    }

    public TextMesh tempOutputTextDeleteMe;

    /// <summary>
    /// When false, the hand follows users[0].worldPosition directly; when true, the Kinect hand is
    /// mapped to the screen unless mouse mode is on. ShowHelp also shows help card 1 only when this
    /// is true.
    /// </summary>
    public bool useGlobalSpace = true;
    /// <summary>
    /// Recomputed in Update from the hand's x position; Kinect scuffs and DoFakeScuff both do
    /// nothing outside the zone.
    /// </summary>
    public bool inScuffZone = false;
    public GameObject interactiveHelpCards;
    public GameObject specialCursor;
    /// <summary>
    /// Horizontal bounds of the room rectangle used when mapping the Kinect hand; the defaults give
    /// a width of 1.9.
    /// </summary>
    public float roomMin = -0.75f;
    public float roomMax = 1.15f;
    public SmallMeter meter;
    public SL_ForceBarGraph FGraph;

    /// <summary>
    /// Progress toward the next added charge. decayScuff clamps it to 0..1 every frame, so it goes
    /// above 1 only briefly inside AddScuff.
    /// </summary>
    public float scuffLevel = 0f;

    /// <summary>
    /// Amount removed per second; at 0.1 a full level of 1 drains in 10 seconds.
    /// </summary>
    public float scuffDecayRate = 0.1f;

    /// <summary>
    /// Amount added by each AddScuff call. Because the level must go above 1, at 0.1 it takes about
    /// eleven adds in quick succession to add a charge, and more if decay acts between them.
    /// </summary>
    public float scuffAddRate = 0.1f;

    /// <summary>
    /// Fraction of the remaining distance covered each frame in a worked example; at 0.1, ten
    /// frames cover about 65% of the gap (1 - 0.9^10).
    /// </summary>
    public float moveSpeed = 0.1f;

    public Transform hand;
    public Transform orb;

    public GameObject scuffNotifier;

    public Texture2D scuffNotifier_on;
    public Texture2D scuffNotifier_off;

    public EquationBalancer forceEquation;

    public Question[] questions;

    /// <summary>
    /// Kept within 0..questions.Length-1 by the wrap-around in NextQuestion and PrevQuestion.
    /// </summary>
    public int currentQuestion = 0;

    public WorkedExampleData[] workedExamples;

    public TextMesh questionNumber;

    /// <summary>
    /// Objects switched off by Reset for the Gamified, Interactive and Observational conditions
    /// respectively.
    /// </summary>
    public GameObject[] NarrativeOffElements;
    public GameObject[] InteractiveOffElements;
    public GameObject[] ObservationalOffElements;

    /// <summary>
    /// One clip is picked at random for each scuff; null entries are skipped and an empty array
    /// plays nothing.
    /// </summary>
    public AudioClip[] scuffSounds;

    /// <summary>
    /// Time of the last cursor-location log, used to space out log pulses.
    /// </summary>
    private float lastLocationSave;

    /// <summary>
    /// Minimum seconds between Kinect joint samples, so the movement test compares positions about
    /// this far apart in time.
    /// </summary>
    public float timeBetweenKinectChecks = 0.1f;
    /// <summary>
    /// Distance a hip or foot must move between two samples to count as a scuff.
    /// </summary>
    public float distanceFootMovement = 0.1f;

    /// <summary>
    /// Offset added to the camera's x; the hand is in the scuff zone while its x is below camera x
    /// plus this value.
    /// </summary>
    public float scuffRange = 25f;

    /// <summary>
    /// Previous and current samples for each tracked joint; Update shifts current into last before
    /// reading a new sample.
    /// </summary>
    private Vector3 lastUserKinectLeftHipPosition;
    private Vector3 currentUserKinectLeftHipPosition;

    private Vector3 lastUserKinectRightHipPosition;
    private Vector3 currentUserKinectRightHipPosition;

    private Vector3 lastUserKinectLeftFootPosition;
    private Vector3 currentUserKinectLeftFootPosition;

    private Vector3 lastUserKinectRightFootPosition;
    private Vector3 currentUserKinectRightFootPosition;

    private float lastKinectCheck;

    /// <summary>
    /// True while WorkedExample runs, so DoSuccess does not advance the question; RunSimulation
    /// advances it instead.
    /// </summary>
    private bool inWorkedExample;

    /// <summary>
    /// Seeds only the left hip samples and the check timer when a Kinect skeleton is already
    /// present; the other joints start from their default vectors.
    /// </summary>
    void Start(){
        if (WELVEVELInput.instance != null)
        {
            if (WELVEVELInput.instance.Kinected)
            {
                lastKinectCheck = Time.time;
                if (WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].worldSkeleton != null)
                {
                    currentUserKinectLeftHipPosition = WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].worldSkeleton.LeftHip;
                    lastUserKinectLeftHipPosition = WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].worldSkeleton.LeftHip;
                }
            }
        }
    }

    void Update(){
        #region DEBUG CONTROLS
        // Ctrl+Right and Ctrl+Left move between questions, and S logs a researcher scuff and runs
        // DoFakeScuff while inputs are accepted.
        if ((Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) && Input.GetKeyDown(KeyCode.RightArrow))
        {
            NextQuestion();
        }
        else if ((Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) && Input.GetKeyDown(KeyCode.LeftArrow))
        {
            PrevQuestion();
        }
        else if (Input.GetKeyDown(KeyCode.S))
        {
            if (WELVEVELData.instance != null)
            {
                WELVEVELData.instance.Log(Game.instance.userID, "SL_ResearcherAddScuff", string.Empty);
            }
            if (Game.instance.acceptInputs)
            {
                // Started and stopped by name so that a run already in progress is stopped before
                // a new one starts.
                StopCoroutine("DoFakeScuff");
                StartCoroutine("DoFakeScuff");
            }
        }
        #endregion

        // The meter mirrors the force equation's E every frame, before any input handling.
        meter.meterValue = forceEquation.E;
        decayScuff();

        if (WELVEVELInput.instance != null)
        {
            if (Game.instance.acceptInputs)
            {
                // Samples joints only once timeBetweenKinectChecks has passed; the timer resets
                // only when a skeleton is present.
                if (Time.time - lastKinectCheck > timeBetweenKinectChecks)
                {
                    if (WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].worldSkeleton != null)
                    {
                        lastKinectCheck = Time.time;
                        lastUserKinectLeftHipPosition = currentUserKinectLeftHipPosition;
                        currentUserKinectLeftHipPosition = WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].worldSkeleton.LeftHip;

                        lastUserKinectRightHipPosition = currentUserKinectRightHipPosition;
                        currentUserKinectRightHipPosition = WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].worldSkeleton.RightHip;

                        lastUserKinectLeftFootPosition = currentUserKinectLeftFootPosition;
                        currentUserKinectLeftFootPosition = WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].worldSkeleton.LeftFoot;

                        lastUserKinectRightFootPosition = currentUserKinectRightFootPosition;
                        currentUserKinectRightFootPosition = WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].worldSkeleton.RightFoot;

                        // The else-if chain adds at most one scuff per sample, testing the right
                        // hip, left hip, right foot and left foot in that order, and only while
                        // the hand is in the scuff zone.
                        if (Vector3.Distance(lastUserKinectRightHipPosition, currentUserKinectRightHipPosition) > distanceFootMovement && inScuffZone)
                        {
                            Debug.Log("Right Knee Scuff: " + lastUserKinectRightHipPosition + "|"  + currentUserKinectRightHipPosition + "|" 
                                + Vector3.Distance(lastUserKinectRightHipPosition, currentUserKinectRightHipPosition) );
                            AddScuff();
                        }
                        else
                        if (Vector3.Distance(lastUserKinectLeftHipPosition, currentUserKinectLeftHipPosition) > distanceFootMovement && inScuffZone)
                        {
                            Debug.Log("Left Knee Scuff: " + lastUserKinectLeftHipPosition + "|"  + currentUserKinectLeftHipPosition + "|" 
                                + Vector3.Distance(lastUserKinectLeftHipPosition, currentUserKinectLeftHipPosition) );
                            AddScuff();
                        }
                        else
                        if (Vector3.Distance(lastUserKinectRightFootPosition, currentUserKinectRightFootPosition) > distanceFootMovement && inScuffZone)
                        {
                            Debug.Log("Right Foot Scuff: " + lastUserKinectRightFootPosition + "|"  + currentUserKinectRightFootPosition + "|"
                                + Vector3.Distance(lastUserKinectRightFootPosition, currentUserKinectRightFootPosition) );
                            AddScuff();
                        }
                        else
                        if (Vector3.Distance(lastUserKinectLeftFootPosition, currentUserKinectLeftFootPosition) > distanceFootMovement && inScuffZone)
                        {
                            Debug.Log("Left Foot Scuff: " + lastUserKinectLeftFootPosition + "|"  + currentUserKinectLeftFootPosition + "|"
                                + Vector3.Distance(lastUserKinectLeftFootPosition, currentUserKinectLeftFootPosition) );
                            AddScuff();
                        }
                    }
                }
            }
        }

        // Outside the Observational condition the hand follows the player and the scuff zone is
        // updated; in Observational, inScuffZone keeps its last value.
        if (Game.instance.options.condition != ResearchCondition.Observational)
        {
            if (Game.instance.acceptInputs)
            {
                // Logs the cursor position once per timeBetweenLogPulses while inputs are
                // accepted.
                if (Time.time - lastLocationSave > Game.instance.options.delayTimes.timeBetweenLogPulses)
                {
                    if (WELVEVELData.instance != null)
                    {
                        WELVEVELData.instance.Log(Game.instance.userID, "SL_CursorLocation", WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].worldPosition.ToString());
                    }
                    lastLocationSave = Time.time;
                }

                WELVEVELInput.instance.HideCursor();
                if (!useGlobalSpace)
                {
                    // Without global space, the hand is placed directly at users[0]'s world
                    // position.
                    hand.transform.position = WELVEVELInput.instance.users[0].worldPosition;
                }
                else
                {
                    if (WELVEVELInput.instance.mouseMode)
                    {
                        hand.transform.position = WELVEVELInput.instance.users[0].worldPosition;
                    }
                    else
                    {
                        // Kinect hand mapping: the main hand's x and y are placed within a room
                        // rectangle and passed, with a screen rectangle, to relativeRectPosition,
                        // and the resulting screen point is turned back into a world position.
                        Vector3 position;
                        Vector2 handPoint;
                        if (WELVEVELInput.instance.users[0].mainHand == WELVEVELInput.KinectUser.Hand.Right)
                        {
                            handPoint = new Vector2(WELVEVELInput.instance.users[0].worldSkeleton.RightHand.x, WELVEVELInput.instance.users[0].worldSkeleton.RightHand.y);
                        }
                        else
                        {
                            handPoint = new Vector2(WELVEVELInput.instance.users[0].worldSkeleton.LeftHand.x, WELVEVELInput.instance.users[0].worldSkeleton.LeftHand.y);
                        }
                        // The room rectangle starts at roomMin on x with width |roomMax -
                        // roomMin|, and starts at head height on y with a height equal to the
                        // head-to-hips distance.
                        Rect roomRect = new Rect(roomMin, WELVEVELInput.instance.users[0].worldSkeleton.Head.y,
                                        Mathf.Abs(roomMax - roomMin), Mathf.Abs(WELVEVELInput.instance.users[0].worldSkeleton.Head.y - WELVEVELInput.instance.users[0].worldSkeleton.Hips.y));
                        // The screen rectangle runs from the left edge to the orb's on-screen x,
                        // over the full screen height.
                        Rect screenRect = new Rect(0, 0, Camera.main.WorldToScreenPoint(orb.transform.position).x, Screen.height);
                        Vector2 screenPoint = WELVEVELInput.relativeRectPosition(handPoint, roomRect, screenRect, true);
                        position = new Vector3(screenPoint.x, screenPoint.y, WELVEVELInput.instance.cursorOptions.cursorScreenPlane);
                        position = Camera.main.ScreenToWorldPoint(position);
                        // Only the mapped x is kept: y is replaced with the user's world y and z
                        // with the cursor plane.
                        position = new Vector3(position.x, WELVEVELInput.instance.users[0].worldPosition.y, WELVEVELInput.instance.cursorOptions.cursorScreenPlane);
                        hand.transform.position = position;

                        // When the debug text mesh is assigned, it lists the raw hand point, the
                        // mapped screen point, the final position and both rectangles.
                        if (tempOutputTextDeleteMe != null)
                        {
                            tempOutputTextDeleteMe.text = string.Empty;
                            tempOutputTextDeleteMe.text += "\n tp:" + handPoint.ToString();
                            tempOutputTextDeleteMe.text += "\n sc:" + screenPoint.ToString();
                            tempOutputTextDeleteMe.text += "\n hc:" + position.ToString();
                            tempOutputTextDeleteMe.text += "\n rb:" + roomRect.ToString();
                            tempOutputTextDeleteMe.text += "\n sb:" + screenRect.ToString();
                        }
                    }
                }
            }

            // Swaps the notifier texture to match the zone; either texture may be unassigned, and
            // then that swap is skipped.
            if (hand.transform.position.x < Camera.main.transform.position.x + scuffRange)
            {
                inScuffZone = true;
                if (scuffNotifier != null && scuffNotifier_on != null)
                {
                    scuffNotifier.GetComponent<Renderer>().material.mainTexture = scuffNotifier_on;
                }
            }
            else
            {
                inScuffZone = false;
                if (scuffNotifier != null && scuffNotifier_off != null)
                {
                    scuffNotifier.GetComponent<Renderer>().material.mainTexture = scuffNotifier_off;
                }

            }
        }
    }

    /// <summary>
    /// Adds one step of the default scuffAddRate.
    /// </summary>
    public void AddScuff()
    {
        AddScuff(scuffAddRate);
    }


    /// <summary>
    /// Logs the level before the add, raises scuffLevel, plays a scuff sound, converts a level
    /// above 1 into one extra negative on the hand ion, and redraws the force graph.
    /// </summary>
    public void AddScuff(float amountToAdd)
    {

        SL_Ion handIon = hand.gameObject.GetComponent<SL_Ion>();

        if (WELVEVELData.instance != null)
        {
            WELVEVELData.instance.Log(Game.instance.userID, "SL_ScuffedFeet", scuffLevel.ToString());
        }

        scuffLevel += amountToAdd;

        if (scuffSounds.Length > 0)
        {
            int scuffIndex = UnityEngine.Random.Range(0, scuffSounds.Length);
            if (scuffSounds[scuffIndex] != null)
            {
                AudioSource.PlayClipAtPoint(scuffSounds[scuffIndex], Camera.main.transform.position, Game.instance.options.FXVolume);
            }
        }

        // Example: from 0.95, adding 0.1 gives 1.05, so a zap plays, numberOfNegatives rises by
        // one and the level restarts at 0 rather than carrying the 0.05 over.
        if (scuffLevel > 1f)
        {
            if (Game.instance.sounds.zap != null)
            {
                AudioSource.PlayClipAtPoint(Game.instance.sounds.zap, Camera.main.transform.position, Game.instance.options.FXVolume);
            }

            handIon.numberOfNegatives++;
            handIon.UpdateChargeText();
            scuffLevel = 0f;
            if (WELVEVELData.instance != null)
            {
                WELVEVELData.instance.Log(Game.instance.userID, "SL_AddChargeByScuff", hand.gameObject.GetComponent<SL_Ion>().charge.ToString());
            }
        }

        // The graph shows the size of the hand's charge plus the pending scuff while the charge is
        // negative, and only the scuff level otherwise; decayScuff uses the same rule.
        if (hand.gameObject.GetComponent<SL_Ion>().charge < 0)
        {
            FGraph.SetGraph(Mathf.Abs(hand.gameObject.GetComponent<SL_Ion>().charge) + scuffLevel);
        }
        else
        {
            FGraph.SetGraph(Mathf.Abs(scuffLevel));
        }
                
    }

    /// <summary>
    /// Runs every frame from Update. Example: with rate 0.1 at 60 frames per second, each frame
    /// removes about 0.0017, so a level of 0.5 reaches 0 after about 5 seconds, where the clamp
    /// holds it.
    /// </summary>
    public void decayScuff()
    {
        scuffLevel -= scuffDecayRate * Time.deltaTime;
        scuffLevel = Mathf.Clamp01(scuffLevel);
        if (hand.gameObject.GetComponent<SL_Ion>().charge < 0)
        {
            FGraph.SetGraph(Mathf.Abs(hand.gameObject.GetComponent<SL_Ion>().charge) +scuffLevel);
        }else{
            FGraph.SetGraph(Mathf.Abs(scuffLevel));
        }
    }

    /// <summary>
    /// Restores the meter, hand position, question index and win flags before base.Reset, starts
    /// the looping lab ambience, then starts the flow chosen by the research condition.
    /// </summary>
    public override void Reset()
    {
        
        if (meter != null)
        {
            meter.meterValue = 0f;
        }
        hand.position = hand.gameObject.GetComponent<SL_DragIon>().startPosition;
        currentQuestion = 0;
        for (int i = 0; i < questions.Length; i++)
        {
            questions[i].isWin = false;
        }
        base.Reset();

        if (Game.instance.sounds.labAmbience != null && Camera.main.gameObject.GetComponent<AudioSource>() != null)
        {
            Camera.main.gameObject.GetComponent<AudioSource>().clip = Game.instance.sounds.labAmbience;
            Camera.main.gameObject.GetComponent<AudioSource>().loop = true;
            Camera.main.gameObject.GetComponent<AudioSource>().volume = Game.instance.options.ambientVolume;
            Camera.main.gameObject.GetComponent<AudioSource>().Play();
        }

        // Control leaves the level at once; Interactive and Gamified share DoInteraction and
        // differ only in which objects they hide.
        if (Game.instance.options.condition == ResearchCondition.Control)
        {
            Game.instance.NextSection();
        }
        else
            if (Game.instance.options.condition == ResearchCondition.Observational)
            {
                foreach (GameObject go in ObservationalOffElements)
                {
                    go.SetActive(false);
                }
                
                StartCoroutine("RunSimulation");
            }
            else
                if (Game.instance.options.condition == ResearchCondition.Interactive)
                {
                    foreach (GameObject go in InteractiveOffElements)
                    {
                        go.SetActive(false);
                    }
                    StartCoroutine("DoInteraction");
                }
                else
                    if (Game.instance.options.condition == ResearchCondition.Gamified)
                    {
                        foreach (GameObject go in NarrativeOffElements)
                        {
                            go.SetActive(false);
                        }
                        StartCoroutine("DoInteraction");
                    }
    }

    /// <summary>
    /// The question label is built from currentQuestion rather than the argument, so callers set
    /// currentQuestion first; the parameterless overload does so.
    /// </summary>
    public void LoadQuestion(int questionToLoad)
    {
        if (WELVEVELData.instance != null)
        {
            WELVEVELData.instance.Log(Game.instance.userID, "SL_QuestionStart", questionToLoad.ToString());
        }
        questionNumber.text = (currentQuestion + 1).ToString() + " of " + questions.Length.ToString();
        hand.gameObject.GetComponent<SL_Ion>().numberOfNegatives = questions[questionToLoad].handStartNegatives;
        hand.gameObject.GetComponent<SL_Ion>().numberOfPositives = questions[questionToLoad].handStartPositives;
        orb.gameObject.GetComponent<SL_Ion>().numberOfNegatives = questions[questionToLoad].orbStartNegatives;
        orb.gameObject.GetComponent<SL_Ion>().numberOfPositives = questions[questionToLoad].orbStartPositives;

        orb.gameObject.GetComponent<SL_Ion>().countText.gameObject.SetActive(true);
        orb.gameObject.GetComponent<SL_Ion>().countTextSign.gameObject.SetActive(true);

        meter.meterValue = 0f;
        // Clearing scuff and graph stops leftover progress from one question adding a charge in
        // the next.
        scuffLevel = 0f;
        FGraph.SetGraph(0f);

        hand.gameObject.GetComponent<SL_Ion>().countText.gameObject.SetActive(true);
        hand.gameObject.GetComponent<SL_Ion>().countTextSign.gameObject.SetActive(true);

        // The drag is released before the hand is moved back to its start position, so a drag in
        // progress does not pull it away again.
        hand.gameObject.GetComponent<SL_DragIon>().OnMouseUp();
        hand.position = hand.gameObject.GetComponent<SL_DragIon>().startPosition;
    }

    /// <summary>
    /// During a worked example the victory does not advance, because RunSimulation calls
    /// NextQuestion after WorkedExample returns.
    /// </summary>
    public void DoSuccess()
    {
        if (inWorkedExample)
        {
            StartCoroutine("DoVictory", false);
        }
        else
        {
            StartCoroutine("DoVictory", true);
        }
    }

    /// <summary>
    /// Marks the current question won and releases the hand, then waits for the final-vector delay
    /// and Game's own DoVictory coroutine before optionally moving on and re-enabling inputs
    /// outside the Observational condition.
    /// </summary>
    public IEnumerator DoVictory(bool advanceWhenComplete)
    {
        if (WELVEVELData.instance != null)
        {
            WELVEVELData.instance.Log(Game.instance.userID, "SL_CorrectAnswer", "P:" + hand.transform.position.ToString() + "|C:" + hand.GetComponent<SL_Ion>().charge);
        }
        questions[currentQuestion].isWin = true;
        hand.gameObject.GetComponent<SL_DragIon>().OnMouseUp();
        yield return new WaitForSeconds(Game.instance.options.delayTimes.timeToShowFinalVector);
        yield return Game.instance.StartCoroutine("DoVictory");

        if (advanceWhenComplete)
        {
            NextQuestion();
        }

        yield return new WaitForSeconds(Game.instance.options.delayTimes.timeToShowFinalVector);
        if (Game.instance.options.condition != ResearchCondition.Observational)
        {
            Game.instance.acceptInputs = true;
        }
    }

    public void LoadQuestion()
    {
        LoadQuestion(currentQuestion);
    }

    /// <summary>
    /// If every question is won, stops this component's coroutines, including RunSimulation and
    /// WorkedExample, and starts DoWinGame. Otherwise it steps forward with wrap-around, skipping
    /// won questions. Example: with three questions, current 2 and question 0 won, the index goes
    /// 3, wraps to 0, is skipped, and lands on 1.
    /// </summary>
    public void NextQuestion()
    {
        if (IsAllWin())
        {
            StopAllCoroutines();
            StartCoroutine("DoWinGame");
        }
        else
        {
            currentQuestion++;

            if (currentQuestion >= questions.Length)
            {
                currentQuestion = 0;
            }
            // Ends because IsAllWin was false, so at least one unwon question exists; if the
            // current one is the only unwon question, the loop comes back to it.
            while (questions[currentQuestion].isWin)
            {
                currentQuestion++;
                if (currentQuestion >= questions.Length)
                {
                    currentQuestion = 0;
                }
            }

            LoadQuestion();
        }

    }

    /// <summary>
    /// Mirror of NextQuestion that steps backward and wraps from 0 to the last question.
    /// </summary>
    public void PrevQuestion()
    {
        if (IsAllWin())
        {
            StopAllCoroutines();
            StartCoroutine("DoWinGame");
        }
        else
        {
            currentQuestion--;

            if (currentQuestion < 0)
            {
                currentQuestion = questions.Length - 1;
            }
            while (questions[currentQuestion].isWin)
            {
                currentQuestion--;
                if (currentQuestion < 0)
                {
                    currentQuestion = questions.Length - 1;
                }
            }

            LoadQuestion();
        }
    }

    /// <summary>
    /// Returns true for an empty questions array as well.
    /// </summary>
    public bool IsAllWin()
    {
        for (int i = 0; i < questions.Length; i++)
        {
            if (questions[i].isWin == false)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Observational flow: show help, load the question, then replay worked examples one question
    /// after another. currentQuestion always wraps within range, so the loop ends only when
    /// NextQuestion starts DoWinGame and stops this coroutine.
    /// </summary>
    public IEnumerator RunSimulation()
    {
        Game.instance.acceptInputs = false;
        WELVEVELInput.instance.HideCursor();
        yield return StartCoroutine("ShowHelp");
        LoadQuestion();

        while (currentQuestion < questions.Length)
        {
            yield return new WaitForSeconds(Game.instance.options.delayTimes.delayBetweenQuestions);

            yield return StartCoroutine("WorkedExample");

            NextQuestion();
        }
        yield return null;
    }

    /// <summary>
    /// Interactive and Gamified flow: show help, accept inputs and load the current question; the
    /// player's own actions drive everything after that.
    /// </summary>
    public IEnumerator DoInteraction()
    {
        Game.instance.acceptInputs = false;
        WELVEVELInput.instance.HideCursor();
        yield return StartCoroutine("ShowHelp");
        Game.instance.acceptInputs = true;
        LoadQuestion();
        yield return null;
    }

    /// <summary>
    /// Plays the current question's movements in a loop, starting again from the first movement
    /// after the last, until the question is marked won. The win is checked after each eased frame,
    /// after each movement and during scuffing.
    /// </summary>
    public IEnumerator WorkedExample()
    {
        inWorkedExample = true;
        if (WELVEVELData.instance != null)
        {
            WELVEVELData.instance.Log(Game.instance.userID, "SL_WorkedExampleStart", currentQuestion.ToString());
        }

        int currentMovement = 0;

        while (currentMovement < workedExamples[currentQuestion].movements.Length)
        {
            float moveTime = 0;
            while (moveTime < workedExamples[currentQuestion].movements[currentMovement].time)
            {
                moveTime += Time.deltaTime;
                // The Lerp uses the hand's current position, so the motion eases in by a fixed
                // per-frame fraction and depends on frame rate; time only limits how long it runs.
                hand.position = Vector3.Lerp(hand.position, workedExamples[currentQuestion].movements[currentMovement].target, moveSpeed);
                if (questions[currentQuestion].isWin)
                {
                    break;
                }
                else
                {
                    yield return null;
                }
            }
            if (questions[currentQuestion].isWin)
            {
                break;
            }

            // Example: an amount of 2 with a starting charge of 0 keeps scuffing until the charge
            // is -2 or lower, with the notifier shown as on meanwhile.
            if (workedExamples[currentQuestion].movements[currentMovement].scuffAtLocationAmount > 0)
            {
                int startCharge = hand.GetComponent<SL_Ion>().charge;
                yield return new WaitForSeconds(Game.instance.options.delayTimes.delayBetweenItemsWithinQuestion);
                if (scuffNotifier != null && scuffNotifier_on != null)
                {
                    scuffNotifier.GetComponent<Renderer>().material.mainTexture = scuffNotifier_on;
                }
                while (hand.GetComponent<SL_Ion>().charge > startCharge - workedExamples[currentQuestion].movements[currentMovement].scuffAtLocationAmount)
                {
                    AddScuff(scuffAddRate);
                    // Each pass waits 0.1 seconds plus one more frame, which sets how fast scuff
                    // builds during the example.
                    yield return new WaitForSeconds(0.1f);
                    yield return null;

                    if (questions[currentQuestion].isWin)
                    {
                        break;
                    }
                }
                if (scuffNotifier != null && scuffNotifier_off != null)
                {
                    scuffNotifier.GetComponent<Renderer>().material.mainTexture = scuffNotifier_off;
                }
            }

            if (questions[currentQuestion].isWin)
            {
                break;
            }
            else
            {
                // Setting -1 before the increment wraps back to movement 0 so that the example
                // repeats.
                if (currentMovement == workedExamples[currentQuestion].movements.Length - 1)
                {
                    currentMovement = -1;
                }
                currentMovement += 1;
            }
        }
        if (WELVEVELData.instance != null)
        {
            WELVEVELData.instance.Log(Game.instance.userID, "SL_WorkedExampleEnd", currentQuestion.ToString());
        }

        yield return new WaitForSeconds(Game.instance.options.delayTimes.delayBetweenQuestions);
        inWorkedExample = false;
    }

    /// <summary>
    /// Researcher-triggered scuff: blocks player input and scuffs the hand until its charge has
    /// fallen by one, the hand leaves the scuff zone, or the question changes. Input is then
    /// restored except in the Observational condition.
    /// </summary>
    public IEnumerator DoFakeScuff()
    {
        int currentTestQuestion = currentQuestion;
        int startCharge = hand.GetComponent<SL_Ion>().charge;
        Game.instance.acceptInputs = false;
        while (hand.GetComponent<SL_Ion>().charge > startCharge - 1 && inScuffZone)
        {
            AddScuff(scuffAddRate);
            yield return new WaitForSeconds(0.1f);
            yield return null;
            // A change of question during the run ends it, so the new question does not inherit
            // the forced scuff.
            if (currentTestQuestion != currentQuestion)
            {
                break;
            }
        }

        if (Game.instance.options.condition != ResearchCondition.Observational)
        {
            Game.instance.acceptInputs = true;
        }
        yield return null;
    }


    /// <summary>
    /// Blocks input, waits, runs Game's stage-complete coroutine, waits again and moves on to the
    /// next section; input comes back outside the Observational condition.
    /// </summary>
    public IEnumerator DoWinGame()
    {
        if (WELVEVELData.instance != null)
        {
            WELVEVELData.instance.Log(Game.instance.userID, "SL_LevelComplete", string.Empty);
        }
        Game.instance.acceptInputs = false;
        yield return new WaitForSeconds(Game.instance.options.delayTimes.delayBetweenQuestions);
        yield return Game.instance.StartCoroutine("DoStageComplete");
        yield return new WaitForSeconds(Game.instance.options.delayTimes.delayBetweenQuestions);
        Game.instance.NextSection();
        if (Game.instance.options.condition != ResearchCondition.Observational)
        {
            Game.instance.acceptInputs = true;
        }
        yield return null;
    }

    /// <summary>
    /// Steps through help cards under interactiveHelpCards, each shown for at least
    /// minTimeToShowHelp and then until the user holds a click or presses PageDown. The root needs
    /// at least five children: card 0, then cards 1 to 3 by condition and input mode, then card 4.
    /// </summary>
    public IEnumerator ShowHelp()
    {
        specialCursor.SetActive(false);

        if (WELVEVELData.instance != null)
        {
            WELVEVELData.instance.Log(Game.instance.userID, "SL_HelpStart", string.Empty);
        }

        Game.instance.acceptInputs = false;
        interactiveHelpCards.SetActive(true);
        meter.meterValue = 0f;

        // Hides every card first so that only the current one is visible.
        for (int i = 0; i < interactiveHelpCards.transform.childCount; i++)
        {
            interactiveHelpCards.transform.GetChild(i).gameObject.SetActive(false);
        }

        Transform tempCard = interactiveHelpCards.transform.GetChild(0);

        tempCard.gameObject.SetActive(true);


        yield return new WaitForSeconds(Game.instance.options.delayTimes.minTimeToShowHelp);

        // == binds tighter than &, so this loops while the click is not held and PageDown was not
        // pressed this frame.
        while (!WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].clickHold & Input.GetKeyDown(KeyCode.PageDown) == false)
        {
            yield return null;
        }

        tempCard.gameObject.SetActive(false);

        // The Observational condition sees only cards 0 and 4. Otherwise card 1 is added in global
        // space, then card 2 for Kinect input or card 3 for mouse input.
        if (Game.instance.options.condition != ResearchCondition.Observational)
        {
            if (useGlobalSpace)
            {
                
                tempCard = interactiveHelpCards.transform.GetChild(1);
                tempCard.gameObject.SetActive(true);

                yield return new WaitForSeconds(Game.instance.options.delayTimes.minTimeToShowHelp);

                while (!WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].clickHold & Input.GetKeyDown(KeyCode.PageDown) == false)
                {
                    yield return null;
                }

                tempCard.gameObject.SetActive(false);
            }

            if (!WELVEVELInput.instance.mouseMode)
            {
                tempCard = interactiveHelpCards.transform.GetChild(2);
                tempCard.gameObject.SetActive(true);

                yield return new WaitForSeconds(Game.instance.options.delayTimes.minTimeToShowHelp);

                while (!WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].clickHold & Input.GetKeyDown(KeyCode.PageDown) == false)
                {
                    yield return null;
                }

                tempCard.gameObject.SetActive(false);
            }
            else
            {
                tempCard = interactiveHelpCards.transform.GetChild(3);
                tempCard.gameObject.SetActive(true);

                yield return new WaitForSeconds(Game.instance.options.delayTimes.minTimeToShowHelp);

                while (!WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].clickHold & Input.GetKeyDown(KeyCode.PageDown) == false)
                {
                    yield return null;
                }

                tempCard.gameObject.SetActive(false);
            }
        }

        // Card 4 is shown in every condition.
        tempCard = interactiveHelpCards.transform.GetChild(4);
        tempCard.gameObject.SetActive(true);


        yield return new WaitForSeconds(Game.instance.options.delayTimes.minTimeToShowHelp);

        while (!WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].clickHold & Input.GetKeyDown(KeyCode.PageDown) == false)
        {
            yield return null;
        }

        tempCard.gameObject.SetActive(false);


        interactiveHelpCards.SetActive(false);
        // Inputs are turned on here in every condition, including Observational.
        Game.instance.acceptInputs = true;

        if (WELVEVELData.instance != null)
        {
            WELVEVELData.instance.Log(Game.instance.userID, "SL_HelpEnd", string.Empty);
        }
        specialCursor.SetActive(true);
        yield return null;
    }
}
