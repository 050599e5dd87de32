/*
 * Every frame copies horizObl and vertObl into the camera's projection matrix, which tilts the
 * view into an oblique projection.
 */
using UnityEngine;

public class MakeCameraOblique : MonoBehaviour {
	public float horizObl;
	public float vertObl;
	
	void Start () 
	{
	}
	
	void Update () 
	{
		SetObliqueness(horizObl, vertObl);
	}
	
	void SetObliqueness(float horizObl, float vertObl) {
		Matrix4x4 mat = camera.projectionMatrix;
		mat[0, 2] = horizObl;
		mat[1, 2] = vertObl;
		camera.projectionMatrix = mat;
	}
}
