/*
 * Moves this camera after a target each physics step, easing its position and look point toward
 * offsets given in the target's local space. It enables either the ice camera or the space camera
 * from MainMng's space flag, and the ice camera when no MainMng exists.
 */
using UnityEngine;

public class FollowingCamera : MonoBehaviour
{
	public Transform target;
	public Vector3 Offset;
	public Vector3 TargetOffset;
	public Camera IceCamera;
	public Camera SpaceCamera;
	
	public bool NoInterpolate;
	public float smooth = 10.0f;
	private Vector3 OldUpVector;
	private Vector3 OldTargetLocation;
    // Use this for initialization
    void Start () 
	{
		OldUpVector = Vector3.up;
	}
    
    void FixedUpdate () 
	{
		float deltaTime = Time.fixedDeltaTime;
		
		bool IsPlayerInSpace = MainMng.Instance != null && MainMng.Instance.IsInSpace;		
		
		if (IsPlayerInSpace)
		{
			IceCamera.enabled = false;
			SpaceCamera.enabled = true;
		}
		else
		{
			IceCamera.enabled = true;
			SpaceCamera.enabled = false;
		}
		
		Vector3 UpOffset = target.TransformDirection(Offset);
		Vector3 UpTargetOffset = target.TransformDirection(TargetOffset);
		
		// The vehicle sets this after a teleport or respawn; it snaps everything to the target
		// once and then clears itself.
		if (NoInterpolate)
		{
			OldTargetLocation = target.transform.position + UpTargetOffset;
	
			transform.position = target.position + UpOffset;

			OldUpVector = target.transform.up;
			
			NoInterpolate = false;
		}
		
		// Each step closes deltaTime times smooth of the gap: at 0.02 seconds and smooth 10, the
		// camera covers 20% of the remaining distance.
		OldTargetLocation = Vector3.Lerp(OldTargetLocation, target.transform.position + UpTargetOffset, deltaTime * smooth);
		transform.position = Vector3.Lerp(transform.position, target.position + UpOffset, deltaTime * smooth);
		
		OldUpVector = Vector3.Normalize(Vector3.Slerp(OldUpVector, target.transform.up, deltaTime * 1.0f));
		// Always look at the target
		transform.LookAt(OldTargetLocation, OldUpVector);
	
	}
	

}
