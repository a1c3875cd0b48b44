/*
 * Serializable set of audio clip slots, one for each sound the game plays. Because the fields are
 * public, Unity serializes them with whatever object owns an instance, so clips are assigned there
 * rather than in code.
 */
using UnityEngine;

[System.Serializable]
public class SoundList {

	public AudioClip mouseDown;
	public AudioClip mouseUp;
	public AudioClip protonAppear;
	public AudioClip electronAppear;
	public AudioClip destroyParticle;
	public AudioClip addParticleToAtom;
	public AudioClip positiveCount;
	public AudioClip negativeCount;
	public AudioClip neutralCount;
	public AudioClip finishedCount;
	public AudioClip countStart;
	public AudioClip calculate;
	public AudioClip nextAtom;
	public AudioClip fieldMeterAppear;
	public AudioClip whoosh;
	public AudioClip success;
	public AudioClip failure;
	public AudioClip labAmbience;
	public AudioClip labAmbienceAlt;
	public AudioClip targetAppear;
	public AudioClip targetFade;
	/// <summary>
	/// Fader reads fadeOut and fadeIn through Game.instance.sounds and plays nothing when a slot is
	/// null.
	/// </summary>
	public AudioClip fadeOut;
	public AudioClip fadeIn;
	public AudioClip failToAdvanceTextCard;
	public AudioClip zap;
	public AudioClip giggle;
	public AudioClip activateField;
	public AudioClip deactivateField;
	public AudioClip balloonStick;
	public AudioClip balloonRelease;
	public AudioClip dragStart;
	public AudioClip dragEnd;
	public AudioClip pumpOutAtom;
	public AudioClip pumpOutAtomClickIntoPlace;

}
