using UnityEngine;

/// <summary>
/// Marks the player for respawn; VehiculeMesh does the actual reset.
/// </summary>
public class KillMesh : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnTriggerEnter (Collider other) {
	  if (other.collider.tag == "Player") 
	  {
		MainMng.Instance.NeedKill = true;
	  }
	}
}
