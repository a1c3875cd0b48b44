/*
 * Runs one timed level in which a cloud is steered over a scrolling background to shock a dragon,
 * trees and birds. Reset rebuilds the dragon with a push-style or move-style hand controller,
 * reloads the tree objects and clears counters and score. It then starts DoInteraction, where the
 * player's tracked position drives the cloud, or ShowSimulation, where a scripted cloud moves,
 * chosen by the research condition. Both run ShowHelp and CountDown before setting isRunning.
 * Update only counts the clock down while isRunning, and at zero starts StageComplete, which logs
 * the hit totals and opens the end screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// This is the main game manager for Lightning Quest.
/// </summary>
public class LightningLevel : DragonLevel {

	public GameObject uiGameHolder;  // The window containing the UI and possibly Kinect

	/// <summary>
	/// World position where Reset instantiates a new dragon each time.
	/// </summary>
	public Vector3 dragonStartPosition = Vector3.zero;
	public GameObject dragonPrefab;

	// Space weather information
	public SL_Universe universe = null;

	// Future value that can be upgraded
	public float earthSeparationChargesPerSecond = 1f;
	public int earthMax = 15;
	public bool instantEarthReset = true;

	public GameObject background = null;
	/// <summary>
	/// Text that UpdateTimer rewrites as minutes, seconds and hundredths.
	/// </summary>
	public TextMesh countDown = null;
	public TextMesh hits = null;
	public TextMesh birdHits = null;

	/// <summary>
	/// The three hit counters, along with _attempts, are zeroed in Reset and written to the log in
	/// StageComplete.
	/// </summary>
	private int _dragonHits = 0;
	private int _birdHits = 0;
	private int _treeHits = 0;

	// Current game statistics
	public GameObject ServerConnector = null;
	/// <summary>
	/// Log entries are buffered here during play and flushed in one batch, and StageComplete
	/// flushes anything left over.
	/// </summary>
	List<TrackingData> lstTrackingData = new List<TrackingData>();

	int _attempts = 0;	// Number of shocks attempted

	/// <summary>
	/// Seconds since the countdown ended at which ShowSimulation flips the cloud between rising and
	/// falling. The times must be ascending, because only the next unused entry is compared.
	/// </summary>
	public float[] simDropTimes = {2f,4f,7f,8.5f,9.5f,10.2f,11.25f};

	/// <summary>
	/// Index of the next entry in simDropTimes to wait for.
	/// </summary>
	int currentDropTime = 0;

	/// <summary>
	/// Cloud position captured in Awake and restored on each Reset.
	/// </summary>
	Vector3 cloudStart = Vector3.zero;

	/// <summary>
	/// Reset copies this into secondsRemaining, so it sets the length of every level.
	/// </summary>
	public float maxSecondsRemaining = 120f;
	public float secondsRemaining = 120f;

	/// <summary>
	/// Which of the four tree lines may host an object. InitSettings overwrites it from
	/// PlayerPrefs, and F5 to F8 toggle entries at run time.
	/// </summary>
	public bool[] arrTreeLevels = {true, false, false, false};

	/// <summary>
	/// Time of the last position log pulse in DoInteraction.
	/// </summary>
	float lastLocationSave = 0;

	/// <summary>
	/// Multiplies each moving object's startScrollRate. It is read from PlayerPrefs, where an unset
	/// key reads as 0.
	/// </summary>
	public float movingSpeedMul = 1f;

	private bool _isPaused = false;

	/// <summary>
	/// Holders found by the most recent load, replaced by both LoadShockableObjects and ResetTrees.
	/// </summary>
	protected LL_ShockableObjectHolder[] shockableObjects;
	public Transform[] prefShockableObjects;
	public Texture2D[] arrTexBefore;
	public Texture2D[] arrTexShocked;

	/// <summary>
	/// Found as a child named "Congruency" in Start. Reset looks it up scene-wide if that lookup
	/// left it null.
	/// </summary>
	private Transform tCongruency;
	public Transform tCountDown;
	public Transform tEndScreen;

	public UpdateScore score;

	/// <summary>
	/// These are static, so values stored before a level runs carry into its Reset. bPush selects
	/// MoveDragonPush, vPush holds its min and max hand depth, and vCongruency holds its congruency
	/// point.
	/// </summary>
	public static bool bPush = false;
	public static Vector2 vPush = Vector2.zero;
	public static Vector3 vCongruency = Vector3.zero;

	private void OnEnable()
	{
		uiGameHolder.SetActive(true);
	}
	
	/// <summary>
	/// Unity's null check here also treats an already destroyed holder as absent, which can happen
	/// during teardown.
	/// </summary>
	private void OnDisable()
	{
		if(uiGameHolder)
		{
			uiGameHolder.SetActive(false);
		}
	}

	/// <summary>
	/// Replaces whatever a holder carries with a freshly randomised tree object, or leaves the
	/// holder empty when no enabled tree line fits it.
	/// </summary>
	protected void LoadShockableObject(LL_ShockableObjectHolder so)
	{
		// Only the first child is removed, so a holder is expected to carry at most one object.
		if (so.transform.childCount > 0) 
		{
			Transform child = so.transform.GetChild (0);
			// Destroy is deferred to the end of the frame, so the child is first moved under
			// objectsToBeDeleted. That takes it off the holder at once.
			child.parent = Game.instance.objectsToBeDeleted.transform;

			GameObject.Destroy (child.gameObject);
		}

		// Load the object into the tree or not
		int level = GetRandomTreeLine (so.arrScales);

		// This is stored even when it is -1, so the holder records that it is empty.
		so.iCurrentLevel = level;

		// This is the random spawning location
		if (level != -1) 
		{
			// The object always comes from the first prefab, placed at the holder and parented to
			// it.
			Transform tShockableObject = Instantiate (prefShockableObjects [0]);
			tShockableObject.position = so.transform.position;
			tShockableObject.parent = so.transform;

			Debug.Log (so.transform.localScale);
			Debug.Log (so.arrScales [level]);
			// The holder's scale is set from the tree line's scale, so a reload does not compound it.
			so.transform.localScale = Vector3.one * so.arrScales [level];
			Debug.Log (so.transform.localScale.ToString ("F3"));

			LL_DynamicShockableObject dso = tShockableObject.GetComponent<LL_DynamicShockableObject> ();
			dso.level = this;

			// A single index picks both textures so the shocked look matches the plain one, which
			// needs arrTexShocked to be at least as long as arrTexBefore.
			int index = Random.Range (0, arrTexBefore.Length);

			dso.beforeTexture = arrTexBefore [index];
			dso.shockedTexture = arrTexShocked [index];

			dso.GetComponentInChildren<SL_Ion> ().Universe = universe;
		}
	}

	protected void LoadShockableObjects()
	{
		// Passing true includes inactive holders, so disabled ones are reloaded too.
		shockableObjects = background.GetComponentsInChildren<LL_ShockableObjectHolder>(true);

		foreach (LL_ShockableObjectHolder so in shockableObjects)
		{
			LoadShockableObject (so);
		}
	}

	/// <summary>
	/// Same reload as LoadShockableObjects, but over any container, and it also replaces the cached
	/// shockableObjects.
	/// </summary>
	public void ResetTrees(Transform tContainer)
	{
		shockableObjects = tContainer.GetComponentsInChildren<LL_ShockableObjectHolder>(true);

		foreach (LL_ShockableObjectHolder so in shockableObjects)
		{
			LoadShockableObject (so);
		}
	}

	void ReloadAllShockableObjects()
	{
		LoadShockableObjects ();
	}

	/// <summary>
	/// Each rate is recomputed from startScrollRate, so repeated calls do not compound. Only active
	/// moving objects are found, because no includeInactive flag is passed.
	/// </summary>
	void SetMovingSpeed()
	{
		LL_MovingObject[] movingObjects = background.GetComponentsInChildren<LL_MovingObject> ();

		foreach (LL_MovingObject movingObject in movingObjects) 
		{
			movingObject.scrollRate = movingObject.startScrollRate * movingSpeedMul;
		}
	}

	public void Awake()
	{
		// A fixed seed makes the sequence of random tree layouts and textures the same on every
		// launch.
		UnityEngine.Random.seed = 1;
		cloudStart = cloud.transform.position;

		InitSettings ();
	}

	/// <summary>
	/// Tree line N is enabled only when its PlayerPrefs int is exactly 1, so a missing key disables
	/// it. This runs from Awake, Start and Reset, so F5 to F8 toggles last only until the next
	/// call.
	/// </summary>
	protected override void InitSettings()
	{
		
		movingSpeedMul = PlayerPrefs.GetFloat ("movingSpeedMul");
		arrTreeLevels [0] = PlayerPrefs.GetInt ("treeline0") == 1;
		arrTreeLevels [1] = PlayerPrefs.GetInt ("treeline1") == 1;
		arrTreeLevels [2] = PlayerPrefs.GetInt ("treeline2") == 1;
		arrTreeLevels [3] = PlayerPrefs.GetInt ("treeline3") == 1;
		
		base.InitSettings ();
	}

	/// <summary>
	/// Counts every shock attempt; it is the divisor for the hit rates logged at the end.
	/// </summary>
	public override void AttemptMade()
	{
		_attempts++;
	}

	public override void TreeHit()
	{
		_treeHits++;
		score.TreeHit();
	}

	public override void DragonHit ()
	{
		_dragonHits++;
		score.DragonHit();
	}
	public void BirdHit ()
	{
		_birdHits++;
		score.BirdHit();
	}

	/// <summary>
	/// Picks uniformly among tree lines that are enabled in arrTreeLevels and whose scale is not
	/// -1. For example, with lines {on, off, on, off} and scales {1.2, 0.8, -1, 1}, only index 0
	/// qualifies. arrTreeLevels is indexed by the same i, so it needs at least as many entries as
	/// arrScales.
	/// </summary>
	int GetRandomTreeLine(float[] arrScales)
	{
		ArrayList validLevels = new ArrayList ();
		
		for (int i = 0; i < arrScales.Length; i++) 
		{
			if (arrTreeLevels [i]) 
			{
				if (i < arrScales.Length) 
				{
					if (arrScales [i] != -1) 
					{
						validLevels.Add (i);
					}
				}
			}
		}
		
		if (validLevels.Count > 0) 
		{
			int index = UnityEngine.Random.Range (0, validLevels.Count);
			return (int)validLevels [index];
		}
		
		return -1;	// no tree!
	}

	/// <summary>
	/// Start does not call Reset. It only loads settings, lays out the trees and draws the timer.
	/// </summary>
	public void Start()
	{
		InitSettings ();

		ReloadAllShockableObjects ();
		UpdateTimer ();

		tCongruency = transform.FindChild ("Congruency");
	}

	private void InitBirds()
	{
		
	}
	
	/// <summary>
	/// Rebuilds the level for a new run. The dragon must exist before the objects reload and the
	/// coroutines start, which rely on dragon.lives.
	/// </summary>
	public override void Reset()
	{
		WELVEVELInput.instance.mouseMode = false;
		
		InitSettings ();

		lastLocationSave = Time.time;
		secondsRemaining = 120f;
		// This first draws the fixed 120 seconds. secondsRemaining is set from maxSecondsRemaining
		// further down, and Update redraws the timer once the level is running.
		UpdateTimer ();
		
		// Remove the previous
		if (dragon != null) 
		{
			universe.RemoveParticle(dragon.sparkTarget);
			GameObject.Destroy (dragon.sparkTarget.gameObject);
			GameObject.Destroy (dragon.gameObject);
		}

		GameObject dragonObj = Instantiate (dragonPrefab, dragonStartPosition, Quaternion.identity);
		dragonObj.transform.parent = this.transform;
		dragon = dragonObj.GetComponent<LL_Dragon>();

		// The push controller gets the stored depth range with calibration off, so play cannot
		// widen it. A congruentLayer of 256 is the mask 1<<8, which means layer 8 only.
		if (bPush) 
		{
			if (tCongruency == null) 
			{
				tCongruency = GameObject.Find("Congruency").transform;
			}
			MoveDragonPush mdp = dragon.gameObject.AddComponent<MoveDragonPush>();
			mdp.SetValues (vPush);
			mdp.SetCongruency (vCongruency);
			mdp.tHand = tCongruency.FindChild("Hand");
			mdp.tCongruency = tCongruency.FindChild("Push");
			mdp.bIsCalibrating = false;
			mdp.congruentLayer = 256;
		} 
		else 
		{
			if (tCongruency == null) 
			{
				tCongruency = GameObject.Find("Congruency").transform;
			}
			MoveDragon md = dragon.gameObject.AddComponent<MoveDragon>();
			md.tHand = tCongruency.FindChild("Hand");
			md.tCongruency = tCongruency.FindChild("Move");
			md.congruentLayer = 256;
		}
		dragon.level = this;

		// This guard keeps a spark target from being added to the universe twice.
		if (!universe.particles.Contains (dragon.sparkTarget))
		{
			universe.AddParticle (dragon.sparkTarget);
		}
		
		dragon.Reset ();

		// Every reset draws a new random layout of tree objects.
		ReloadAllShockableObjects ();
		SetMovingSpeed ();

		isRunning = false;
		secondsRemaining = maxSecondsRemaining;

		ResetCloudAnimation ();
		cloud.transform.position = cloudStart;

		cloudChargePoint.numberOfNegatives = 0;
		cloudChargePoint.numberOfPositives = 0;
		partialCharge = 0;
		
		bargraph.SetGraph(0f);
		base.Reset ();

		// The counters and score are cleared after base.Reset.
		_attempts = 0;
		_dragonHits = 0;
		_birdHits = 0;
		_treeHits = 0;

		score.Reset ();

		// If this is the observational condition, show an animation of what the real dragon would do
		if (Game.instance.options.condition == ResearchCondition.Observational) 
		{
			// The coroutines are started by name, so they can also be stopped by name.
			StartCoroutine ("ShowSimulation");
		} 
		else 
		{
			StartCoroutine ("DoInteraction");
		}

		// Birds spawn only when the component exists and bUseBirds is set. Speed and interval are
		// taken from PlayerPrefs after spawning starts.
		BirdSpawner spawner = GetComponent<BirdSpawner>();
		if(spawner != null && bUseBirds)
		{
			spawner.level = this;
			spawner.StartSpawning();

			spawner.BirdSpeed = PlayerPrefs.GetFloat ("birdSpeed");
			spawner.TimeBetweenBirds = PlayerPrefs.GetFloat ("timeBetweenBirds");
		}
	}
	
	/// <summary>
	/// Each frame, it moves the cloud to user 0's world position while input is accepted, until the
	/// dragon has no lives or time runs out.
	/// </summary>
	public IEnumerator DoInteraction()
	{
		// Disable while we show help
		Game.instance.acceptInputs = false;
		
		yield return StartCoroutine ("ShowHelp");
		yield return StartCoroutine ("CountDown");

		Game.instance.acceptInputs = true;
		isRunning = true;
		
		while (dragon.lives > 0 && secondsRemaining > 0)
		{
			if ((WELVEVELInput.instance != null) && Game.instance.acceptInputs && isRunning) 
			{
				WELVEVELInput.instance.HideCursor(false);
				Vector3 newCloudPos = WELVEVELInput.instance.users [0].worldPosition;
				
				// X is capped at maxCloudX and y is fixed at 70, so the cloud stays on one
				// horizontal line.
				newCloudPos.x = (newCloudPos.x > maxCloudX)? maxCloudX : newCloudPos.x;
				newCloudPos.y = 70f;
				cloud.position = newCloudPos;

				cloudSeparationPaused = false;

				/* Save hand position and cloud position. */
				if (Time.time - lastLocationSave > Game.instance.options.delayTimes.timeBetweenLogPulses)
				{
					if (WELVEVELData.instance != null)
					{
						lstTrackingData.Add (new TrackingData
						                     {
							UserName = Game.instance.userID,
							EventName = "LL_LeftHandPosition",
							EventData = WELVEVELInput.instance.users [WELVEVELInput.instance.mouseUser].leftHandPosition.ToString("F3")
						});

						lstTrackingData.Add (new TrackingData
						                     {
							UserName = Game.instance.userID,
							EventName = "LL_RightHandPosition",
							EventData = WELVEVELInput.instance.users [WELVEVELInput.instance.mouseUser].rightHandPosition.ToString("F3")
						});

						lstTrackingData.Add (new TrackingData
						                         {
							UserName = Game.instance.userID,
							EventName = "LL_CloudQ",
							EventData = partialCharge.ToString ("F3")
						});

						foreach (TrackingData data in lstTrackingData) 
						{
							WELVEVELData.instance.Log (data.UserName, data.EventName, data.EventData);
						}
						
						lstTrackingData.Clear ();
					}
					
					// This is updated even without a data logger, so pulses keep their spacing.
					lastLocationSave = Time.time;
				}
			}

			yield return null;
		}
		yield return null;
	}
	
	/// <summary>
	/// Moves the cloud by itself instead of the player. Each frame it closes 3% of the gap to the
	/// dragon's x. Vertically it eases toward y = 50 while rising and toward the dragon's y while
	/// falling. For example, a cloud at x 0 and a dragon at x 100 reach x 3 on the next frame.
	/// </summary>
	public IEnumerator ShowSimulation ()
	{
		bool cloudGoingUp = true;
		
		// Disable while we show help
		Game.instance.acceptInputs = false;
		
		yield return StartCoroutine ("ShowHelp");
		yield return StartCoroutine ("CountDown");
		
		// ShowHelp turns input back on; the simulation, not the user, drives the cloud.
		Game.instance.acceptInputs = false;
		isRunning = true;
		currentDropTime = 0;
		
		if (WELVEVELData.instance != null)
		{
			WELVEVELData.instance.Log(Game.instance.userID, "LL_WorkedExampleStart", "1");
		}

		while (dragon.lives > 0 && secondsRemaining > 0)
		{
			if (isRunning) 
			{
				float tempX = Mathf.Lerp (cloud.position.x, dragon.transform.position.x, 0.03f);
				cloud.transform.position = new Vector3 (tempX, cloud.position.y, cloud.position.z);

				if (cloudGoingUp) 
				{
					float tempY = Mathf.Lerp (cloud.position.y, 50f, 0.03f);
					cloud.transform.position = new Vector3 (cloud.position.x, tempY, cloud.position.z);
				} 
				else 
				{
					float tempY = Mathf.Lerp (cloud.position.y, dragon.transform.position.y, 0.03f);
					cloud.transform.position = new Vector3 (cloud.position.x, tempY, cloud.position.z);
				}

				// Elapsed time comes from the level timer, which Update only advances while
				// isRunning.
				float secondsPassed = maxSecondsRemaining-secondsRemaining;

				if (Input.GetKeyDown (KeyCode.Q)) 
				{
					Debug.Log (cloudGoingUp + "|" + secondsPassed);
				}

				// Once every drop time has been used, the cloud keeps descending toward the
				// dragon.
				if (currentDropTime >= simDropTimes.Length) 
				{
					cloudGoingUp = false;
				}
				else if (secondsPassed > simDropTimes [currentDropTime])
				{
					cloudGoingUp = !cloudGoingUp;
					currentDropTime++;
				}
			}
			
			yield return null;
		}
		
		if (WELVEVELData.instance != null) 
		{
			WELVEVELData.instance.Log(Game.instance.userID, "LL_WorkedExampleEnd", string.Empty);
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Clears birds and blocks input, then flushes buffered logs and writes the totals, saving them
	/// to CSV. After that it plays Game's feedback, waits 3 seconds and shows the score on the end
	/// screen.
	/// </summary>
	public IEnumerator StageComplete()
	{
		BirdSpawner spawner = GetComponent<BirdSpawner>();
		if(spawner)	{ spawner.ClearBirds(); }
		
		Game.instance.acceptInputs = false;
		
		// Log data before changing view
		foreach (TrackingData data in lstTrackingData) 
		{
			WELVEVELData.instance.Log (data.UserName, data.EventName, data.EventData);
		}
		
		lstTrackingData.Clear ();

		if (WELVEVELData.instance != null) 
		{
			WELVEVELData.instance.Log (Game.instance.userID, "LL_LevelComplete", string.Empty);
			WELVEVELData.instance.Log (Game.instance.userID, "LL_TotalShocks", _attempts.ToString());
			WELVEVELData.instance.Log(Game.instance.userID, "LL_TotalBirdsHit", _birdHits.ToString());
			WELVEVELData.instance.Log(Game.instance.userID, "LL_TotalTreeHits", _treeHits.ToString());
			WELVEVELData.instance.Log(Game.instance.userID, "LL_TotalDragonHits", _dragonHits.ToString());
			// With _attempts at 0, the float division gives NaN, or Infinity if hits were counted,
			// rather than throwing.
			WELVEVELData.instance.Log(Game.instance.userID, "LL_DragonHitRate", ((float)_dragonHits/_attempts).ToString());
		}
		
		if (WELVEVELData.instance != null) 
			WELVEVELData.instance.SaveAllDataToCSV ();

		// This coroutine is started on Game.instance, so it runs on that object rather than this
		// level.
		yield return Game.instance.StartCoroutine ("StageCompleteFeedback");
		yield return new WaitForSeconds(3);

		tEndScreen.gameObject.GetComponent<QuestionScreen> ().UpdateScore (score.iCurrentScore);
		tEndScreen.gameObject.SetActive (true);
		
		yield return null;
		
	}
	
	/// <summary>
	/// User ran out of lives
	/// </summary>
	/// <returns>The stage complete.</returns>
	public IEnumerator LoseGame()
	{
		Game.instance.acceptInputs = false;
		
		// Plays Game's try-again sequence, waits the configured delay, then moves to the next
		// section with input re-enabled.
		yield return Game.instance.StartCoroutine ("DoTryAgain");
		yield return new WaitForSeconds(Game.instance.options.delayTimes.delayBetweenQuestions);
		
		Game.instance.NextSection ();
		Game.instance.acceptInputs = true;
		
		yield return null;
	}
	
	/// <summary>
	/// Coroutine to show rewards and game winning stuff.
	/// </summary>
	/// <returns>The game.</returns>
	public IEnumerator DoWinGame()
	{
		if(WELVEVELData.instance != null)
		{
			WELVEVELData.instance.Log(Game.instance.userID, "LL_Attempts", _attempts.ToString());
			WELVEVELData.instance.Log(Game.instance.userID, "LL_HitRate", ((float)_dragonHits/_attempts).ToString());
			
			WELVEVELData.instance.Log(Game.instance.userID, "LL_LevelComplete", string.Empty);
		}
		
		// The pause button is hidden so the game cannot be paused during the win sequence.
		_PauseButton.SetActive (false);
		
		Game.instance.acceptInputs = false;
		
		yield return Game.instance.StartCoroutine ("DoStageComplete");
		yield return new WaitForSeconds(Game.instance.options.delayTimes.delayBetweenQuestions);
		
		Game.instance.NextSection ();
		
		// Only observational should be unable to accept inputs anymore
		if (Game.instance.options.condition != ResearchCondition.Observational) 
		{
			Game.instance.acceptInputs = true;
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Shows the countdown animation for four seconds. It then snaps the animator back to "New
	/// State" and hides it, so the next level starts the animation from the beginning.
	/// </summary>
	public IEnumerator CountDown()
	{
		// Reset the countdow position
		if (tCountDown) 
		{
			Animator countAnim = tCountDown.transform.GetChild(0).GetComponent<Animator>();
			tCountDown.gameObject.SetActive(true);
			countAnim.SetBool("isNewLevel", true);
			// WaitForSeconds uses scaled time, so pausing stretches this wait.
			yield return new WaitForSeconds(4f);
			countAnim.SetBool("isNewLevel", false);
			countAnim.CrossFade("New State", 0f, 0, 0f);
			tCountDown.gameObject.SetActive(false);
		} 
		else 
		{
			yield return null;
		}
		
	}

	/// <summary>
	/// A time scale of 0 makes Time.deltaTime 0, so the level clock in Update stops. Update still
	/// runs, so Space can resume.
	/// </summary>
	public void PauseGame()
	{
		if (!_isPaused) 
		{
			// Pause
			Time.timeScale = 0f;
			_isPaused = true;
			
			_PauseButton.transform.GetChild(0).GetComponent<Text>().text = "P L A Y";
			_PauseBackground.SetActive(true);
		} 
		else 
		{
			// Play!
			Time.timeScale = 1f;
			_isPaused = false;
			
			_PauseButton.transform.GetChild(0).GetComponent<Text>().text = "P A U S E";
			_PauseBackground.SetActive(false);
		}
	}

	/// <summary>
	/// Formats secondsRemaining as minutes, seconds and hundredths, each padded to two digits. For
	/// example, 83.456 gives seconds 83 and fraction 45, then minutes 1 and seconds 23, which shows
	/// "01:23:45".
	/// </summary>
	public void UpdateTimer()
	{
		int seconds = (int)secondsRemaining;
		int fraction = (int)((secondsRemaining - seconds)*100);
		
		int minutes = seconds/60;
		seconds = seconds%60;
		
		countDown.text = string.Empty;
		if (minutes < 10)
		{
			countDown.text += "0";
		}
		countDown.text += minutes + ":";
		
		if (seconds <10)
		{
			countDown.text += "0";
		}
		countDown.text += seconds + ":";
		
		if (fraction<10)
		{
			countDown.text += "0";
		}
		countDown.text += fraction;
	}

	private class TrackingData
	{
		public string UserName { get; set; }
		public string EventName { get; set; }
		public string EventData { get; set; }
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Space toggles pause whether or not the level is running.
		if (Input.GetKeyUp(KeyCode.Space))
		{
			PauseGame();
		}

		// Only one of F5 to F8 is handled per frame. A toggle affects which lines trees load on at
		// the next reload.
		if (Input.GetKeyUp (KeyCode.F5)) 
		{
			arrTreeLevels [0] = !arrTreeLevels [0];
		}
		else if (Input.GetKeyUp (KeyCode.F6)) 
		{
			arrTreeLevels [1] = !arrTreeLevels [1];
		}
		else if (Input.GetKeyUp (KeyCode.F7)) 
		{
			arrTreeLevels [2] = !arrTreeLevels [2];
		}
		else if (Input.GetKeyUp (KeyCode.F8)) 
		{
			arrTreeLevels [3] = !arrTreeLevels [3];
		}
		
		// While the level is not running, the dragon's animation is stopped and the timer, cloud
		// charge and base update are all skipped.
		if(!isRunning)	{ dragon.graphics.GetComponent<Animation>().Stop (); return; }
		
		secondsRemaining -= Time.deltaTime;
		
		// The clock is clamped at 0 and isRunning is cleared, so StageComplete starts only once.
		if (secondsRemaining <= 0)
		{
			secondsRemaining = 0;
			isRunning = false;
			
			StartCoroutine("StageComplete");
		}
		
		UpdateTimer ();
		
		if(cloud)
		{
			CloudChargeSeparation();
		}

		base.Update ();
	}


	/// <summary>
	/// Closing the help hides every card and re-enables input. Opening it starts ShowHelp again.
	/// </summary>
	public void ToggleHelp()
	{
		if (interactiveHelpCards.activeInHierarchy) 
		{
			StopCoroutine("ShowHelp");
			
			for (int i = 0; i < interactiveHelpCards.transform.childCount; i++)
			{
				interactiveHelpCards.transform.GetChild (i).gameObject.SetActive (false);
			}

			interactiveHelpCards.SetActive(false);
			Game.instance.acceptInputs = true;
		} 
		else 
		{
			StartCoroutine("ShowHelp");
		}
	}
}
