/*
 * Polls an mbed board over a serial port on a background thread and keeps its latest button,
 * potentiometer, slider and accelerometer readings in one input record. Initialize opens the port
 * and, only if it opened, starts Run. Run repeats a fixed cycle: send a one-character query, read
 * one reply line, parse its hex fields, then push LED states when they are flagged. An analog
 * value is replaced only when a new reading differs from the stored one by a per-channel
 * threshold, which filters jitter. EnableLED and DisableLED change LED state from the caller's
 * side, and Shutdown clears the loop flag so the worker closes the port after its current pass.
 */
using System;
using System.IO.Ports;
using System.Threading;
using UnityEngine;

//***********************************************************************
// Board-Controller
// Library for communication with mbed board.
// >> Records Input Values of the mbed board
//***********************************************************************
public class BoardController : ScriptableObject, InputType {
    /// <summary>
    /// Minimum change, in raw units, before a stored slider, potentiometer or accelerometer value
    /// is replaced.
    /// </summary>
    private const int kSliderDelta = 50;
    private const int kRotaterDelta = 50;
    private const int kAccelerometerDelta = 4;

    private InputStruct _input;
	
	private SerialPort _stream;
	private Thread _updateThread;
    /// <summary>
    /// Volatile because Shutdown clears it on one thread while Run reads it on the worker thread.
    /// </summary>
    private volatile bool _isRunning;

    /// <summary>
    /// Set when LED states change; Run sends all four LED states at the end of any pass that sees
    /// it set.
    /// </summary>
    private bool _hasLEDUpdate;

    private string _receivedData = "EMPTY";
    /// <summary>
    /// Bits 6 to 11 of the button reply map to SW1 to SW6.
    /// </summary>
    int[] _buttonMask =
    {
        1 << 6, // output button 1
        1 << 7, // output button 2
        1 << 8, // output button 3
        1 << 9, // output button 4
        1 << 10,// output button 5
        1 << 11,// output button 6
    };

    /// <summary>
    /// One entry per LED, 1 for on and 0 for off; only indexes 0 to 3 exist.
    /// </summary>
    int[] _LEDState = new int[4];

    public BoardController() {
        _stream = null;
        // _receivedData stays null until the first reply is read, because the constructor body
        // runs after the field initializer.
        _receivedData = null;
    }

    /// <summary>
    /// Awake runs when ScriptableObject.CreateInstance builds this object, so the loop flag is set
    /// before Initialize can start Run. The LED flag makes the first pass send the initial all-off
    /// states.
    /// </summary>
    public void Awake() {
        _isRunning = true;
        _hasLEDUpdate = true;

        _input.Button.Array = new bool[6];
    }

    public bool Initialize() {
        _stream = new SerialPort("COM3", 115200);
        var didInit = false;

        // An IOException from Open counts as no board; other exception types are not caught here.
        try {
            _stream.Open();
            didInit = _stream.IsOpen;
        }
        catch (System.IO.IOException) {
            didInit = false;
        }

        // The worker starts only when the port is open.
        if (didInit) {
            _updateThread = new Thread(Run);
            _updateThread.Start();
        }

        return didInit;
    }

    private void UpdateButtonStates() {
        _stream.Write("1");
        _receivedData = _stream.ReadLine(); //Receive data here!
        // The reply is a hex bitmask: for example "140" is 320, which sets bits 6 and 8, so SW1
        // and SW3 read true.
        var state = Convert.ToInt32(_receivedData, 16);

        _input.Button.SW1 = (state & _buttonMask[0]) != 0;
        _input.Button.SW2 = (state & _buttonMask[1]) != 0;
        _input.Button.SW3 = (state & _buttonMask[2]) != 0;
        _input.Button.SW4 = (state & _buttonMask[3]) != 0;
        _input.Button.SW5 = (state & _buttonMask[4]) != 0;
        _input.Button.SW6 = (state & _buttonMask[5]) != 0;

        _input.Button.Array[0] = _input.Button.SW1;
        _input.Button.Array[1] = _input.Button.SW2;
        _input.Button.Array[2] = _input.Button.SW3;
        _input.Button.Array[3] = _input.Button.SW4;
        _input.Button.Array[4] = _input.Button.SW5;
        _input.Button.Array[5] = _input.Button.SW6;

        // AnyKey becomes true at the first pressed button and the loop stops there; if no button
        // is pressed, the last iteration leaves it false.
        for (int buttonCounter = 0; buttonCounter < 6; ++buttonCounter) {
            if (_input.Button.Array[buttonCounter] == true) {
                _input.Button.AnyKey = true;
                break;
            }

            _input.Button.AnyKey = false;
        }
    }

    private void UpdateAnalogPositions() {
        _stream.Write("4");
        _receivedData = _stream.ReadLine(); //Receive data here!
        // Field 0 is skipped; fields 1 to 4 are hex readings in the order of the cases below.
        var stateString = _receivedData.Split(" ".ToCharArray()); //Receive and Parse the Data

        int value = 0;
        for (int index = 1; index < 5; ++index) {
            value = Convert.ToInt32(stateString[index], 16);

            switch (index) {
            case 1: // Potentiometer 1
                // Potentiometers are stored inverted, as 4096 minus the raw value. Example: stored
                // Right 1000 and raw 3050 give |4096 - 1000 - 3050| = 46, below 50, so nothing
                // changes; raw 3040 gives 56, so Right becomes 1056.
                if (Math.Abs(4096 - _input.Rotater.Right - value) >= kRotaterDelta)
                {
                    _input.Rotater.Right = 4096 - value;
                }

                break;
            case 2: // Potentiometer 2
                if (Math.Abs(4096 - _input.Rotater.Left - value) >= kRotaterDelta)
                {
                    _input.Rotater.Left = 4096 - value;
                }

                break;
            case 3: // Slider 1
                if (Math.Abs(_input.Slider.Right - value) >= kSliderDelta)
                {
                    _input.Slider.Right = value;
                }

                break;
            case 4: // Slider 2
                if (Math.Abs(_input.Slider.Left - value) >= kSliderDelta)
                {
                    _input.Slider.Left = value;
                }

                break;
            }
        }
    }

    private void UpdateAccelerometer() {
        _stream.Write("a");
        _receivedData = _stream.ReadLine(); //Receive data here!
        // Split with no arguments splits on whitespace; field 0 is skipped and fields 1 to 3 are
        // X, Y and Z.
        var stateString = _receivedData.Split(); //Receive and Parse the Data

        int value = 0;
        for (int index = 1; index < 4; ++index) {
            value = Convert.ToInt32(stateString[index], 16);

            // Readings are 8-bit two's complement: 0xFE (254) becomes -2, while 127 stays 127.
            if (value > 127) {
                value = value - 256;
            }

            switch (index) {
            case 1: // Accelerometer X
                if (Math.Abs(_input.Accelerometer.X - value) >= kAccelerometerDelta) {
                	_input.Accelerometer.X = value;
                }

                break;
            case 2: // Accelerometer Y
                if (Math.Abs(_input.Accelerometer.Y - value) >= kAccelerometerDelta) {
                    _input.Accelerometer.Y = value;
                }

                break;
            case 3: // Accelerometer Z
                if (Math.Abs(_input.Accelerometer.Z - value) >= kAccelerometerDelta) {
                    _input.Accelerometer.Z = value;
                }

                break;
            }
        }
    }

    /// <summary>
    /// Each pass handles buttons, then analog channels, then the accelerometer. Each is a blocking
    /// write followed by ReadLine, so the loop runs at the pace of the board's replies.
    /// </summary>
    public void Run() {
        while (_isRunning) {
            UpdateButtonStates();
            UpdateAnalogPositions();
            UpdateAccelerometer();

            if (_hasLEDUpdate) UpdateLEDs();
        }

        // Reached only after Shutdown clears the flag, so the port is closed on the worker thread.
        _stream.Close();
    }

    /// <summary>
    /// Only requests the stop; the worker finishes its current pass before it closes the port.
    /// </summary>
    public void Shutdown() {
        _isRunning =  false;
    }

    public InputStruct UserInput {
        get { return _input; }
    }

    public string Name {
        get { return "board"; }
    }

    private void UpdateLEDs() {
        // Cleared before sending, so an EnableLED or DisableLED call made during the send sets it
        // again and the next pass resends.
        _hasLEDUpdate = false;

        for (int i = 0; i < 4; ++i) {
            // Each command has the form "l <index> <state>" followed by CRLF, and one reply line
            // is read and discarded per command.
            _stream.Write(("l " + i.ToString() + " " +  _LEDState[i].ToString() + "\r\n"));
            _stream.ReadLine();
        }
    }

    public void DisableAllLED() {
        for (int i = 0; i < 4; ++i) DisableLED(i);
    }

    /// <summary>
    /// ID must be 0 to 3, or the array index throws. The change reaches the board on the next pass
    /// of Run.
    /// </summary>
    public void EnableLED(int ID) {
        _LEDState[ID] = 1;
        _hasLEDUpdate = true;
    }

    public void DisableLED(int ID) {
        _LEDState[ID] = 0;
        _hasLEDUpdate = true;
    }
}
