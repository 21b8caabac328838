/*
 * Holds black for one second, fades to clear over the next, then destroys the object.
 */
using UnityEngine;

public class FadeFromBlack : MonoBehaviour {
	private float fadedAmount = 2.0f;
	
	void Start () {
		
	}
	
	void Update () {
		fadedAmount -= Time.deltaTime;
		if (fadedAmount <= 0.0f) {
			Destroy(gameObject);
		}
		renderer.material.color = Color.Lerp(Color.clear, Color.black, fadedAmount);
	}
}
