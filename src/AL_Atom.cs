/*
 * Drives an atom model in which the proton, electron and neutron counts switch matching child
 * objects on and off. The net charge, protons minus electrons, feeds a text readout and a field
 * value at a point. Start builds a hidden blue counter sphere under the electron of each
 * eCountSpheres slot. GrowElectrons(true) reveals and enlarges these spheres through the
 * AnimateGrow coroutine, and SlowElectrons(true) lowers the speed of the electron animations.
 * Update undoes both once electronSizeDelay or electronSlowDelay has passed since the last call,
 * and each undo restarts its own timer, so the resets recur on that period.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AL_Atom : MonoBehaviour
{
	public int protonCount;
	public int electronCount;
	public int neutronCount;
	public int charge { get  { return protonCount - electronCount; } }

	public GameObject[] protons;
	public GameObject[] electrons;
	public GameObject[] neutrons;
	/// <summary>
	/// Start fills every slot with a new sphere parented to the electron of the same index, so
	/// electrons needs at least this many entries.
	/// </summary>
	public GameObject[] eCountSpheres = new GameObject[7];

	public TextMesh countText;
	public TextMesh countTextSign;
	public Animation hideCountAnimation;

	public float electronGrowthSize = 1.5f;
	public float electronSizeDelay = 0.5f;
	public float electronSlowDelay = 0.5f;

	private bool runonce;
	private Vector3 originalSize;
	private float electronGrowStart;
	private float electronSlowStart;
	private bool electronGrow;

	void Start ()
	{
		for (int a = 0 ; a < eCountSpheres.Length; a++)
		{
			eCountSpheres[a] = GameObject.CreatePrimitive(PrimitiveType.Sphere);
			eCountSpheres[a].GetComponent<Renderer>().material.color = Color.blue;
			originalSize = Vector3.one;
			eCountSpheres[a].transform.position = electrons[a].transform.position;
			eCountSpheres[a].transform.parent = electrons[a].transform;
			eCountSpheres[a].SetActive(false);
		}

		UpdateAtomSpheres();

		electronGrowStart = Time.time;
		electronSlowStart = Time.time;
	}

	void Update()
	{
		// GrowElectrons(false) resets electronGrowStart, so with the default delay the counter
		// spheres are zeroed and hidden about every half second, whatever showed them.
		if (Time.time - electronGrowStart > electronSizeDelay)
		{
			GrowElectrons(false);
		}
		if (Time.time - electronSlowStart > electronSlowDelay)
		{
			SlowElectrons(false);
		}
	}

	public void UpdateChargeText()
	{
		if (countText != null)
		{
			// For example, 3 protons and 5 electrons give charge -2, which is shown as "2" beside
			// "q=-".
			if (charge > 0)
			{
				countText.text = charge + "";
				countTextSign.text = "q=+";
			}
			else if (charge < 0)
			{
				countText.text = Mathf.Abs(charge) + "";
				countTextSign.text = "q=-";
			}
			else
			{
				countText.text = "0";
				countTextSign.text = "q=";
			}
		}
	}

	public void UpdateAtomSpheres()
	{
		// Each array needs at least seven entries, and each count must not exceed the length of
		// its array.
		for (int a = 0 ; a < 7; a++) 
			protons[a].SetActive(false);

		for (int a = 0 ; a < protonCount; a++)
			protons[a].SetActive(true);

		for (int a = 0 ; a < 7; a++) 
			electrons[a].SetActive(false);

		for (int a = 0 ; a < electronCount; a++)
			electrons[a].SetActive(true);

		for (int a = 0 ; a < 7; a++) 
			neutrons[a].SetActive(false);

		for (int a = 0 ; a < neutronCount; a++)
			neutrons[a].SetActive(true);
	}

    public void PauseElectrons()
    {
        PauseElectrons(true);
    }

	public void PauseElectrons(bool isPause)
	{
		// Pausing switches the Spin off and unpausing switches it back on, so its rate is kept.
		gameObject.GetComponent<Spin>().enabled = !isPause;

		for (int a = 0 ; a < electronCount; a++)
		{
			if (electrons[a].GetComponent<Animation>() != null)
			{
				if (isPause)
				{
					electrons[a].GetComponent<Animation>().Stop();
				}
				else
				{
					// Resumed clips run at normal speed even if SlowElectrons had lowered them.
					foreach (AnimationState state in electrons[a].GetComponent<Animation>())
					{
						state.speed = 1;
					}
					electrons[a].GetComponent<Animation>().Play();
				}
			}
		}
	}

    public void SlowElectrons()
    {
        SlowElectrons(true);
    }

	public void SlowElectrons(bool isPause)
	{
		electronSlowStart = Time.time;
		for (int a = 0 ; a < electronCount; a++)
		{
			if (electrons[a].GetComponent<Animation>() != null)
			{
				if (isPause)
				{
					foreach (AnimationState state in electrons[a].GetComponent<Animation>())
					{
						// Update restores speed 1 once electronSlowDelay has passed since
						// electronSlowStart was set above.
						state.speed = 0.2f;
					}
				}
				else
				{
					foreach (AnimationState state in electrons[a].GetComponent<Animation>())
					{
						state.speed = 1;
					}
				}

			}
		}
	}

	public void GrowElectrons(bool grow)
	{
		electronGrow = grow;
		electronGrowStart = Time.time;
		if (grow)
		{

			for (int a = 0 ; a < electronCount; a++)
			{
				eCountSpheres[a].SetActive(true);
			}
			StartCoroutine(AnimateGrow());
		}
		else
		{
			// Every slot, not just the first electronCount, is zeroed and hidden, so the next grow
			// starts from scale zero.
			foreach(GameObject eCount in eCountSpheres)
			{
				eCount.transform.localScale = Vector3.zero;
				eCount.SetActive(false);
			}
		}
	}

	public void ShowElectronCounters()
	{
		// Shows every slot at full grown size at once, with no animation; the periodic reset in
		// Update hides them again.
		foreach (GameObject eCount in eCountSpheres)
		{
			eCount.transform.localScale = Vector3.one * originalSize.x  * electronGrowthSize;
			eCount.SetActive(true);
		}
	}

	IEnumerator AnimateGrow()
	{
		while(electronGrow)
		{
			for (int a = 0; a < electronCount; a++)
			{
				// Each frame closes 2.5*deltaTime of the gap to the target. The loop ends when any
				// sphere passes 95% of the target (1.425 for the default growth of 1.5), or when
				// GrowElectrons(false) clears electronGrow.
				eCountSpheres[a].transform.localScale = Vector3.Lerp(
					eCountSpheres[a].transform.localScale, 
					originalSize * electronGrowthSize, 
					Time.deltaTime * 2.5f
					);
				
				if (eCountSpheres[a].transform.localScale.x > originalSize.x * electronGrowthSize * 0.95f)
				{
					electronGrow = false;
				}
			}
			yield return null;
		}

	}

	public float GetR2(Vector3 point)
	{
		return (transform.position - point).sqrMagnitude;
	}

	/// <summary>
	/// Charge over distance squared, scaled by the game's kMod; zero distance divides by zero.
	/// </summary>
	public float GetE(Vector3 point)
	{
		return Game.instance.kMod * (charge / GetR2(point));
	}
}
