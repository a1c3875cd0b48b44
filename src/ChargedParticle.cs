/*
 * Moves a charged body under inverse-square forces from every other particle registered in the
 * same UniversalField. Start registers it with the assigned universe, or with one found on the
 * parent, copies its counts into an optional AL_Atom and calls OnChange to set colour, name, mass
 * and charge text. FixedUpdate, throttled by addForceRate, sums ForceOnParticle and applies the
 * result either through the Rigidbody or by integrating its own velocity. With mergeOnCollision
 * set, touching an opposite charge folds this particle into the other, and OnDestroy unregisters
 * it.
 */
using UnityEngine;


[RequireComponent(typeof(Rigidbody))]
public class ChargedParticle : MonoBehaviour
{
	public int negativeCharges;
	public int positiveCharges;
	public bool isFree = true;
	public bool showCharge = true;
	public int charge{ get{ return positiveCharges - negativeCharges; } }
	public Vector3 position{ get{ return gameObject.transform.position; } set{ gameObject.transform.position = value;} }
	public UniversalField universe;
	public bool unityPhysics;

	private Vector3 startPosition;

	public Vector3 Velocity
	{
		get
		{
			return velocity;
		}
		set
		{
			velocity = value;
		}
	}

	private Vector3 velocity;
	public bool mergeOnCollision;

	public GameObject mergeParticlePrefab;

	private float lastForceTime;
	public float addForceRate = 0.01f;

	private TextMesh text;

	public bool massBasedOnCharge;
	public AL_Atom atom;
	public Material Atom2D;
	/// <summary>
	/// Squared distance to the nearest opposite charge, refreshed on each ForceOnParticle call.
	/// </summary>
	private float minDist;

	void Start()
	{
		startPosition = transform.position;
		if (universe == null)
		{
			// A parent is needed when no universe is assigned; without a UniversalField there, the
			// particle stays unregistered and FixedUpdate only logs an error.
			UniversalField u = transform.parent.gameObject.GetComponent<UniversalField>();
			if (u != null)
			{
				universe = u;

				u.AddParticle(this);
			}
		}
		else
		{
			universe.AddParticle(this);
		}

		if (atom != null)
		{
			atom.protonCount = positiveCharges;
			atom.electronCount = negativeCharges;
			// The neutron count mirrors the positive count.
			atom.neutronCount = positiveCharges;
			atom.UpdateAtomSpheres();
		}

		lastForceTime = Time.time;

		if (!isFree)
		{
			// Fixed particles also skip movement in FixedUpdate, and the large mass means
			// collisions move them very little.
			GetComponent<Rigidbody>().mass = 999999;
		}

		text = gameObject.GetComponentInChildren<TextMesh>();
		OnChange();
	}

	void OnBecameInvisible() 
	{
	}

	void FixedUpdate()
	{
		if (universe == null)
		{
			Debug.Log("ERROR: This particle has no universe.");
			return;
		}
		if (!isFree)
		{
			return;
		}

		if (gameObject.tag == "selected")
		{
			return;
		}
		// Forces are recomputed at most once per addForceRate seconds; selected and fixed
		// particles have already returned above.
		if (Time.time - lastForceTime > addForceRate)
		{
			lastForceTime = Time.time;
			Vector3 force = ForceOnParticle();


			if (unityPhysics)
			{
				if (Game.instance.timeMod > 0)
				{
					// VelocityChange adds the vector straight to velocity and ignores mass.
					// Velocity is then multiplied by timeMod on each recompute, so 0 stops the
					// particle and 0.5 halves its speed.
					GetComponent<Rigidbody>().AddForce(force, ForceMode.VelocityChange);
				}
				GetComponent<Rigidbody>().velocity = Game.instance.timeMod * GetComponent<Rigidbody>().velocity;
			}
			else
			{
				// Explicit Euler step: a force of 10, mass 2 and deltaTime 0.02 add 0.1 to
				// velocity.
				velocity += force / GetComponent<Rigidbody>().mass * Time.deltaTime;

				// minDist holds a squared distance to the nearest opposite charge and is compared
				// with the squared scale, so a touching opposite charge stops the particle.
				if (minDist < transform.localScale.x * transform.localScale.x)
				{	
					velocity = Vector3.zero;
				}
				position += velocity * Time.deltaTime;
			}
		}
	}

	public void ResetPosition()
	{
		// Also stops any running coroutines and restores the position captured in Start.
		StopAllCoroutines();
		transform.position = startPosition;
		GetComponent<Rigidbody>().velocity = Vector3.zero;
		GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
		velocity = Vector3.zero;
		transform.rotation = Quaternion.identity;
	}

	public void Stop()
	{
		StopAllCoroutines();
		GetComponent<Rigidbody>().velocity = Vector3.zero;
		GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
		velocity = Vector3.zero;
		transform.rotation = Quaternion.identity;
	}

	public Vector3 ForceOnParticle()
	{
		Vector3 total = new Vector3(0,0,0);
		// Starts high, so with no opposite charge present the stop check in FixedUpdate fires only
		// for a scale above about 1414.
		minDist = 2000000f;

		foreach(ChargedParticle p in universe.particles)
		{
			if (p == this)
				continue;

			Vector3 offset = position - p.position;
			float r2 = offset.sqrMagnitude;
			// The result is kMod*q1*q2/r^2 along the unit vector from p to this particle. Same
			// signs give a positive value that pushes the two apart, and opposite signs pull them
			// together: +1 and -1 two units apart with kMod 1 give -0.25.
			float force = Game.instance.kMod * ((charge * p.charge) / r2);

			Vector3 result = position - p.position;
			result.Normalize();

			if (p.charge < 0 && charge > 0 ||
				p.charge > 0 && charge < 0 		)
			{
				minDist = Mathf.Min(minDist, r2);
			}

			total += force * result;
		}

		return total;
	}
		

	public void OnChange()
	{
		if (charge > 0)
		{
			// Positive particles never start a merge, because OnCollisionStay acts only for the
			// particle whose flag is set.
			mergeOnCollision = false;
			if (GetComponent<Renderer>() != null)
				GetComponent<Renderer>().material.color = Color.blue;
			name = "PParticle_" + charge;
		}
		else if (charge < 0 )
		{
			if (GetComponent<Renderer>() != null)
				GetComponent<Renderer>().material.color = Color.red;
			name = "NParticle_" + charge;
		}
		else
		{
			if (GetComponent<Renderer>() != null)
				GetComponent<Renderer>().material.color = Color.white;
			name = "NeutralParticle" + charge;
		}

		if (massBasedOnCharge)
		{
			// Each positive charge weighs 1800 and each negative charge weighs 1, so 2 positive
			// and 1 negative give 3601.
			GetComponent<Rigidbody>().mass = positiveCharges*1800 + negativeCharges*1;
		}

		if (text != null && showCharge)
		{
			text.text = string.Empty;
			 for (int a = 0; a < positiveCharges; a++)
			{
				text.text += "+";
			}
			 for (int a = 0; a < negativeCharges; a++)
			{
				text.text += "-";
			}
		}
	}

	void OnDestroy()
	{
		if (universe != null)
		{
			universe.RemoveParticle(this);
		}
	}

	void OnCollisionStay(Collision collision) 
	{
		if (mergeOnCollision)
		{
			ChargedParticle p = collision.gameObject.GetComponent<ChargedParticle>();
			if (p == null)
			{
				return;
			}
			// p's flag is cleared while this merge runs and set back to true afterwards if it was
			// on. This also undoes OnChange clearing it when p has become positive.
			bool otherMergeOnCollision = false;
			if (	p.mergeOnCollision	)
			{
				otherMergeOnCollision = true;
				p.mergeOnCollision = false;
			}
			if (p.universe != null && universe != null && p.universe == universe)
			{
				if (p.charge < 0 && charge > 0 ||
				    p.charge > 0 && charge < 0 		)
				{
					// This particle's charges and mass are added to p and this object is
					// destroyed, so only opposite charges in the same universe combine. Its flag is
					// cleared so it merges no more while its destruction is pending.
					p.negativeCharges += negativeCharges;
					p.positiveCharges += positiveCharges;

					p.GetComponent<Rigidbody>().mass += GetComponent<Rigidbody>().mass;

					p.OnChange();
					if (mergeParticlePrefab != null)
					{
						Instantiate(mergeParticlePrefab,transform.position,transform.rotation);
					}
                    Destroy(gameObject);
					mergeOnCollision = false;

				}
			}
			if (otherMergeOnCollision)
			{
				p.mergeOnCollision = true;
			}
		}
		else
		{
			// A particle that does not merge drops its own integrated velocity on any contact.
			velocity = Vector3.zero;
		}
	}
}
