using UnityEngine;

/// <summary>
/// Only records itself as the pending portal; VehiculeMesh moves the vehicle in its next
/// FixedUpdate.
/// </summary>
public class Portal : MonoBehaviour {
	public Transform Goal;
	public bool PortalToSpace;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	void OnTriggerEnter (Collider other) {
	  if (other.collider.tag == "Player") 
	  {
		MainMng.Instance.NextPortal = this;
	  }
	}
}
