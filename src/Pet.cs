/*
 * Drives a single pet through a state machine in Update: it wanders, flies up and spins, or
 * charges the camera and wobbles. Size and tint are set once in Start from the player's level and
 * experience, using the same formulas as the showdown. While the pet is moving, a timer with a
 * random 5–15 s limit picks the next state; the spin and camera-hit states run to completion and
 * then hand control back to moving. isKinematic is off while the pet wanders and on while script
 * positions it, so physics acts only during the wander.
 */
using UnityEngine;

public class Pet : MonoBehaviour
{		
	private int _levelMax = 100;
	
	private float _scaleMax = 2f;
	private float _scaleMin = 0.5f;
	
	private int _alphaMin = 60;
	private int _alphaMax = 255;  
	
	/// <summary>
	/// Wander speed is rerolled between 2 and 10 at each destination. It is a Lerp rate, so higher
	/// values close the gap faster rather than setting a fixed velocity; camera-hit overwrites it
	/// with 8.
	/// </summary>
	private float _petSpeed = 6.0f;
	private float _petSpeedMin = 2.0f;
	private float _petSpeedMax = 10.0f;
	
	/// <summary>
	/// Minimum time the pet must spend moving before it may drop its current target; rerolled
	/// between 1 and 5 s.
	/// </summary>
	private float _specialEventTime = 1.0f;
	private float _specialEventTimeMin = 1.0f;
	private float _specialEventTimeMax = 5.0f;
	
	private float _changeStateTime = 1;
	private float _changeStateTimeMin = 5;
	private float _changeStateTimeMax = 15;
	
	private int _level;
	private int _currentEXP;
	private int _nextEXP;
	private int _prevEXP;

	private float _currentTime;
	private float _currentStateTime;
	
	private Vector3 _randPos = Vector3.zero;
	private bool _ismoving;
	private float _radius = 4.0f;
	
	/// <summary>
	/// Spin rate in degrees per second for fly-and-rotate: it climbs from 200 until it passes 1888,
	/// then falls back below 200.
	/// </summary>
	private float _rotationSpeed = 200.0f;
	private float _maxRotationSpeed = 1888.0f;
	private bool _slowingRotation;
	private bool _completerotation;
	
	/// <summary>
	/// Camera-hit progress runs through these flags in order: _firstrun marks set-up done, _hitcam
	/// the camera reached, _inPosToShake the shake spot reached, and _waitforCamera the 0.7 s pause
	/// over. The preparing state reuses _firstrun.
	/// </summary>
	private bool _hitcam;
	private bool _inPosToShake;
	private bool _firstrun;
	private bool _waitforCamera;
	
	private Vector3 _shakePos;
	private float _elapsedtime;
	private float _oldshakedegree;
	private float _shakedegree = 7;
	private float _startshakerate;
	private float _shakerate = 33f;
	/// <summary>
	/// Each swing multiplies the shake rate by it, so after 10 swings 33 drops to about 17.8.
	/// </summary>
	private float _slowershakevalue = 0.94f;
	private Quaternion _startRotation;
	private Quaternion _endRotation;
	private int _shakecounter = 0;
	private int _maxshakes = 10;
	/// <summary>
	/// 0.8 s spent easing back upright after the last swing.
	/// </summary>
	private float _uprightTime = 0.8f;
	
	private enum PetState
	{
		idle,
		moving,
		flyandrotate,
		camerahit,
		derp,
		preparing
	}
	
	private Camera _camera;
	private PetState _currentState = PetState.moving;

	// Use this for initialization
	void Start ()
	{
		_camera = Camera.main;	
		_petSpeed = Random.Range(_petSpeedMin, _petSpeedMax);
		_changeStateTime = Random.Range(_changeStateTimeMin, _changeStateTimeMax);
		_specialEventTime = Random.Range(_specialEventTimeMin, _specialEventTimeMax);

		_level = Gamedata.Instance.UserLevel;
		_currentEXP = Gamedata.Instance.CurrentExperience;
		_nextEXP = Gamedata.Instance.CalculateNextLevel(_level);
		_prevEXP = Gamedata.Instance.CalculatePrevLevel(_level);
		transform.localScale = calcScale(_level);
		renderer.material.color = calcColor(_nextEXP,_prevEXP,_currentEXP);
	}
	
	// Update is called once per frame
	void Update ()
	{
		// The timer runs in every state but is only checked while moving, so a long spin or camera
		// hit can leave it past the limit and force a new choice on the first moving frame.
		_currentTime += Time.deltaTime;
			if(_currentTime > _changeStateTime && _currentState == PetState.moving)
			{
				_currentTime = 0;
				_changeStateTime = Random.Range(_changeStateTimeMin, _changeStateTimeMax);
			
				// The integer Random.Range excludes its upper bound, so 0, 1 and 2 are equally
				// likely.
				int state = Random.Range(0, 3);
				switch(state)
				{
				case 0:
					_currentState = PetState.moving;
					break;
				case 1:
					_currentState = PetState.flyandrotate;
					break;
				case 2:
					_currentState = PetState.camerahit;
					break;
				}
		
				
			}
		
		switch(_currentState)
		{
			case PetState.idle:
				rigidbody.isKinematic = false;
				break;
			case PetState.moving:	
				rigidbody.isKinematic = false;
				_currentStateTime += Time.deltaTime;
			
				if(_ismoving)
				{
					// A per-frame Lerp fraction eases the pet in, covering a share of the
					// remaining distance each frame instead of moving at a constant speed.
					transform.position = Vector3.Lerp(transform.position, _randPos, Time.deltaTime*_petSpeed);
					// The target is dropped only when the pet is within 0.5 of it and the minimum
					// time has passed; until then the pet keeps easing toward the same point.
					if(Vector3.Distance(transform.position, _randPos) < 0.5f && _currentStateTime > _specialEventTime)
					{
						_ismoving = false;
						_currentStateTime = 0;
						_petSpeed = Random.Range(_petSpeedMin, _petSpeedMax);
					}
				}
				else
				{
					// Picks a point within radius 4 on the XZ plane by moving the circle's second
					// coordinate to z, then sets the height to half the pet's scale minus 0.1.
					_randPos = Random.insideUnitCircle * _radius;
					_randPos.z = _randPos.y;
					_randPos.y = transform.localScale.y*0.5f - 0.1f;
					_ismoving = true;
				
				
					_specialEventTime = Random.Range(_specialEventTimeMin, _specialEventTimeMax);
				}
			
				break;
			case PetState.flyandrotate:
				rigidbody.isKinematic = true;
				// The pet rises to height 2 while keeping its x and z; spinning starts only once
				// it is within 0.2 of that height.
				Vector3 pos = new Vector3(transform.position.x, 2 , transform.position.z);
				transform.position = Vector3.Lerp(transform.position, pos, Time.deltaTime*8);
			
				if(Vector3.Distance(transform.position, pos) < 0.2f)
				{
					if(!_slowingRotation)
					{
						transform.Rotate(Vector3.up, Time.deltaTime * _rotationSpeed, Space.World);
						// Multiplying by (1 + deltaTime) every frame grows the rate roughly
						// exponentially, so 200 reaches 1888 in about 2.2 s; the (1 − deltaTime)
						// decay takes about as long.
						_rotationSpeed = _rotationSpeed + (_rotationSpeed*Time.deltaTime);
					
						if(_rotationSpeed > _maxRotationSpeed)
						{
							_slowingRotation = true;
						}
					}
					else
					{
						transform.Rotate(Vector3.up, Time.deltaTime *_rotationSpeed, Space.World);
						_rotationSpeed = _rotationSpeed - (_rotationSpeed*Time.deltaTime);
					
						if(_rotationSpeed < 200)
						{
							_completerotation = true;
						}
					}
				
					// Turning physics back on lets the pet drop from the spin height.
					// _rotationSpeed is left just under 200, so the next spin starts from there.
					if(_completerotation)
					{
						_currentState = PetState.moving;
						_completerotation = false;
						_slowingRotation = false;
						rigidbody.isKinematic = false;
					}
				}
			
				break;
			case PetState.camerahit:
			// Set-up runs once per hit. The rotation is zeroed, the first swing goes from upright
			// to +7° about z, and the base shake rate is saved for restoring. A shake spot is then
			// picked near (0, 1, −5 + scale z) with a small random offset.
			if(!_firstrun)
			{
				_currentStateTime = 0.0f;
				transform.rotation = Quaternion.Euler(Vector3.zero);
				_startRotation = transform.rotation;
				_oldshakedegree = _shakedegree;
				_endRotation = transform.rotation * Quaternion.Euler(new Vector3(0,0,_shakedegree));
				_elapsedtime = 0.0f;
				_firstrun = true;
				_startshakerate = _shakerate;
				_petSpeed = 8f;
				
				_shakePos = new Vector3(0 + Random.Range(-0.3f,0.3f), 1 + Random.Range(-0.2f,0.2f), -5 + transform.localScale.z);
			}
				
			rigidbody.isKinematic = true;
			// Half the pet's depth is added to z, so the pet's front face, not its centre, arrives
			// near z = −5.6.
			Vector3 posend = new Vector3(0, 1, -5.6f + transform.localScale.z * 0.5f);
			
			if(!_hitcam)
			{
				
				transform.position = Vector3.Lerp(transform.position, posend, Time.deltaTime * _petSpeed * 2f);
			
				if(Vector3.Distance(transform.position, posend) < 0.2f)
				{
					// Because _hitcam is set right after, the Shake message goes out only once per
					// hit.
					_camera.SendMessage("Shake", new Vector2(0.2f,0.003f));
					_hitcam = true;
				}
			
			}
			else
			{
				transform.position = Vector3.Lerp(transform.position, _shakePos, Time.deltaTime*_petSpeed*0.5f);
				
				
				if(Vector3.Distance(transform.position, _shakePos) < 0.1f)
				{
					_inPosToShake = true;
				}
			}

			// Swings begin only after a 0.7 s pause at the shake spot.
			if(_inPosToShake && _shakecounter != _maxshakes)
			{
				if(!_waitforCamera)
				{
					_currentStateTime += Time.deltaTime;
					if(_currentStateTime > 0.7f)
					{
						_currentStateTime = 0;
						_waitforCamera = true;
					}
				}
				if(_elapsedtime < 1 && _waitforCamera)
				{	
					// _elapsedtime grows by 33 × deltaTime, so the first swing takes about 1/33 s;
					// Slerp clamps t at 1, which leaves the pet on the end angle.
					_elapsedtime += Time.deltaTime * _shakerate;
					transform.rotation = Quaternion.Slerp(_startRotation, _endRotation, _elapsedtime);
				
				// eulerAngles.z reports −7° as 353°, so the first test catches a swing ending at
				// +7 and the second catches one ending at −7. The 0.2° window absorbs float error.
				if((transform.rotation.eulerAngles.z > _shakedegree-0.2f && transform.rotation.eulerAngles.z < _shakedegree+0.2f) || 
				   ((transform.rotation.eulerAngles.z > 360-_oldshakedegree-0.2f) && transform.rotation.eulerAngles.z < 360.0f-_oldshakedegree+0.2f))
				{
				 _startRotation = transform.rotation;
				// Each match flips the side, counts a swing and slows the next one. Ten swings is
				// an even number, so _shakedegree is back at +7 for the next hit.
				_shakedegree = _shakedegree * (-1);
				_endRotation = Quaternion.Euler(new Vector3(0,0,0)) *  Quaternion.Euler(new Vector3(0,0,_shakedegree));
				_elapsedtime = 0;
				_shakecounter++;
				_shakerate *= _slowershakevalue;
				}
				}
			}
			else if(_shakecounter == _maxshakes)
			{
				_startRotation = transform.rotation;
				_currentStateTime += Time.deltaTime;
				// _startRotation is reset to the current rotation every frame, so this eases
				// toward upright by deltaTime times the reduced rate each frame.
				transform.rotation = Quaternion.Slerp(_startRotation, Quaternion.identity, Time.deltaTime*_shakerate);
				
				// After 0.8 s every camera-hit flag and the shake rate are restored, and the pet
				// heads at once toward (2 × x, 0, −4 + scale z).
				if(_currentStateTime > _uprightTime)
				{
				 _hitcam = false;
				_inPosToShake = false;
				_firstrun = false;
				_currentStateTime = 0;
				_shakecounter = 0;
				_shakerate = _startshakerate;
				_waitforCamera = false;
				
				 _currentState = PetState.moving;
				
				_randPos = new Vector3(transform.position.x*2, 0, -4 + transform.localScale.z);
				_ismoving = true;
				}
			}

				break;
			case PetState.derp:
				break;
			case PetState.preparing:
		
			if(!_firstrun)
			{
				_firstrun = true;
				_startRotation = transform.rotation;
				// The target rotation keeps the current x and z tilt and zeroes the heading about
				// y.
				_endRotation = Quaternion.identity * Quaternion.Euler(new Vector3(transform.rotation.eulerAngles.x, 0, transform.rotation.eulerAngles.z));
			}
			
			// Slerp clamps t at 1, so the turn finishes after a third of a second; the pet then
			// holds until _elapsedtime reaches 2, about 0.67 s in.
			if(_elapsedtime < 2)
				{	
					_elapsedtime += Time.deltaTime*3;
					transform.rotation = Quaternion.Slerp(_startRotation, _endRotation, _elapsedtime);
				}
				else
				{
					_elapsedtime = 0;
					_firstrun = false;
					_currentState = PetState.moving;
				}
		
				break;
		}
	}

	/// <summary>
	/// Uses the same level-to-scale line as the showdown, 0.015 × level + 0.5, clamped at level
	/// 100, with level 0 treated as 1.
	/// </summary>
	private Vector3 calcScale(int level)
	{
		if(level > _levelMax)
			level = _levelMax;
		float f = ((_scaleMax - _scaleMin) / _levelMax) * (level == 0?1:level) + _scaleMin;
		
		return (Vector3.one * f);
	}
	
	/// <summary>
	/// Uses the same alpha and color rule as the showdown. Here Start passes the bounds for the
	/// stored user level, while the hue band comes from recalculating the level from experience.
	/// </summary>
	private Color calcColor(int nextEXP, int prevEXP, int currentEXP)
	{ //Alpha = 255 MAX and 60 Min
		float a = ((float)(_alphaMax - _alphaMin) / (nextEXP - prevEXP) * ((currentEXP == 0?1:currentEXP) - (float)prevEXP) + _alphaMin) / _alphaMax;
		
		int level = Gamedata.Instance.CalculateLevel(currentEXP);
		
		if(level > _levelMax)
			a = 1;
		
		if(level >= 0 && level < 25)
		{
			return new Color(231f/255f,179f/255f,179f/255f,a);
		}
		else if(level >= 25 && level < 50)
		{
			return new Color(179f/255f,194f/255f,1f,a);
		}
		else if(level >= 50 && level < 75)
		{
			return new Color(192f/255f,230f/255f,192f/255f,a);
		}
		
		return new Color(225f/255f,194f/255f,240f/255f,a);
	}
}
