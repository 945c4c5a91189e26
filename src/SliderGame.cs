/*
 * Runs a dodging game with two paddles, one on each side of the object's x position, whose heights
 * follow the two slider inputs. Enemies spawn every 2 to 6 seconds at a random row 6 units to the
 * left or right. They are SliderEnemy prefabs that move across the field and end the round when
 * they touch a paddle. Nothing happens while Gamedata reports the game as not running.
 */
using UnityEngine;

public class SliderGame : MonoBehaviour 
{
    private float _offset;

    private int _enemyOffset = 6;

    private float _currentTime;
    private float _spawnDelay;

    private float _minSpawnDelay;
    private float _maxSpawnDelay;

    private GameObject _enemy;

    private GameObject _sliderLeft;
    private GameObject _sliderRight;

    private Vector3 _spawnPosition;
    private Vector3 _spawnRotation;

	// Use this for initialization
	void Start()
    {
        _offset = transform.position.x;

        _enemyOffset = 6;

        _currentTime = 0f;

        _spawnPosition = new Vector3(0f, 0f, 0f);
        _spawnRotation = new Vector3(-90f, 0f, 0f);

        _minSpawnDelay = 2f;
        _maxSpawnDelay = 6f;

        _spawnDelay = _currentTime;
        _enemy = Resources.Load("Prefabs/SliderEnemy") as GameObject;

        _sliderLeft = GameObject.CreatePrimitive(PrimitiveType.Cube);
        _sliderRight = GameObject.CreatePrimitive(PrimitiveType.Cube);
        _sliderLeft.name = "PlayerSliderLeft";
        _sliderRight.name = "PlayerSliderRight";
        _sliderLeft.transform.localScale = new Vector3(0.5f, 1f, 1f);
        _sliderRight.transform.localScale = new Vector3(0.5f, 1f, 1f);
        // The right paddle sits one unit higher than the left, and Update keeps these base heights
        // and adds the slider value.
        _sliderLeft.transform.position = new Vector3(_offset - 2f, -2.5f, 0f);
        _sliderRight.transform.position = new Vector3(_offset + 2f, -1.5f, 0f);
        _sliderLeft.renderer.material = Resources.Load("Materials/Game2") as Material;
        _sliderRight.renderer.material = Resources.Load("Materials/Game2") as Material;
	}
	
	// Update is called once per frame
	void Update()
    {
        if (!Gamedata.Instance.IsRunning)
        {
            return;
        }

        // Board values are divided by 1000 and other input by 1023.75, so without the board an
        // input of 2047.5 lifts a paddle by 2 units.
        if (InputManager.Instance.UsingBoard)
        {
            _sliderRight.transform.position = new Vector3(_sliderRight.transform.position.x, -1.5f + InputManager.Instance.Input.Slider.Right / 1000f, 0f);
            _sliderLeft.transform.position = new Vector3(_sliderLeft.transform.position.x, -2.5f + InputManager.Instance.Input.Slider.Left / 1000f, 0f);
        }
        else
        {
            _sliderRight.transform.position = new Vector3(_sliderRight.transform.position.x, -1.5f + (InputManager.Instance.Input.Slider.Right / 1023.75f), 0f);
            _sliderLeft.transform.position = new Vector3(_sliderLeft.transform.position.x, -2.5f + (InputManager.Instance.Input.Slider.Left / 1023.75f), 0f);
        }

		_currentTime += Time.deltaTime;

        // _spawnDelay starts at 0, so the first enemy appears on the first running frame.
        if (_currentTime > _spawnDelay)
        {      
            _currentTime = 0f;
            _spawnDelay = Random.Range(_minSpawnDelay, _maxSpawnDelay);

            int rand = Random.Range(0, 2);
            // An enemy on the left is turned 180 degrees so its local left points toward the
            // center; one on the right keeps 0 and also moves toward the center.
            if (rand == 0)
            {
                _spawnPosition.x = _offset - _enemyOffset;
                _spawnRotation.y = 180f;
            }
            else if (rand == 1)
            {
                _spawnPosition.x = _offset + _enemyOffset;
                _spawnRotation.y = 0f;
            }

            // Integer Random.Range excludes 3, so rows run from -2.5 to 2.5 in steps of 1.
            _spawnPosition.y = Random.Range(-3, 3) + 0.5f;
            Instantiate(_enemy, _spawnPosition, Quaternion.Euler(_spawnRotation));

        }
	}

    private void OnApplicationQuit()
    {
        InputManager.Instance.Shutdown();
    }
}
