using UnityEngine;

/// <summary>
/// The field ChargedParticles register with: an SL_Universe whose particles list holds
/// ChargedParticles, so fieldVectorAt and ChargedParticle.ForceOnParticle walk them.
/// </summary>
public class UniversalField : SL_Universe
{
	public void AddParticle(ChargedParticle particleToAdd)
	{
		if (particles == null) {
			particles = new System.Collections.ArrayList();
		}

		particles.Add(particleToAdd);
	}

	public void RemoveParticle(ChargedParticle particleToRemove)
	{
		if (particles == null) {
			particles = new System.Collections.ArrayList();
		}

		particles.Remove(particleToRemove);
	}
}
