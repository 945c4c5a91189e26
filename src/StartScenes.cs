/*
 * Runs a timed sequence of four mini-games on one screen. Every ten seconds, Update starts a
 * coroutine that additively loads the next game scene, finds that scene's camera by name and
 * shrinks the earlier cameras so all the views share the space below a title bar. After each
 * switch it can clear the shared Gamedata running flag to show a tutorial box for the new game,
 * which a button press closes once skipping is allowed. OnGUI draws divider lines that match the
 * current camera layout, plus the tutorial text for the active input type. The sequence stops
 * advancing once the rotater game is loaded.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class StartScenes : MonoBehaviour {

    /// <summary>
    /// Stages in play order; Update advances one step per interval, and Unknown means no game scene
    /// is loaded yet.
    /// </summary>
    enum GameStates { Unknown,
                      Accelerometer,
                      Slider,
                      Button,
                      Rotater
                    } 

    /// <summary>
    /// Fraction of the screen height kept free at the top for the title bar; cameras use the
    /// remaining (1 - _titleBarSize) of the height.
    /// </summary>
    float _titleBarSize;
    /// <summary>
    /// Screen size is read once in Start and every camera rect and GUI line is computed from it, so
    /// later resolution changes are not picked up.
    /// </summary>
    float _width, _height;
    /// <summary>
    /// Seconds since the last stage change, compared against _levelChangeTime (10 seconds).
    /// </summary>
    float _currentTime, _levelChangeTime;
    GUIStyle _tutorialTextStyle;
    Texture2D _boxBackground;
    Texture2D _tutorialBackground;

    Camera SliderGameCam, ButtonGameCam, RotaterGameCam, AccelerometerGameCam;

    /// <summary>
    /// _canSkipTutorial becomes true once _tutorialSkipTime exceeds _tutorialSkipDelay seconds, or
    /// at once when Enter is pressed.
    /// </summary>
    bool _showTutorial;
    bool _canSkipTutorial;
    float _tutorialSkipTime;
    float _tutorialSkipDelay;

    /// <summary>
    /// Row index into _tutorialText: 0 selects the board texts, 1 the keyboard texts.
    /// </summary>
    int _tutorialID;

    /// <summary>
    /// Columns follow the game order Accelerometer, Slider, Button, Rotater, which OnGUI indexes as
    /// 0 to 3.
    /// </summary>
    string[,] _tutorialText =  {{"Rotate your device to balance the ball on the board!",
                                  "Use the sliders to evade the triangles!",
                                  "Press the corresponding buttons\nof the green squares on your board!\nPressing wrong buttons gives penalty!",
                                  "Use the rotators to collect the squares!"
                                 },

						 		{"Press Q and E to balance the ball on the board!",
                                  "Press W S and UP DOWN to evade the triangles!",
                                  "Press U I O and J K L when the squares turn green!\nPressing wrong buttons gives penalty!",
                                  "Press A D and LEFT RIGHT to collect the squares!"
                                 }
                            };

    GameStates _state;
	// Use this for initialization
	void Start () {
        _titleBarSize = 0.06f;
        _width = Screen.width;
        _height = Screen.height;
        _levelChangeTime = 10;
        // Starting at the full interval means the first Update with a nonzero frame time already
        // exceeds it and loads the accelerometer game.
        _currentTime = _levelChangeTime;
        _showTutorial = false;
        _state = GameStates.Unknown;
        _tutorialSkipTime = 0.0f;
        _tutorialSkipDelay = 2.0f;

        // Any input name other than "board" selects the keyboard row.
        _tutorialID = InputManager.Instance.InputName == "board" ? 0 : 1;

        _tutorialBackground = Resources.Load("Textures/tutorialBackground") as Texture2D;
        _boxBackground = Resources.Load("Textures/boxborder") as Texture2D;

        _tutorialTextStyle = new GUIStyle();
        _tutorialTextStyle.font = Resources.GetBuiltinResource( typeof(Font), "Arial.ttf") as Font;
        // Font size scales with the vertical screen scale; for example, a scale of 0.5 gives 20.
        _tutorialTextStyle.fontSize = (int)(40 * Gamedata.Instance.ScreenScale.y);
        _tutorialTextStyle.border = new RectOffset(1,1,1,1);
        
        _tutorialTextStyle.normal.background = _tutorialBackground;
        _tutorialTextStyle.wordWrap = true;

        _tutorialTextStyle.alignment = TextAnchor.MiddleCenter;
        _tutorialTextStyle.normal.textColor = Color.white;

        Gamedata.Instance.GameTime = 0.0f;
        Gamedata.Instance.IsRunning = true;
        Gamedata.Instance.IsFinished = false;
	}
    void Update() {
        // Not running but not finished means a tutorial is open, and the rest of this frame is
        // skipped until it is dismissed.
        if (!Gamedata.Instance.IsRunning && !Gamedata.Instance.IsFinished) {

            _tutorialSkipTime += Time.deltaTime;
            if (_tutorialSkipTime > _tutorialSkipDelay) {
                _tutorialSkipTime = 0.0f;
                _canSkipTutorial = true;
            }

            if (Input.GetButtonDown("Enter")) {
                _canSkipTutorial = true;
            }

            // Closing needs both a button press and skip permission; _canSkipTutorial is cleared
            // so the next tutorial has to be unlocked again.
            if (InputManager.Instance.Input.Button.AnyKey && _canSkipTutorial) {
                _showTutorial = false;
                _canSkipTutorial = false;
                Gamedata.Instance.IsRunning = true;
            }
            else {
                return;
            }
        }
        else if (!Gamedata.Instance.IsFinished && _state != GameStates.Rotater) {
            _currentTime += Time.deltaTime;
            if (_currentTime > _levelChangeTime) {
                _currentTime = 0.0f;
                // Each case only starts a coroutine; _state itself changes inside it after the
                // load wait, so each interval advances exactly one stage.
                switch(_state) {
                    case GameStates.Unknown:
                        StartCoroutine(PrepareAccelerometerGame());
                        break;
                    
                    case GameStates.Accelerometer:
                        StartCoroutine(PrepareSliderGame());
                        break;
                    
                    case GameStates.Slider:
                        StartCoroutine(PrepareButtonGame());
                        break;

                    case GameStates.Button:
                        StartCoroutine(PrepareRotaterGame());
                        break;
                }

                // Clearing IsRunning sends the following frames into the tutorial branch above.
                if (Gamedata.Instance.ShowTutorial) {
                    _showTutorial = true;
                    Gamedata.Instance.IsRunning = false;
                }
            }
        }
    }

    /// <summary>
    /// Loads scene index 1 additively and waits one fixed update so the new scene's cameras appear
    /// in Camera.allCameras, then gives the accelerometer camera the full width.
    /// </summary>
    public IEnumerator PrepareAccelerometerGame() {
        Application.LoadLevelAdditive(1);
        yield return new WaitForFixedUpdate();
        foreach( Camera c in Camera.allCameras) {
            if (c.gameObject.name.Equals("AccelerometerGameCam")) {
                AccelerometerGameCam = c;
            }
        }
        // Camera pixel rects start at the bottom-left, so a height of (1 - _titleBarSize) leaves
        // the top strip free; a screen height of 1000 gives 940 pixels.
        AccelerometerGameCam.pixelRect = new Rect(0.0f, 0.0f, _width, _height * (1 - _titleBarSize));
        
        _state = GameStates.Accelerometer;
        if (InputManager.Instance.UsingBoard) {
            // Each stage lights its own LED index on the board; only done when the board is the
            // input.
            InputManager.Instance.GetSpecialHardware().EnableLED(1);
        }
    }

    /// <summary>
    /// Splits the screen into the accelerometer view on the left half and the slider view on the
    /// right; it reuses AccelerometerGameCam, so PrepareAccelerometerGame must have run first.
    /// </summary>
    public IEnumerator PrepareSliderGame() {
        Application.LoadLevelAdditive(2);
        yield return new WaitForFixedUpdate();
        AccelerometerGameCam.pixelRect = new Rect(0.0f, 0.0f, _width* 0.5f, _height * (1 - _titleBarSize));
        AccelerometerGameCam.orthographicSize = 6.5f;
        foreach( Camera c in Camera.allCameras) {
            if (c.gameObject.name.Equals("SliderGameCam")) {
                SliderGameCam = c;
            }
        }
        SliderGameCam.pixelRect = new Rect(_width * 0.5f, 0.0f, _width * 0.5f, _height * (1 - _titleBarSize));
        SliderGameCam.orthographicSize = 6.0f;
        _state = GameStates.Slider;
        if (InputManager.Instance.UsingBoard) {
            InputManager.Instance.GetSpecialHardware().EnableLED(0);
        }
    }
    /// <summary>
    /// Halves the right column: the slider moves to the upper-right quarter and the button camera
    /// takes the lower right; at height 1000 each is 470 pixels tall, with the slider starting at y
    /// 470.
    /// </summary>
    public IEnumerator PrepareButtonGame() {
        Application.LoadLevelAdditive(3);
        yield return new WaitForFixedUpdate();
        SliderGameCam.pixelRect = new Rect(_width * 0.5f, _height*((1f-_titleBarSize)*0.5f),_width * 0.5f, _height * ((1f-_titleBarSize)*0.5f));
        SliderGameCam.orthographicSize = 5.0f;
        foreach( Camera c in Camera.allCameras) {
            if (c.gameObject.name.Equals("ButtonGameCam")) {
                ButtonGameCam = c;
            }
        }
        ButtonGameCam.pixelRect = new Rect(_width * 0.5f, 0.0f, _width * 0.5f, _height*((1f-_titleBarSize)*0.5f));
		_state = GameStates.Button;
        if (InputManager.Instance.UsingBoard) {
            InputManager.Instance.GetSpecialHardware().EnableLED(3);
        }
    }

    /// <summary>
    /// Mirrors the same split on the left, with accelerometer upper-left and rotater lower-left,
    /// completing a two-by-two grid.
    /// </summary>
    public IEnumerator PrepareRotaterGame() {
        Application.LoadLevelAdditive(4);
        yield return new WaitForFixedUpdate();
        AccelerometerGameCam.pixelRect = new Rect(0.0f, _height * ((1f-_titleBarSize)*0.5f), _width * 0.5f, _height * ((1f-_titleBarSize)*0.5f));
        AccelerometerGameCam.orthographicSize = 5.0f;
        foreach( Camera c in Camera.allCameras) {
            if (c.gameObject.name.Equals("RotaterGameCam")) {
                RotaterGameCam = c;
            }
        }
        RotaterGameCam.pixelRect = new Rect(0.0f, 0.0f, _width * 0.5f, _height * ((1f-_titleBarSize)*0.5f));
        _state = GameStates.Rotater;
        if (InputManager.Instance.UsingBoard) {
            InputManager.Instance.GetSpecialHardware().EnableLED(2);
        }
    }

    /// <summary>
    /// GUI coordinates start at the top-left, unlike camera rects, so the line at _height *
    /// _titleBarSize marks the bottom of the title bar.
    /// </summary>
    void OnGUI() {
        GUI.skin.box.normal.background = _boxBackground;
        GUI.skin.box.border = new RectOffset(1,1,1,1);
        GUI.Box(new Rect(0.0f, _height * _titleBarSize, _width, 1.0f), string.Empty);
        // Cases fall through with goto so later stages also draw earlier dividers: Rotater draws
        // three lines, Button two, and Slider only the vertical one.
        switch(_state) {
            case GameStates.Rotater:
                // y = _height * (1 - (1 - t) * 0.5); at height 1000 this gives 530, the middle of
                // the area below the 60-pixel title bar, matching the camera split.
                GUI.Box(new Rect(0.0f, _height*(1 - (1-_titleBarSize) * 0.5f), _width * 0.5f, 1), string.Empty);
                goto case GameStates.Button;
            case GameStates.Button:
                GUI.Box(new Rect(_width * 0.5f, _height * (1 - (1-_titleBarSize)*0.5f), _width * 0.5f, 1), string.Empty);
                goto case GameStates.Slider;
            case GameStates.Slider:
                GUI.Box(new Rect(_width * 0.5f, _height*_titleBarSize, 1.0f, _height), string.Empty);
                break;
        }
        // The box spans 0.35 to 0.65 of the width, centred horizontally; in the Unknown state
        // nothing is drawn.
        if (_showTutorial) {
            switch(_state) {
                case GameStates.Accelerometer:
                    GUI.Box(new Rect(_width*0.35f, _height*0.1f, _width*0.3f, _height*0.3f), _tutorialText[_tutorialID,0], _tutorialTextStyle);
                    break;
                case GameStates.Slider:
                    GUI.Box(new Rect(_width*0.35f, _height*0.1f, _width*0.3f, _height*0.3f), _tutorialText[_tutorialID,1], _tutorialTextStyle);
                    break;
                case GameStates.Button:
                    GUI.Box(new Rect(_width*0.35f, _height*0.1f, _width*0.3f, _height*0.3f), _tutorialText[_tutorialID,2], _tutorialTextStyle);
                    break;
                case GameStates.Rotater:
                    GUI.Box(new Rect(_width*0.35f, _height*0.1f, _width*0.3f, _height*0.3f), _tutorialText[_tutorialID,3], _tutorialTextStyle);
                    break;
            }
        }
    }

    void OnApplicationQuit() {
        // Lets InputManager shut down its input source when the application exits.
        InputManager.Instance.Shutdown();
    }
}
