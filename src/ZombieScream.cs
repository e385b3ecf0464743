using System;
using System.Linq;

using UnityEngine;

public class ZombieScream : MonoBehaviour
{
	private Animator animator;						// For easy access
	public AudioSource scream;						// Ref. for play
	public AudioSource shout;						// Ref. for play
	private float nextScream;						// Timer, next scream
	
	void Start ()
	{
 		nextScream = Time.time + 3;					// Don't play on spawn
		// Overwrites the inspector value with the first AudioSource on this object.
		scream = GetComponent<AudioSource> ();			// Get it
		animator = GetComponent<Animator> ();					// Get it
	}
	
	void Update ()
	{
		if (Time.time > nextScream) {
			animator.SetTrigger ("attack");						// Trigger attack
			// Integer Range excludes the upper bound, so attack_type is 1 to 5.
			animator.SetInteger ("attack_type", UnityEngine.Random.Range (1, 6));									// Randomized attack ani
			// The next attack starts 8 to 12 seconds after this one.
			nextScream = Time.time + UnityEngine.Random.Range (8.0f, 12.0f);		// ..in time from now
		}
	}
	
	void Scream ()							// Called when zombie is about to attack, and zombie must play a sound
	{
		shout.Play ();
	}
	
	void AttackPlayer () 						// Called when the animation is done and zombie starts screaming
	{			
		scream.Play ();
	}
}
