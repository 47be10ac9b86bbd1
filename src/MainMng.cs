/*
 * Holds race state that the scene's scripts share through the static Instance. Checkpoints,
 * portals and kill volumes write into it on trigger, and the vehicle reads and clears those fields
 * each physics step.
 */
using UnityEngine;

public class MainMng : MonoBehaviour {
    public static MainMng Instance { get; private set; }

    public Checkpoint CurrentCheckpoint;
	public int CurrentLap;
	public int CheckpointNumber;
	public int FinishCheckpoint;
	public StartingPoint Start;
	public Portal NextPortal;
	public bool IsInSpace;
	public bool NeedKill;
	
	void Awake () 
	{
        // A duplicate destroys its own GameObject and leaves the first one as Instance.
        if(Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
		
		CurrentLap = 0;		
		CheckpointNumber = 0;
		CurrentCheckpoint = null;
		IsInSpace = false;
		FinishCheckpoint = 0;

        Instance = this;       
    }
}
