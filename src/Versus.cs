/*
 * Stages a showdown between two cubes. The left cube's size and tint come from the player's
 * experience and the right cube's from the enemy's, both read once from Gamedata in Start. After a
 * two-second delay, Update drives the cubes together at a rising speed. When they touch, the one
 * with less experience (both on a tie) is pushed outward until it passes x = ±15 and its rigidbody
 * turns kinematic. IsFinished reports that moment, and OnGUI draws the names and a centred "vs"
 * each frame using styles and sizes computed once in Start.
 */
using UnityEngine;

public class Versus : MonoBehaviour
{

	private GameObject _cubeL;
	private GameObject _cubeR;
	private Material _material;
	/// <summary>
	/// Set once the start delay has passed; while true, both cubes travel toward each other, and
	/// contact clears it.
	/// </summary>
	private bool _approaching;
	/// <summary>
	/// A set flag marks that cube as the loser; it keeps moving outward until it crosses x = 15 on
	/// its side.
	/// </summary>
	private bool _weakL;
	private bool _weakR;
	/// <summary>
	/// One speed serves both the approach and the knockback, and it is never reset, so the
	/// knockback starts at whatever speed the approach reached.
	/// </summary>
	private float _collisionspeed;
	private float _currentTime;
	
	private GUIStyle _nameStyle;
	private GUIStyle _vsStyle;
	private Vector2 _nameSize;
	private Vector2 _vsSize;
	
	private string[] _playerNames;
	
	private int _levelMax = 100;
	
	private float _scaleMax = 2f;
	private float _scaleMin = 0.5f;
	
	private int _alphaMin = 60;
	private int _alphaMax = 255;
	
	private int _levelL;
	private int _currentEXPL;
	private int _nextEXPL;
	private int _prevEXPL;
	
	private int _levelR;
	private int _currentEXPR;
	private int _nextEXPR;
	private int _prevEXPR;
	
	private float _startDelay;
	private bool _animationStarted;
	
	/// <summary>
	/// The first entry is only measured, never drawn, so every name label gets the same fixed box
	/// size whatever the name's length.
	/// </summary>
	private string[] _text = {"wwwwwwwwwwwwwww", "vs"};
	
	// Use this for initialization
	void Start ()
	{
		_startDelay = 0.0f;
		_animationStarted = false;
		
		_material = Resources.Load("Materials/PetTransparent") as Material;
		
		_cubeL = GameObject.CreatePrimitive(PrimitiveType.Cube);
		_cubeL.name = "CubeL";
		_cubeL.transform.position = new Vector3(-4, 2, 0);
		_cubeL.AddComponent<Rigidbody>();
		
		// Size depends on the level alone, while alpha depends on where the current experience
		// sits between prevEXP and nextEXP for that level.
		_currentEXPL = Gamedata.Instance.CurrentExperience;
		_levelL = Gamedata.Instance.CalculateLevel(_currentEXPL);
		_nextEXPL = Gamedata.Instance.CalculateNextLevel(_levelL);
		_prevEXPL = Gamedata.Instance.CalculatePrevLevel(_levelL);
		
		_cubeL.renderer.material = _material;
		_cubeL.transform.localScale = calcScale(_levelL);
		_cubeL.renderer.material.color = calcColor(_nextEXPL, _prevEXPL, _currentEXPL);
		
		
		_cubeR = GameObject.CreatePrimitive(PrimitiveType.Cube);
		_cubeR.name = "CubeR";
		_cubeR.transform.position = new Vector3(4, 2, 0);
		_cubeR.AddComponent<Rigidbody>();
		
		_currentEXPR = Gamedata.Instance.EnemyExperience;
		_levelR = Gamedata.Instance.CalculateLevel(_currentEXPR);
		_nextEXPR = Gamedata.Instance.CalculateNextLevel(_levelR);
		_prevEXPR = Gamedata.Instance.CalculatePrevLevel(_levelR);
		
		_cubeR.renderer.material = _material;
		_cubeR.transform.localScale = calcScale(_levelR);
		_cubeR.renderer.material.color = calcColor(_nextEXPR, _prevEXPR, _currentEXPR);
		
		
		_playerNames = new string[2];	
		_playerNames[0] = Gamedata.Instance.Username;
		_playerNames[1] = Gamedata.Instance.EnemyName;
		
		// createStyles must run first, because getSizes measures text with the styles it builds.
		createStyles();
		getSizes();
		
		_approaching = false;
		_weakL = false;
		_weakR = false;
		
		_collisionspeed = 5;
		_currentTime = 0;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// The first 2 seconds after Start only accumulate _startDelay; the flag keeps this from
		// firing again once the fight has begun.
		if(!_animationStarted)
		{
			_startDelay += Time.deltaTime;
			if(_startDelay > 2.0f)
			{
				_approaching = true;
				_animationStarted = true;
			}
		}
		
		if(_approaching)
		{
			_currentTime += Time.deltaTime;
			
			_cubeL.transform.Translate(Vector3.right*Time.deltaTime*_collisionspeed);
			_cubeR.transform.Translate(Vector3.left*Time.deltaTime*_collisionspeed);
		
			_cubeL.transform.Translate(Vector3.up*Time.deltaTime*_collisionspeed);
			_cubeR.transform.Translate(Vector3.up*Time.deltaTime*_collisionspeed);
		
			// Each time more than 0.02 s has built up, the speed rises by 20%, e.g. 5 → 6 → 7.2,
			// so the approach accelerates steeply.
			if(_currentTime > 0.02f)
			{
				_collisionspeed = _collisionspeed + (_collisionspeed*0.2f);
				_currentTime = 0;
			}
			
		}
		
		// Contact counts when the centres are no farther apart than half the sum of the two
		// widths; scales 1.25 and 0.8 touch at 1.025. The test runs every frame, not only during
		// the approach.
		if(Vector3.Distance(_cubeL.transform.position, _cubeR.transform.position) <= (_cubeL.transform.localScale.x + _cubeR.transform.localScale.x)*0.5f)
		{
			_approaching = false;
			
			// Lower experience loses; equal experience sends both cubes away.
			if(_currentEXPL < _currentEXPR)
				_weakL = true;
			else if(_currentEXPR < _currentEXPL)
				_weakR = true;
			else
			{
				_weakR = true;
				_weakL = true;
			}
			
		}
		
		if(_weakL)
		{
			_cubeL.transform.Translate(Vector3.left*Time.deltaTime*_collisionspeed);
		}
		
		if(_weakR)
		{
			_cubeR.transform.Translate(Vector3.right*Time.deltaTime*_collisionspeed);
		}
		
		// During knockback the same speed keeps growing by 20%, but only once per 0.1 s.
		if(_weakL || _weakR)
		{
			_currentTime += Time.deltaTime;
			
			if(_currentTime > 0.1f)
			{
				_collisionspeed = _collisionspeed + (_collisionspeed*0.2f);
				_currentTime = 0;
			}
		}
		
		// Making the rigidbody kinematic both ends this cube's motion and makes IsFinished return
		// true.
		if(_cubeL.transform.position.x < -15)
		{
			_cubeL.rigidbody.isKinematic = true;
			_weakL = false;
		}
		
		if(_cubeR.transform.position.x > 15)
		{
			_cubeR.rigidbody.isKinematic = true;
			_weakR = false;
		}
		
	}
	
	void OnGUI()
	{	
		float space = 30;
		
		GUI.Label(new Rect((Screen.width - _vsSize.x)*0.5f,0, _vsSize.x, _vsSize.y), _text[1], _vsStyle);
		// Both names share one style, so its alignment is set before each draw; each name sits 30
		// px in from its own screen edge.
		_nameStyle.alignment = TextAnchor.MiddleLeft;
		GUI.Label(new Rect(space,Screen.height * 0.1f, _nameSize.x, _nameSize.y), _playerNames[0], _nameStyle);
		_nameStyle.alignment = TextAnchor.MiddleRight;
		GUI.Label(new Rect(Screen.width-space-_nameSize.x,Screen.height * 0.1f, _nameSize.x, _nameSize.y), _playerNames[1], _nameStyle);
	}
	
	/// <summary>
	/// Maps the level linearly onto a uniform scale, f = 0.015 × level + 0.5, so level 50 gives
	/// 1.25 and level 100 gives 2.0. Higher levels are clamped to 100, and level 0 is treated as 1,
	/// giving 0.515.
	/// </summary>
	private Vector3 calcScale(int level)
	{
		if(level > _levelMax)
			level = _levelMax;
		float f = ((_scaleMax - _scaleMin) / _levelMax) * (level == 0?1:level) + _scaleMin;
		
		return (Vector3.one * f);
	}
	
	/// <summary>
	/// Alpha places the current experience on the 60–255 range between prevEXP and nextEXP, then
	/// divides by 255; with 100, 200 and 150, a = (195/100 × 50 + 60)/255 ≈ 0.62. Hue follows bands
	/// of 25 levels, and anything else falls through to the last color.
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
	
	private void createStyles()
	{
		_nameStyle = new GUIStyle();
		// Font sizes scale with the horizontal ScreenScale factor: 90 for names and 280 for "vs"
		// at a factor of 1.
		_nameStyle.fontSize = (int)(90*Gamedata.Instance.ScreenScale.x);
		
		_vsStyle = new GUIStyle();
		_vsStyle.fontSize = (int)(280*Gamedata.Instance.ScreenScale.x);
		_vsStyle.alignment = TextAnchor.MiddleCenter;
	}
	
	private void getSizes()
	{
		_nameSize = _nameStyle.CalcSize(new GUIContent(_text[0]));
		_vsSize = _vsStyle.CalcSize(new GUIContent(_text[1]));
	}
	
	/// <summary>
	/// True as soon as either cube has crossed its edge, so on a tie it turns true when the first
	/// cube does.
	/// </summary>
	public bool IsFinished()
	{
		return (_cubeL.rigidbody.isKinematic || _cubeR.rigidbody.isKinematic);
	}
	
}
