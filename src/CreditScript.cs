/*
 * Shows a credits screen with immediate-mode GUI: a heading, three stacked names and two footer
 * lines, all centered, with font sizes scaled by the shared screen scale. Start builds the styles,
 * measures text with them and sets up a four-color palette. Update cycles each name through that
 * palette and loads scene 0 when Enter, SW5 or SW6 is pressed.
 */
using UnityEngine;

public class CreditScript : MonoBehaviour {

	void Update () {
	    if (Input.GetButtonDown("Enter") || InputManager.Instance.Input.Button.SW5 || InputManager.Instance.Input.Button.SW6){
            Application.LoadLevel(0);
	    }

        if(_elapsedTime < 1.0f) {
            // Time advances at half speed, so each color holds for about two seconds before the
            // counters step.
            _elapsedTime += Time.deltaTime * 0.5f;

            // Each counter indexes the palette modulo 4. Starting at 0, 3 and 2, the three names
            // show different colors; after one step they show 1, 0 and 3.
            _nameStyle[0].normal.textColor = _colors[_colorCounterA % 4];
            _nameStyle[1].normal.textColor = _colors[_colorCounterB % 4];
            _nameStyle[2].normal.textColor = _colors[_colorCounterC % 4];

            if(_elapsedTime > 1.0f) {
                _elapsedTime = 0.0f;
                _colorCounterA += 1;
                _colorCounterB += 1;
                _colorCounterC += 1;
            }
        }
	}
	
    private GUIStyle _titleStyle;
    private GUIStyle _mailStyle;
    private GUIStyle[] _nameStyle;

    private Vector2 _nameSize;
    private Vector2 _mailSize;
    private Vector2 _textSize;

    private string[] _text = { "Created By", "Contact alex.miller@mail.example", "©2013"};
    private string[] _names = {"Alex Miller", "Chris Taylor", "Sam Jordan"};

    /// <summary>
    /// Starting palette offsets for the second and third names; the first name starts at 0.
    /// </summary>
    private int _colorCounterB = 3;
    private int _colorCounterC = 2;

    private float _elapsedTime;
    private int _colorCounterA;
    private Color[] _colors;

    void Start () {
        _nameStyle = new GUIStyle[3];

        // The styles must exist before getSizes runs, because sizes are measured with them.
        createStyles();
        getSizes();

        _colors = new Color[4];

        _colors[0] = new Color(0.90588236f, 0.7019608f, 0.7019608f);
        _colors[1] = new Color(0.7019608f, 0.7607843f, 1f);
        _colors[2] = new Color(0.7529412f, 0.9019608f, 0.7529412f);
        _colors[3] = new Color(0.88235295f, 0.7607843f, 0.9411765f);
	}

    void OnGUI() {
        GUI.Label(new Rect((Screen.width-_textSize.x)*0.5f, (Screen.height)*0.1f, _textSize.x, _textSize.y), _text[0], _titleStyle);
        
        // All three names use the first name's measured size. The middle name is centered
        // vertically, and the others sit one name height above and below it.
        GUI.Label(new Rect((Screen.width - _nameSize.x) * 0.5f, (Screen.height - _nameSize.y) * 0.5f - _nameSize.y, _nameSize.x, _nameSize.y), _names[0], _nameStyle[0]);
        GUI.Label(new Rect((Screen.width - _nameSize.x) * 0.5f, (Screen.height - _nameSize.y) * 0.5f , _nameSize.x, _nameSize.y), _names[1], _nameStyle[1]);
        GUI.Label(new Rect((Screen.width - _nameSize.x) * 0.5f, (Screen.height - _nameSize.y) * 0.5f + _nameSize.y, _nameSize.x, _nameSize.y), _names[2], _nameStyle[2]);

        // The last text entry sits just above the 90% line and the contact line starts on it; both
        // use the contact line's measured size.
        GUI.Label(new Rect((Screen.width - _mailSize.x) * 0.5f, (Screen.height) * 0.9f - _mailSize.y, _mailSize.x, _mailSize.y), _text[2], _mailStyle);        
        GUI.Label(new Rect((Screen.width - _mailSize.x) * 0.5f, (Screen.height) * 0.9f, _mailSize.x, _mailSize.y), _text[1], _mailStyle);
    }

    void createStyles() {
        _titleStyle = new GUIStyle();
        _titleStyle.alignment = TextAnchor.MiddleCenter;
        // Base sizes of 90, 120 and 60 are multiplied by the vertical screen scale from Gamedata,
        // so text grows with screen height.
        _titleStyle.fontSize = (int)(90 * Gamedata.Instance.ScreenScale.y);

        for (int i = 0; i < _nameStyle.Length; ++i ) {
            _nameStyle[i] = new GUIStyle();
            _nameStyle[i].alignment = TextAnchor.MiddleCenter;
            _nameStyle[i].fontSize = (int)(120 * Gamedata.Instance.ScreenScale.y);
        }

        _mailStyle = new GUIStyle();
        _mailStyle.alignment = TextAnchor.MiddleCenter;
        _mailStyle.fontSize = (int)(60 * Gamedata.Instance.ScreenScale.y);
    }

    void getSizes() {
        _textSize = _titleStyle.CalcSize(new GUIContent(_text[0]));
        _mailSize = _mailStyle.CalcSize(new GUIContent(_text[1]));
        _nameSize = _nameStyle[0].CalcSize(new GUIContent(_names[0]));
    }

    private void OnApplicationQuit()
    {
        // Stops the board's polling thread so the serial port is closed on exit.
        InputManager.Instance.Shutdown();
    }
}
