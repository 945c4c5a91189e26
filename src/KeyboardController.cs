/*
 * Builds the same input record as the board from Unity's input axes and buttons each frame, so
 * code can read either source the same way. Sliders and potentiometers are kept as 0 to 1 floats
 * that move at a fixed speed while an axis is held, then are scaled to integers from 0 to 4095. Of
 * the accelerometer values, only Y is set.
 */
using System;
using UnityEngine;

//***********************************************************************
// Keyboard-Controller
// Library for communication with Keyboard.
// >> Records Input Values of the Keyboard
//***********************************************************************
public class KeyboardController : MonoBehaviour, InputType {

    private InputStruct _input;

    private float _sliderLeft;
    private float _sliderRight;
    private float _sliderScale;
    private float _sliderSpeed;
    
    private float _rotaterLeft;
    private float _rotaterRight;
    private float _rotaterScale;
    private float _rotaterSpeed;
    
    private float _accelerometerScale;

    public KeyboardController() {
    }

    public void Awake() {
        // Survives scene loads, like the InputManager that creates it.
        DontDestroyOnLoad(this);
    }
    
    public void Start() {
    	_sliderLeft = 0.0f;
    	_sliderRight = 0.0f;
    	// A scale of 4095 maps the 0 to 1 position onto integers 0 to 4095. Slider speed 5 crosses
    	// the full range in 0.2 seconds of held axis, and rotater speed 1 crosses it in one
    	// second.
    	_sliderScale = 4095f;
    	_sliderSpeed = 5f;
    	
    	_rotaterLeft = 0.0f;
        _rotaterRight = 0.0f;
        _rotaterScale = 4095f;
        _rotaterSpeed = 1f;
        
        // 256, so an axis value of -1 to 1 gives -128 to 128 after the halving in
        // UpdateAccelerometer; for example, axis 0.5 gives 64.
        _accelerometerScale = 1 << 8;
        
        _input.Button.Array = new bool[6];
    }

    private void UpdateButtonStates() {
        _input.Button.SW1 = Input.GetButton("SW1");
        _input.Button.SW2 = Input.GetButton("SW2");
        _input.Button.SW3 = Input.GetButton("SW3");
        _input.Button.SW4 = Input.GetButton("SW4");
        _input.Button.SW5 = Input.GetButton("SW5");
        _input.Button.SW6 = Input.GetButton("SW6");

        // Guards against a null array so the index writes below cannot throw.
        if (_input.Button.Array == null) {
            _input.Button.Array = new bool[6];
        }

        _input.Button.Array[0] = _input.Button.SW1;
        _input.Button.Array[1] = _input.Button.SW2;
        _input.Button.Array[2] = _input.Button.SW3;
        _input.Button.Array[3] = _input.Button.SW4;
        _input.Button.Array[4] = _input.Button.SW5;
        _input.Button.Array[5] = _input.Button.SW6;

        // anyKeyDown is true only in the frame a key goes down, not while it is held.
        _input.Button.AnyKey = Input.anyKeyDown;
    }

    private void UpdateAnalogPositions() {
    	// The position integrates axis times speed times frame time. With axis 1 and a 0.02 s
    	// frame, the slider gains 0.1, which gives (int)(0.1 * 4095) = 409.
    	_sliderLeft += Input.GetAxis("SliderLeft") * _sliderSpeed * Time.deltaTime;
    	_sliderRight += Input.GetAxis("SliderRight") * _sliderSpeed * Time.deltaTime;
    	
    	_sliderLeft = FastClamp(_sliderLeft);
    	_sliderRight = FastClamp(_sliderRight);
    	
        _input.Slider.Left = (int)(_sliderLeft * _sliderScale);
        _input.Slider.Right = (int)(_sliderRight * _sliderScale);
        
        _rotaterLeft += Input.GetAxis("RotaterLeft") * _rotaterSpeed * Time.deltaTime;
        _rotaterRight += Input.GetAxis("RotaterRight") * _rotaterSpeed * Time.deltaTime;
        
        _rotaterLeft = FastClamp(_rotaterLeft);
        _rotaterRight = FastClamp(_rotaterRight);
        
        _input.Rotater.Left = (int)(_rotaterLeft * _rotaterScale);
        _input.Rotater.Right = (int)(_rotaterRight * _rotaterScale);
    }
    
    private void UpdateAccelerometer() {
    	_input.Accelerometer.Y = (int)(Input.GetAxis("Accelerometer") * 0.5f * _accelerometerScale);
    }
    
    public void Update() {
        UpdateButtonStates();
        UpdateAnalogPositions();
        UpdateAccelerometer();
    }
    
    public InputStruct UserInput {
        get { return _input; }
    }

    public string Name {
        get { return "keyboard"; }
    }
    
    /// <summary>
    /// Limits a position to the range 0 to 1, so 1.03 becomes 1 and -0.2 becomes 0.
    /// </summary>
    private float FastClamp(float value) {
    	if (value > 1.0) {
            value = 1.0f;
        } else if (value < 0.0) {
            value = 0.0f;
        }
		
        return value;
    }
}
