/*
 * Scrolls the material's texture along x over time and flickers a light and the material tint
 * together. It adds a Light if none exists, and removes itself when there is no renderer.
 */
using UnityEngine;

public class PanTexture : MonoBehaviour {

	// Use this for initialization
	private float flicker;
	private Color initialColor;
	void Start () {
		if (renderer == null) {
			Destroy(this);
			return;
		}

		if(light == null){
			gameObject.AddComponent("Light");
		}

		if (renderer.material.HasProperty("_TintColor")) {
			initialColor = renderer.material.GetColor("_TintColor");
		}

		// If the material has no _TintColor, initialColor stays all zero and the light is black.
		light.color = initialColor;
	}
	
	// Update is called once per frame
	void Update () {
		Vector2 pan = new Vector2 (-Time.time, 0);
		renderer.material.mainTextureOffset = pan;

		// Fires on roughly 30% of frames; flicker falls in 0.2..1.2, so intensity falls in
		// 0.16..0.96.
		if (Random.value >= 0.7f) {

			flicker = Random.value + 0.2f;
			light.intensity = flicker * 0.8f;
			renderer.material.SetColor("_TintColor", new Color(initialColor.r * flicker, initialColor.g * flicker, initialColor.b * flicker));
		}
	}
}
