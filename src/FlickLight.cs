/*
 * Each frame, wobbles a light's brightness slightly around 0.4.
 */
using UnityEngine;

public class FlickLight : MonoBehaviour
{
	public Light lightSource; //Light which flickers

	void Update ()
	{
		// Sine gives -1 to 1, so intensity stays 0.375 to 0.425.
		lightSource.intensity = 0.4f + 0.025f * Mathf.Sin (Mathf.Cos (Time.time * 2.341f) * 8);
	}
}
