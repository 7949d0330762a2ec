/*
 * Copies the object's world position into TestVector every frame, so it shows in the Inspector.
 */
using UnityEngine;
public class TestScript : MonoBehaviour
{	
	public Vector3 TestVector = Vector3.zero;
	
	private void Update ()
	{
		TestVector = transform.position;
	}
}
