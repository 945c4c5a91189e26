/*
 * Runs a reaction game on six cubes placed around the object's x position. At random intervals of
 * 2 to 6 seconds one unlit cube is lit and given a 20-second countdown, and pressing the matching
 * button while it is lit turns it off again. A lit cube whose countdown runs past zero ends the
 * round through Gamedata.SpawnFailSign. Pressing the button of an unlit cube adds a penalty,
 * limited to one per button per second by a cooldown array. Update does all of this only while
 * Gamedata reports the game as running, and OnGUI draws key labels before the start and the
 * remaining seconds over lit cubes.
 */
using UnityEngine;

public class ButtonGame : MonoBehaviour
{
    private const int kCubeCount = 6;

	private float _offsetX;

    private float _selectDelay;
    private float _minSelectDelay;
    private float _maxSelectDelay;
    private float[] _cubeTimeCounters;
	private Vector3[] _cubePositions;

	private GameObject[] _cubes;

	private Material _selected;
	private Material _unselected;

    private float _maxCubeCounterTime = 20f;
    private float _currentTime = 0;

    private Camera _gameCamera;

    private float _penaltyTime;
    /// <summary>
    /// Per-button penalty cooldown: 0 means a wrong press is counted, and any positive value keeps
    /// climbing with frame time in Update until it reaches 1 and drops back to 0, so starting from
    /// 0.01 a button is blocked for about 0.99 seconds.
    /// </summary>
    private float[] _canGetButtonPenalty;

    private bool _showButtonOverlay;

    public void Awake()
    {
        // Stays true until the first frame in which the game runs, so OnGUI shows the key labels
        // only before play starts.
        _showButtonOverlay = true;
        _canGetButtonPenalty = new float[kCubeCount];
        for (int i = 0; i < kCubeCount; ++i)
        {
            // Starting at 0.01 rather than 0 blocks penalties for roughly the first second of
            // play.
            _canGetButtonPenalty[i] = 0.01f;
        }
    }

	// Use this for initialization
	void Start ()
    {
        _offsetX = transform.position.x;

        _currentTime = 0f;
        _selectDelay = 0f;
        _minSelectDelay = 2f;
        _maxSelectDelay = 6f;

        // Layout around the object's x: one cube 2 below and one 2 above the center, one 2 to each
        // side, and one 4 to each side lowered by 1.
        _cubePositions = new Vector3[kCubeCount];
        _cubePositions[0] = new Vector3(_offsetX - 0f, -2f, 0f);
        _cubePositions[1] = new Vector3(_offsetX + 0f, 2f, 0f);
        _cubePositions[2] = new Vector3(_offsetX + 2f, 0f, 0f);
        _cubePositions[3] = new Vector3(_offsetX - 2f, 0f, 0f);
        _cubePositions[4] = new Vector3(_offsetX + 4f, -1f, 0f);
        _cubePositions[5] = new Vector3(_offsetX - 4f, -1f, 0f);

		
		_selected = Resources.Load("Materials/Game3", typeof(Material)) as Material;
        _unselected = Resources.Load("Materials/Black", typeof(Material)) as Material;

        _cubeTimeCounters = new float[kCubeCount];
        for (int i = 0; i < kCubeCount; ++i)
        {
            _cubeTimeCounters[i] = 0f;
        }

        _cubes = new GameObject[kCubeCount];
		for (int i = 0; i < kCubeCount; ++i)
		{
			_cubes[i] = GameObject.CreatePrimitive(PrimitiveType.Cube);
			_cubes[i].name = "SW" + (i + 1); 
			_cubes[i].renderer.material = _unselected;
			_cubes[i].transform.position = _cubePositions[i];
		}

		// Only a camera with this exact name is used, and OnGUI relies on it to project cube
		// positions to the screen.
		foreach (Camera camera in Camera.allCameras)
		{
			if (camera.gameObject.name.Equals("ButtonGameCam"))
			{
				_gameCamera = camera;
				break;
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (!Gamedata.Instance.IsRunning)
        {
            return;
        }

        if (_showButtonOverlay)
        {
            _showButtonOverlay = false;
        }

        CheckUserInput();

        for (int i = 0; i < kCubeCount; ++i)
        {
            // A lit counter counts down, and once a frame's step takes it below zero it stays
            // negative, which ends the round; an unlit cube sits at exactly 0 and matches neither
            // branch.
            if (_cubeTimeCounters[i] > 0)
            {
                _cubeTimeCounters[i] -= Time.deltaTime;
            }
            else if (_cubeTimeCounters[i] < 0)
            {
                Gamedata.Instance.SpawnFailSign(new Vector3(_offsetX, 0f, -5f));
            }
        }

        _currentTime += Time.deltaTime;
        // _selectDelay starts at 0, so a cube is picked on the first running frame, and after that
        // the wait is a random 2 to 6 seconds. Integer Random.Range excludes the upper bound,
        // giving indices 0 to 5, and if the picked cube is already lit this turn is skipped.
        if (_currentTime > _selectDelay)
        {       
            _currentTime = 0f;
            _selectDelay = Random.Range(_minSelectDelay, _maxSelectDelay);
            int randomCube = Random.Range(0, kCubeCount);

            if (_cubeTimeCounters[randomCube] == 0f)
            {
                SelectCube(randomCube);
            }
        }

        for (int i = 0; i < kCubeCount; ++i)
        {
            // Only a cooldown that has been started advances; at 0 it stays 0 and a wrong press is
            // counted again.
            if (_canGetButtonPenalty[i] > 0)
            {
                _canGetButtonPenalty[i] += Time.deltaTime;                
            }
            if (_canGetButtonPenalty[i] >= 1)
            {
                _canGetButtonPenalty[i] = 0;
            }
        }
	}

    private void ResetButton()
    {
        for (int i = 0; i < kCubeCount; ++i)
        {
            _canGetButtonPenalty[i] = 0;
        }
    }

	public void OnGUI()
	{
        if (_showButtonOverlay && !InputManager.Instance.UsingBoard && !Gamedata.Instance.IsRunning && !Gamedata.Instance.IsFinished)
        {
            // Keyboard keys for cubes 0 to 5 in order, drawn centered on each cube when the
            // hardware board is not in use.
            string[] key = {"K", "I", "O", "U", "L", "J"};
            for (int i = 0; i < kCubeCount; ++i)
            {
                Vector2 guiPos = _gameCamera.WorldToScreenPoint(_cubes[i].transform.position + new Vector3(0f, -0.05f, 0f));
                Vector2 size = Gamedata.Instance.CountDownTextStyle.CalcSize(new GUIContent(key[i]));
                // WorldToScreenPoint measures y from the bottom of the screen and GUI from the
                // top, hence Screen.height minus y.
                GUI.Box(new Rect(guiPos.x - size.x * 0.5f, Screen.height - guiPos.y - size.y * 0.5f, size.x, size.y), key[i], Gamedata.Instance.CountDownTextStyle);
            }
        }

        for (int i = 0; i < kCubeCount; ++i)
        {
            if (_cubeTimeCounters[i] > 0f)
            {

                Vector2 guiPos = _gameCamera.WorldToScreenPoint(_cubes[i].transform.position + new Vector3(-0.45f, 0.4f, 0f));
                // Rounds to the nearest second: 9.4 gives 9 and is shown as "09", while 19.6 gives
                // 20.
                int seconds = (int)(_cubeTimeCounters[i] + 0.5f);
                string zeroPadding = seconds < 10 ? "0" : string.Empty;
                GUI.Box(new Rect(guiPos.x, Screen.height - guiPos.y, Gamedata.Instance.CountdownTextSize.x, Gamedata.Instance.CountdownTextSize.y), zeroPadding + seconds, Gamedata.Instance.CountDownTextStyle);
            }
        }
	}

    private void UnselectCube(int ID)
    {
        _cubeTimeCounters[ID] = 0f;
        _cubes[ID].renderer.material = _unselected;
    }

    private void SelectCube(int ID)
    {
        _cubeTimeCounters[ID] = _maxCubeCounterTime;
        _cubes[ID].renderer.material = _selected;
    }

    private void CheckUserInput()
    {
        for (int i = 0; i < kCubeCount; ++i)
        {
            if (InputManager.Instance.Input.Button.Array[i])
            {
                // Pressing a lit cube's button clears it and also starts the cooldown, so the same
                // button cannot incur a penalty in the following second.
                if (_cubeTimeCounters[i] > 0)
                {
                    _canGetButtonPenalty[i] = 0.01f;
                    UnselectCube(i);
                }
                else
                {                    
					// A press on an unlit cube costs one penalty only when its cooldown is idle,
					// so holding the button counts again about once a second.
					if (_canGetButtonPenalty[i] == 0)
                    {
                        _canGetButtonPenalty[i] = 0.01f;
                        Gamedata.Instance.Penalty++;
                    }
                }
            }
        }
    }

    private void OnApplicationQuit()
    {
        InputManager.Instance.Shutdown();
    }
}
