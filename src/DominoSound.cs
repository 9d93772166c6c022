/*
 * Plays the next note from a shared cycle once on this object's first moving collision and once on
 * its first moving trigger entry, advancing a global index each time.
 */
using System;
using UnityEngine;

[Serializable]
public class DominoSound : MonoBehaviour
{
	private bool soundPlayed;
	private bool triggerSoundPlayed;
	
	public virtual void  Start()
	{
	}
	
	public virtual void OnCollisionEnter(Collision coll)
	{
		if (!soundPlayed)
			if (rigidbody.velocity.sqrMagnitude > 0) {
				soundPlayed = true;
					
				// Modulo wraps the shared index, e.g. index 7 with 5 paths plays path 2.
				AudioManager.Instance.PlayOneShot(AudioManager.Instance.shapeNotesPaths[GameControllerDomino.soundFXIndex%AudioManager.Instance.shapeNotesPaths.Length], 1.0F);
				GameControllerDomino.soundFXIndex++;
			}
	}
	
	public virtual void OnTriggerEnter()
	{
		if (!triggerSoundPlayed)
			if (rigidbody.velocity.sqrMagnitude > 0) {
				triggerSoundPlayed = true;
					
				AudioManager.Instance.PlayOneShot(AudioManager.Instance.shapeNotesPaths[GameControllerDomino.soundFXIndex%AudioManager.Instance.shapeNotesPaths.Length], 1.0F);
				GameControllerDomino.soundFXIndex++;
			}
	}
}
