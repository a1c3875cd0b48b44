/*
 * Scales four display objects to reflect the values held in E, Q, Q2 and R. Each setter stores the
 * absolute value, maps it through ScaleClamp, multiplies by that term's modifier, clamps to
 * textSizeMinMax and writes the object's localScale. In debug mode, Update drives R from the
 * mouse, Q2 at random and E from both, and the r key calls Reset.
 */
using UnityEngine;


public class EquationBalancer : MonoBehaviour
{
	public GameObject eObject;
	public GameObject qObject;
	public GameObject rObject;
	public GameObject q2Object;
	
	public float eMod;
	public float qMod;
	public float q2Mod;
	public float rMod;

	public bool debug;
	
	private float _e;
	private float _eSize;
	
	private float _q;
	private float _qSize;
	
	private float _q2;
	private float _q2Size;
	
	private float _r = 1;
	private float _rSize;
	
	public float qRange = 1;

	private Vector3 rInit;
	private Vector3 qInit;
	private Vector3 eInit;

	private float rScaleMax = 100;
	private float rScaleMin = 0.1f;

	private float eScaleMax = 100;
	private float eScaleMin = 0.01f;

	private float qScaleMax = 20;
	private float qScaleMin = 0.2f;

	private float[] textSizeMinMax = new float[] {0.2f, 3f};

	public float E
	{
		get{ return _e; }
		set
		{ 
			_e = value; 
			// E is held within 0.04..1000000, and its size may reach twice the upper text bound,
			// 6, before the extra 0.3 factor.
			_e = Mathf.Clamp(Mathf.Abs(_e), 0.04f, 1000000);
			_eSize = Mathf.Abs(ScaleClamp(_e, 0.2f, 0.3f, eScaleMax, eScaleMin));
			_eSize *= eMod;
			_eSize = Mathf.Clamp(_eSize, textSizeMinMax[0], textSizeMinMax[1]*2);
			eObject.transform.localScale = new Vector3(_eSize, _eSize, 1) * .3f;
		}
	}

	public float Q
	{
		get{ return _q; }
		set
		{ 
			value = Mathf.Abs(value);
			_q = value; 
			
			// Unlike E and R, Q has no value clamp; only its size is clamped.
			_qSize = ScaleClamp(_q, 0.01f, 2.5f, qScaleMax * qRange, qScaleMin);
			_qSize *= qMod;
			_qSize = Mathf.Clamp(_qSize, textSizeMinMax[0], textSizeMinMax[1]);
			qObject.transform.localScale = new Vector3(_qSize, _qSize, 1);
		}
	}

	public float Q2
	{
		get{ return _q2; }
		set
		{ 
			value = Mathf.Abs(value);
			_q2 = value;
			if (q2Object != null)
			{
				_q2Size = ScaleClamp(_q2, 0.01f, 2.5f, qScaleMax * qRange, qScaleMin);
				_q2Size *= q2Mod;
				_q2Size = Mathf.Clamp(_q2Size, textSizeMinMax[0], textSizeMinMax[1]);
				q2Object.transform.localScale = new Vector3(_q2Size, _q2Size, 1);
			}
		}
	}

	public float R
	{
		get{ return _r; }
		set
		{ 
			_r = value; 
			_r = Mathf.Clamp(Mathf.Abs(_r), 0.00001f, 1000000);
			// Size follows r^1.5: r = 1 gives (1-2)/(1*99.9/3)+0.1, about 0.07, before rMod, and
			// the clamp then lifts it to at least 0.2.
			_rSize = ScaleClamp(Mathf.Pow(_r, 1.5f), 2 , 3f, rScaleMax, rScaleMin);
			_rSize *= rMod;
			_rSize = Mathf.Clamp(_rSize, textSizeMinMax[0], textSizeMinMax[1]);
			rObject.transform.localScale = new Vector3(_rSize, _rSize, 1);
		}
	}

	void Start()
	{
		rInit = rObject.transform.localScale;
		eInit = eObject.transform.localScale;
		qInit = qObject.transform.localScale;
	}

	void Update()
	{
		if (debug)
		{
			TestSet();

			if (Input.GetKey("r"))
			{
				Reset();
			}
		}
	}

	void TestSet()
	{
		
		R = Input.mousePosition.x / 50.0f;
		Q2 = Random.Range(0f, 50f);
		float r_ = Mathf.Clamp(Mathf.Abs(_r), 0.00001f, 1000000000);
		
		// E = Q2 / r^1.5, so Q2 10 and r 4 give 1.25.
		E = _q2 / Mathf.Pow(r_, 1.5f);
	}

	private float ScaleClamp(float value, float min, float max, float scaleMax, float scaleMin)
	{
		// A linear map divided by (max-min)(scaleMax-scaleMin)/3, e.g. value 1.26, min 0.01, max
		// 2.5, scaleMax 20, scaleMin 0.2 gives about 0.28.
		return ((value - min) / ((max - min) * (scaleMax - scaleMin) / 3f)) + scaleMin;
	}
	void Reset()
	{
		// The setters run first, and then the scales captured in Start overwrite their results, so
		// Start must already have run.
		Q2 = 1;
		R = 1;
		Q = 1;
		E = 1;
		
		rObject.transform.localScale = rInit;
		eObject.transform.localScale = eInit;
		qObject.transform.localScale = qInit;
		if (q2Object != null)
		{
			q2Object.transform.localScale = new Vector3(1,1,1);
		}
	}
}
