/*
 * Drives the player vehicle each physics step. It runs the lap timer, turns arrow keys into forces
 * on the target rigidbody, and keeps the body aligned to the ground under it. This transform and
 * the mesh copy the rigidbody's position, while their rotation is smoothed separately. Portal,
 * respawn and space state pass through MainMng.Instance, which this step reads and clears.
 */
using UnityEngine;

public class VehiculeMesh : MonoBehaviour {


	public Transform target;
    
    public Transform mesh;
	
	public FollowingCamera CamActor;
	
	public float MinZHeight;
	
	public GUIText	TimerText;
	public GUIText TimerTextShadow;
	
	private float Timer;
	/// <summary>
	/// Only Start sets this false, so once the track is finished the timer stays frozen.
	/// </summary>
	private bool FinishedTrack;
	
	Quaternion OldRotation;
	Vector3 LastNormal;	
	
	// Use this for initialization
	void Start () 
	{
		LastNormal = Vector3.up;	
		Timer = 0;
		FinishedTrack = false;
	}
    
    void FixedUpdate () 
	{		
		float deltaTime = Time.fixedDeltaTime;
		
		if (MainMng.Instance != null)
		{		
			// The track counts as done when every checkpoint has been entered at least once, or
			// when the last one touched is marked final.
			if (MainMng.Instance.FinishCheckpoint >= MainMng.Instance.CheckpointNumber)
			{
				FinishedTrack = true;
			}
			
			if (MainMng.Instance.CurrentCheckpoint != null && MainMng.Instance.CurrentCheckpoint.FinalCheckpoint)
			{
				FinishedTrack = true;
			}
		}

		
		if (!FinishedTrack)
		{
			Timer += deltaTime;
		}
		
		// TimeSpan.Minutes wraps at 60, and milliseconds divided by 10 give hundredths, so 65.437
		// seconds shows as 01:05:43.
		System.TimeSpan t = System.TimeSpan.FromSeconds(Timer);
		string FormattedTime = string.Format("{0:D2}:{1:D2}:{2:D2}", 
        	t.Minutes, 
        	t.Seconds, 
        	t.Milliseconds / 10);
			
		TimerText.text = FormattedTime;
		TimerTextShadow.text = FormattedTime;
		
		bool IsPlayerInSpace = MainMng.Instance != null && MainMng.Instance.IsInSpace;
		// This is kept before a pending portal changes the flag, so the fall check below sees both
		// the old zone and the new one.
		bool WasPlayerInSpace = IsPlayerInSpace;
		
		if (MainMng.Instance != null && MainMng.Instance.NextPortal != null)
		{
			// A portal entered since the last step sets the zone at once, so gravity and the
			// post-teleport push below already use the new zone.
			IsPlayerInSpace = MainMng.Instance.NextPortal.PortalToSpace;
			MainMng.Instance.IsInSpace = IsPlayerInSpace;
		}
		
		
		float Speed = 1600;
	
	    bool Forward = Input.GetKey(KeyCode.UpArrow);
	    bool Backward = Input.GetKey(KeyCode.DownArrow);
	    bool Left = Input.GetKey (KeyCode.LeftArrow);
	    bool Right = Input.GetKey (KeyCode.RightArrow);
				
		float Acceleration = 0.0f;
		Vector3 TotalForce = Vector3.zero;
		
		
		Vector3 ForwardObject = Vector3.Normalize(transform.forward);
		Vector3 RightObject = Vector3.Normalize(transform.right);
	
	    float Velocity = target.transform.rigidbody.velocity.magnitude;
		float ForwardVelocity = Vector3.Dot(ForwardObject, target.transform.rigidbody.velocity);
		
		// Accelerate
	    if(Forward)
	    {
			Acceleration = Acceleration + Speed * deltaTime;
	    }
		
		TotalForce = TotalForce + ForwardObject * Acceleration;

	
		float SlideMultiplier = 0.7f;
		float SlideLengthSpeed = 30;
		
		float SlideForce = 500;
		
		// The turn grows with speed up to 30, plus a fixed part: at a 0.02 second step that is
		// min(speed, 30) + 3.2, so at full speed each step turns about 0.7 × 33.2 ≈ 23 degrees.
		float LengthFinal = Mathf.Min(Velocity, SlideLengthSpeed) + 0.1f * Speed * deltaTime;
		float Steering = 0.0f;
		
	    if(Left)
	    {
			// The sideways push scales with forward speed and reaches its full 500 times the step
			// at 10 units per second; reversing gives none.
			Steering = Steering - SlideMultiplier * LengthFinal;
			
			// Slide
			TotalForce = TotalForce - RightObject * Mathf.Clamp01(ForwardVelocity / 10) * SlideForce * deltaTime;
	    }
	    if(Right)
	    {
			Steering =  Steering + SlideMultiplier * LengthFinal;
			
			// Slide
			TotalForce = TotalForce + RightObject * Mathf.Clamp01(ForwardVelocity / 10) * SlideForce * deltaTime;
	    }
	
			
		float GroundRatio = 0.0f;
		float RayMaxDist = 5.0f;
		
		bool IsSticky = false;
		
		float GroundMaxDist = 1.5f;
	
		Vector3 GroundNormal = IsPlayerInSpace ? Vector3.down : Vector3.up;
		Vector3 ImpactNormal = GroundNormal;

		Vector3 GroundDirection = -transform.up;
		
		RaycastHit hit;
	    if (Physics.Raycast (transform.position, GroundDirection, out hit, RayMaxDist))
	    {
			ImpactNormal = Vector3.Normalize(hit.normal);
			IsSticky = hit.collider.CompareTag("Track_Magnet");
			
			// Thrust applies only near the ground: GroundRatio falls from 1 at contact to 0 at 1.5
			// units, so a hit at 0.75 gives 0.5. A magnet hit farther out still snaps the normal
			// but gives 0. Trigger colliders are ignored.
			if (hit.distance < GroundMaxDist || IsSticky)
			{
				if (!hit.collider.isTrigger)
				{
					GroundRatio = 1.0f - Mathf.Clamp01(hit.distance / GroundMaxDist);
					// Snap to normal			
					LastNormal = Vector3.Normalize(hit.normal);
				}
			}
	    }
		else
		{
			// Snap to normal
			LastNormal = Vector3.Slerp(LastNormal, GroundNormal, deltaTime * 0.5f);	
		}
	    
		
		// Switch to magnet mode
		Vector3 magneticAttractionVelocity = Vector3.zero;
		
		// Stickiness is decided again here. It holds only when the first ray hit a Track_Magnet
		// collider and a second ray, cast against the impact normal, finds something within 10
		// units.
		IsSticky = false;
		
		RaycastHit magnetHit;
		
	    if (Physics.Raycast(target.transform.position, -ImpactNormal, out magnetHit, 10) && hit.collider && hit.collider.CompareTag("Track_Magnet"))
		{
			IsSticky = true;
			// The pull grows with distance beyond half a unit, so it is zero at 0.5 units or
			// closer.
			magneticAttractionVelocity = -ImpactNormal * Mathf.Max(0, magnetHit.distance - 0.5f);
		}
		
		if (IsSticky)
		{
			target.rigidbody.useGravity = false;
            target.transform.rigidbody.AddForce(magneticAttractionVelocity * deltaTime * 1000);
		}
		else if (IsPlayerInSpace)
		{
			// No gravity in space, just push upwards
			target.rigidbody.useGravity = false;
            target.transform.rigidbody.AddForce(Vector3.up * 9.8f);
		}
		else
		{
			target.rigidbody.useGravity = true;
		}
		
		transform.Rotate(new Vector3(0, Steering, 0));
		
		// Drive and slide forces are scaled by GroundRatio, so none of them apply in the air.
		target.transform.rigidbody.AddForce(TotalForce * GroundRatio);
		
		if (Backward)
		{
			// Brake divided by the step equals 2 for any step up to 0.5 seconds, so braking pushes
			// against the velocity with twice its size times GroundRatio.
			float Brake = Mathf.Min(2.0f * deltaTime, 1.0f);
        	target.transform.rigidbody.AddForce(-GroundRatio * Brake * target.transform.rigidbody.velocity / deltaTime);
	    }
		
		
		transform.position = target.transform.position;
        mesh.position = transform.position;
		
		
		Quaternion myRotation = transform.rotation;
		
		// This tilts the steered rotation so that its up vector matches LastNormal, then eases
		// toward it: at 0.02 seconds each step covers 20% of the remaining turn.
		Quaternion rotationOffset = Quaternion.FromToRotation(Vector3.Normalize(transform.up), LastNormal);
		
		myRotation = rotationOffset * myRotation;
		
		OldRotation = Quaternion.Slerp(OldRotation, myRotation, deltaTime * 10);

		mesh.rotation = OldRotation;
		transform.rotation = OldRotation;
		
		// The tilt is applied after the copy on every step, so the mesh's extra -90 degrees about
		// its local x axis never accumulates.
		mesh.Rotate(-90, 0, 0);

        if (MainMng.Instance != null)
        {
            if (MainMng.Instance.NextPortal != null)
            {
                Portal NextPortal = MainMng.Instance.NextPortal;
                if (NextPortal != null)
                {
                    // The teleport moves all three transforms, keeps only the goal's pitch and
                    // yaw, and zeroes velocity; the camera is told to snap instead of easing.
                    target.transform.position = NextPortal.Goal.position;
                    transform.position = target.transform.position;
                    mesh.position = transform.position;
					Vector3 eulerAngle = NextPortal.Goal.rotation.eulerAngles;
					transform.rotation = Quaternion.Euler(eulerAngle.x, eulerAngle.y, 0);
					OldRotation = transform.rotation;
					LastNormal = Vector3.up;
					target.rigidbody.velocity = Vector3.zero;
					target.rigidbody.angularVelocity = Vector3.zero;
					if (IsPlayerInSpace)
					{
						target.transform.rigidbody.AddForce(Vector3.down * 1000);
					}
					else
					{
						target.transform.rigidbody.AddForce(Vector3.up * 600 + Vector3.forward * 300);
					}
					CamActor.NoInterpolate = true;
                }

                MainMng.Instance.NextPortal = null;
            }
            
            // Falling below MinZHeight kills only when the player was out of space and still is on
            // this step.
            if (!IsPlayerInSpace && !WasPlayerInSpace)
            {
                if (transform.position.y < MinZHeight)
                {
                    MainMng.Instance.NeedKill = true;
                }
            }

            if (MainMng.Instance.NeedKill)
            {
                // Respawn goes to the last checkpoint touched, or to the start when there is none.
                // A checkpoint restores its own space flag, while the start always means out of
                // space.
                MainMng.Instance.NeedKill = false;

                if (MainMng.Instance.CurrentCheckpoint != null)
                {
                    Checkpoint CurrentCheckpoint = MainMng.Instance.CurrentCheckpoint;
                    target.transform.position = CurrentCheckpoint.transform.position;
                    transform.position = target.transform.position;
                    mesh.position = transform.position;
                    Vector3 eulerAngle = CurrentCheckpoint.transform.rotation.eulerAngles;
                    transform.rotation = Quaternion.Euler(eulerAngle.x, eulerAngle.y, 0);
                    OldRotation = transform.rotation;
                    LastNormal = Vector3.up;
                    target.rigidbody.velocity = Vector3.zero;
                    target.rigidbody.angularVelocity = Vector3.zero;
                    CamActor.NoInterpolate = true;
                    MainMng.Instance.IsInSpace = CurrentCheckpoint.IsInSpace;
                }
                else if(MainMng.Instance.Start != null)
                {
                    StartingPoint Start = MainMng.Instance.Start;
                    target.transform.position = Start.transform.position;
                    transform.position = target.transform.position;
                    mesh.position = transform.position;
                    Vector3 eulerAngle = Start.transform.rotation.eulerAngles;
                    transform.rotation = Quaternion.Euler(eulerAngle.x, eulerAngle.y, 0);
                    OldRotation = transform.rotation;
                    LastNormal = Vector3.up;
                    target.rigidbody.velocity = Vector3.zero;
                    target.rigidbody.angularVelocity = Vector3.zero;
                    CamActor.NoInterpolate = true;
                    MainMng.Instance.IsInSpace = false;
                }
            }
        }
	}
}
