/*
 * Provides one persistent object that chooses the input source: it tries the serial board first
 * and falls back to the keyboard. Awake creates both controllers, keeps the board only if
 * Initialize succeeds, and records the result in UsingBoard. Input and InputName then forward to
 * the chosen controller.
 */
using UnityEngine;

//***********************************************************************
// InputManager
// InputManager based on Singleton-Pattern
// >> Always call InputManager.Instance to get a single Object for reading
//    Inputdata.
//***********************************************************************
public class InputManager : MonoBehaviour {
    private static InputManager _instance;
    private BoardController _boardController;
    private KeyboardController _keyboardController;

    private InputManager() { }

    private void Awake() {
        _instance = this;

        UsingBoard = false;

        DontDestroyOnLoad(_instance);

        _boardController = ScriptableObject.CreateInstance<BoardController>();
        // The keyboard controller is created in either case, so it keeps updating every frame even
        // while the board is in use.
        _keyboardController = new GameObject("KeyboardController").AddComponent<KeyboardController>();

        UsingBoard = _boardController.Initialize();

        if(!UsingBoard) {
        	Destroy(_boardController);
        }
    }
    
    public static InputManager Instance {
        get {
            // Created on first access when no instance exists; AddComponent runs Awake, which sets
            // _instance and builds the controllers.
            if (_instance == null) {
                var instance = new GameObject("InputManager");
                _instance = instance.AddComponent<InputManager>();
            }

            return _instance;
        }
    }

    public void Shutdown() {
        // With keyboard input there is no worker thread to stop.
        if (!UsingBoard) return;
        _boardController.Shutdown();
    }

    public InputStruct Input {
        get {
            if(!UsingBoard) return _keyboardController.UserInput;
            else return _boardController.UserInput;
        }
    }

    public string InputName {
        get {
            if (!UsingBoard) return _keyboardController.Name;
            else return _boardController.Name;
        }
    }

    public bool UsingBoard { get; set; }

    public BoardController GetSpecialHardware() {
        return _boardController;
    }
}
