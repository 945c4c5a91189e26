/*
 * Runs a game in which a player cube is steered by two analog inputs across the view of the
 * "RotaterGameCam" camera and must touch target cubes before 20 seconds run out. Start builds the
 * player, whose kinematic rigidbody and trigger collider let RotaterGameCube destroy itself on
 * contact, and two thin black lines that cross at the player. Update keeps at most two targets
 * alive, spawning one after a random 2 to 6 second wait. It drops destroyed targets from the list
 * and ends the round when any target has lived longer than 20 seconds. OnGUI prints each target's
 * remaining whole seconds.
 */
using UnityEngine;
using System.Collections.Generic;

public class RotaterGame : MonoBehaviour
{
    private float _offsetX;
    private float _selectDelay;
    private float _minSelectDelay;
    private float _maxSelectDelay;
    private float _maxCubes;
    private int _currentCubes;
    private float _maxCubeCounterTime;
    private float _currentTime;
    private List<GameObject> _cubes;
    private Camera _gameCamera;
    private float _viewportHeight;
    private float _height;
    private float _width;

    private float _oldAspect;
    private GameObject _player;
    private GameObject _rotaterCube;
    private GameObject _indicatorH;
    private GameObject _indicatorV;

	// Use this for initialization
	void Start ()
    {
        _offsetX = transform.position.x;
        _currentTime = _selectDelay = 0f;
        _minSelectDelay = 2f;
        _maxSelectDelay = 6f;
        _maxCubes = 2;
        _currentCubes = 0;
        _maxCubeCounterTime = 20f;
        _cubes = new List<GameObject>();
        _rotaterCube = Resources.Load("Prefabs/RotaterCube", typeof(GameObject)) as GameObject;

		// There is no break, so if several cameras share this name the last one found is used.
		// Width and height below come from its orthographic size and aspect: a size of 5 at 16:9
		// gives 10 by about 17.8 units.
		foreach (Camera camera in Camera.allCameras)
		{
			if (camera.gameObject.name.Equals("RotaterGameCam"))
			{
				_gameCamera = camera;
			}
		}

        _oldAspect = _gameCamera.aspect;

        _height = 2f * _gameCamera.orthographicSize;
        _width = _height * _oldAspect;


        _player = GameObject.CreatePrimitive(PrimitiveType.Cube);
        _player.name = "Player";
        _player.transform.position = new Vector3(_offsetX, transform.position.y, transform.position.z);
        _player.renderer.material = Resources.Load("Materials/Game4", typeof(Material)) as Material;
        _player.AddComponent<Rigidbody>();
        _player.GetComponent<Rigidbody>().useGravity = false;
        _player.GetComponent<Rigidbody>().isKinematic = true;
        _player.GetComponent<BoxCollider>().isTrigger = true;

        _indicatorH = GameObject.CreatePrimitive(PrimitiveType.Cube);
        _indicatorV = GameObject.CreatePrimitive(PrimitiveType.Cube);

        _indicatorH.name = "IndicatorH";
        _indicatorV.name = "IndicatorV";

        _indicatorH.transform.position = new Vector3(_offsetX, transform.position.y, transform.position.z);
        _indicatorV.transform.position = new Vector3(_offsetX, transform.position.y, transform.position.z);

        // Each line spans the whole view in one direction and is thin in the other; their
        // colliders are off so the lines never trigger a target.
        _indicatorH.transform.localScale = new Vector3(_width, 0.05f, 0.001f);
        _indicatorV.transform.localScale = new Vector3(0.05f, _height, 0.001f);

        _indicatorH.collider.enabled = false;
        _indicatorV.collider.enabled = false;

        _indicatorH.renderer.material.color = Color.black;
        _indicatorV.renderer.material.color = Color.black;
	}
	
	// Update is called once per frame
	void Update ()
    {
        // When the aspect changes only the width and the horizontal line are recomputed, and the
        // rest of this frame is skipped.
        if (_oldAspect != _gameCamera.aspect)
        {
            _oldAspect = _gameCamera.aspect;
            _width = _height * _oldAspect;
            _indicatorH.transform.localScale = new Vector3(_width, 0.05f, 0.001f);

            return;
        }

        if (!Gamedata.Instance.IsRunning)
		{
			return;
		}

        // Inputs are divided by 4095 and mapped onto the view minus a half-unit margin on each
        // side. Left 0 puts x at offset - (width/2 - 0.5), Left 4095 puts it at offset + width/2 -
        // 0.5, and Right does the same for y.
        _player.transform.position = new Vector3(InputManager.Instance.Input.Rotater.Left / 4095f * (_width - 1f) - (_width/2f - 0.5f) + _offsetX, InputManager.Instance.Input.Rotater.Right / 4095f * (_height - 1f) - (_height/2f - 0.5f), 0f);
        _indicatorH.transform.position = new Vector3(_indicatorH.transform.position.x, _player.transform.position.y, 0f);
        _indicatorV.transform.position = new Vector3(_player.transform.position.x, _indicatorV.transform.position.y, 0f);

        // A target destroyed by touching the player compares equal to null here, and such entries
        // are removed so their slot is freed.
        for (int i = 0; i < _cubes.Count; ++i)
        {
            if (_cubes[i] == null)
            {
                _cubes.RemoveAt(i);
                _currentCubes--;
            }
        }

        foreach (GameObject cube in _cubes)
        {
            if (cube != null)
            {
                // Any target older than 20 seconds ends the round.
                if (cube.GetComponent<RotaterGameCube>().CurrentTime > _maxCubeCounterTime)
                {
                    Gamedata.Instance.SpawnFailSign(new Vector3(120f, 0f, -5f));
                }
            }
        }
        
        // The timer keeps running while both slots are full, so a freed slot is refilled at once
        // if the wait has already passed. The spawn range keeps a half-unit margin from the edges
        // of the view around _offsetX.
        _currentTime += Time.deltaTime;
        if (_currentCubes < _maxCubes)
        {
            if (_currentTime >= _selectDelay)
            {
                _currentTime = 0f;
                _selectDelay = Random.Range(_minSelectDelay, _maxSelectDelay);
                Vector3 randomPosition = new Vector3(Random.Range(0f + _offsetX + 0.5f, _width + _offsetX - 0.5f) - _width / 2f , Random.Range(0.5f, _height - 0.5f) - _height / 2f, 0f);

                GameObject cube = Instantiate(_rotaterCube, randomPosition, Quaternion.identity) as GameObject;
                _cubes.Add(cube);
                _currentCubes++;
            }
        }
	}

    public void OnGUI()
    {
        foreach (GameObject cube in _cubes)
        {
            if (cube != null)
            {
                Vector2 guiPos = _gameCamera.WorldToScreenPoint(cube.transform.position + new Vector3(-0.45f, 0.45f, 0f));
                // Truncated, so 7.7 seconds left shows "07"; once a target is past 20 seconds its
                // label is hidden.
                int seconds = (int)(_maxCubeCounterTime - cube.GetComponent<RotaterGameCube>().CurrentTime);
                if (seconds >= 0)
                {
                    string zeroPadding = seconds < 10 ? "0" : string.Empty;
                    GUI.Box(new Rect(guiPos.x, Screen.height - guiPos.y, Gamedata.Instance.CountdownTextSize.x, Gamedata.Instance.CountdownTextSize.y), zeroPadding + seconds, Gamedata.Instance.CountDownTextStyle);
                }
            }
        }
    }

    private void OnApplicationQuit()
    {
        InputManager.Instance.Shutdown();
    }
}
