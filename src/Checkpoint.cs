using UnityEngine;

/// <summary>
/// Registers itself with MainMng on start; the first entry by the player counts it toward finishing
/// the track, and every entry makes it the respawn point.
/// </summary>
public class Checkpoint : MonoBehaviour {
	private int ValidatedLap;
	
	public bool IsInSpace;
	public bool FinalCheckpoint;
	
	// Use this for initialization
	void Start () 
	{
		ValidatedLap = 0;
		MainMng.Instance.CheckpointNumber ++;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnTriggerEnter (Collider other) {
	  if (other.collider.tag == "Player") 
	  {
		MainMng.Instance.CurrentCheckpoint = this;
		
		// Only the first pass counts, so driving through again cannot raise FinishCheckpoint past
		// CheckpointNumber.
		if (ValidatedLap == 0)
			MainMng.Instance.FinishCheckpoint ++;

		ValidatedLap ++;
	  }
	}
}
