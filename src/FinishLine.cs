/*
 * Each time a collider with a PhysicsCharacterMotor enters this trigger, the place that motor
 * returns is reported to the GameEngine found on the object tagged Engine.
 */
using UnityEngine;

public class FinishLine : MonoBehaviour {
	private GameEngine engine;
	
	void SetEngine(GameEngine newEngine) {
		engine = newEngine;
	}

	void Start () {
		engine = GameObject.FindWithTag("Engine").GetComponent<GameEngine>();
	}

	void Update () {
		
	}
	
	void OnTriggerEnter(Collider other) {
		PhysicsCharacterMotor player = other.GetComponent<PhysicsCharacterMotor>();
		if (player != null) {
			int place = player.FinishLineCrossed();
			engine.RegisterFinish(place);
			Debug.Log("FINISHED");
		}
	}
}
