/*
 * Tilts this object about the Z axis by the accelerometer Y reading and drops a physics sphere
 * onto it at start. While Gamedata reports the game stopped, the sphere is frozen as kinematic.
 * When play resumes it is released with a leftward push, and each frame it sits at y = -5 or lower
 * spawns a fail sign.
 */
using UnityEngine;

public class AccelerometerGame : MonoBehaviour 
{
	float _offsetX;
	float _deathZoneY;
	float _boardAdjust;
	float _sensitivity;
	GameObject _sphere;
	
	void Start ()
	{
		_offsetX = transform.position.x;
		_deathZoneY = -5f;
		_sensitivity = 1f;
		_sphere = GameObject.CreatePrimitive(PrimitiveType.Sphere);
		_sphere.AddComponent<Rigidbody>();
		_sphere.GetComponent<Rigidbody>().isKinematic = false;
		_sphere.renderer.material = Resources.Load("Materials/Game1",typeof(Material)) as Material;
		// Board input reverses and doubles the tilt.
		_boardAdjust = (InputManager.Instance.UsingBoard) ? -2f : 1f;
	}
	
	void Update ()
	{	
		if(!Gamedata.Instance.IsRunning) {
			if(!_sphere.GetComponent<Rigidbody>().isKinematic)
				_sphere.GetComponent<Rigidbody>().isKinematic = true;
			return;
		}
		if(_sphere.GetComponent<Rigidbody>().isKinematic) {
			_sphere.GetComponent<Rigidbody>().isKinematic = false;
			_sphere.GetComponent<Rigidbody>().velocity = new Vector3(-1,0,0);
		}
		
		transform.Rotate(Vector3.back,InputManager.Instance.Input.Accelerometer.Y * _sensitivity * Time.deltaTime * _boardAdjust); 
		if(_sphere.transform.position.y <= _deathZoneY) {
			Gamedata.Instance.SpawnFailSign(new Vector3(_offsetX, 0,-5));
		}
		if(_sphere.rigidbody.velocity.x == 0) {
			transform.Rotate(Vector3.back, Time.deltaTime);	
		}
	}
	void OnApplicationQuit()
	{
		InputManager.Instance.Shutdown();
	}
}
