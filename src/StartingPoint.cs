/*
 * When Active, places the vehicle's parent and rotation transforms at this object's position on
 * start, aligns the rotation transform's angles, and registers this object as MainMng's start.
 */
using UnityEngine;
public class StartingPoint : MonoBehaviour {

    public Transform Veh_Parent;
    public Transform Veh_Rotation;
    public Transform Veh_Mesh;
    public bool Active;
	// Use this for initialization
	void Start () {
		if (Active) {
            Veh_Parent.transform.position = transform.position;
            Veh_Rotation.transform.position = transform.position;
            // Copies this object's x and y Euler angles but forces z to zero, so any roll on this
            // object is dropped.
            Veh_Rotation.transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, 0f);
            MainMng.Instance.Start = this;

        }
        
	}
	
	// Update is called once per frame
	void Update () {
		
	}

   
}
