/*
 * Shows the end-of-match result screen: victory or defeat, both players' names, levels and times,
 * and the experience gained. Start copies the match values out of Gamedata, then calls Reset. It
 * updates the best time, saves the profile and disconnects. Its steps must run in order, because
 * the styles depend on the outcome and the layout depends on the measured text sizes. OnGUI draws
 * every row from those sizes, and Update returns to level 0 on a confirm input.
 */
using UnityEngine;

public class Result : MonoBehaviour
{

    /// <summary>
    /// Entry 0 is never drawn; getSizes measures it to give the title and text labels a fixed box
    /// size. Entries 1 and 2 are the outcome titles.
    /// </summary>
    private string[] _textLayout = new string[] { "wwwwwwwwwwwwwww", "VICTORY", "DEFEATED" };
    private float _offsetX;

    private int _myTime;
    private int _enemyTime;
    private float _gainedEXP;
    private float _enemyLevel;

    //space/vs
    private float _linePos1;
    private float _linePos2;

    private Vector2 _titleSize;
    private Vector2 _textSize;

    private GUIStyle _titleStyle;
    private GUIStyle _textStyle;
    private GUIStyle _captionStyle;

    //box styles
    private GUIStyle _lineStyle;

    //box gui textures
    private Texture2D _windowBackground;

    private void Start()
    {
        _offsetX = 10.0f;

        _windowBackground = Resources.Load("Textures/tutorialBackground") as Texture2D;

        _enemyLevel = Gamedata.Instance.CalculateLevel(Gamedata.Instance.EnemyExperience);

        // Adding 0.5 before the cast rounds to the nearest second, e.g. 12.6 becomes 13.1 and then
        // 13.
        _myTime = (int)(Gamedata.Instance.GameTime + 0.5f);
        _enemyTime = Gamedata.Instance.EnemyTime;

        // The opponent's level, the times and the gained experience are copied into fields before
        // Gamedata.Instance.Reset is called below.
        _gainedEXP = Gamedata.Instance.CalculateExperienceGain();

        /**there is a problem, some times the level counts over the border when the other player leaves the game **/
        /***currently fix***/
        Gamedata.Instance.Reset();

        // createStyles reads _myTime and _enemyTime to pick the title colour, and getSizes needs
        // the styles, so both must follow the assignments above and come before the line
        // positions.
        createStyles();
        getSizes();

        _lineStyle = new GUIStyle();
        _lineStyle.normal.background = _windowBackground;
        _lineStyle.border = new RectOffset(1, 1, 1, 1);

        _linePos1 = _titleSize.y + _textSize.y;
        _linePos2 = (_titleSize.y + 4 * _textSize.y * 1.5f);

        if (Gamedata.Instance.GameTime > Gamedata.Instance.BestTime)
        {
            Gamedata.Instance.BestTime = (int)(Gamedata.Instance.GameTime + 0.5f);
        }

        ProfileManagment.Instance.SaveUserProfile();

        Network.Disconnect();
    }

    private void Update()
    {
		// Uses GetButton, so holding the input also triggers the return to the menu.
		if (Input.GetButton("Enter") ||
   			InputManager.Instance.Input.Button.SW5 ||
   			InputManager.Instance.Input.Button.SW6
		)
        {
			ResetNetwork();
            Application.LoadLevel(0);
        }
    }

    /// <summary>
    /// Clears the networked-match fields in Gamedata before level 0 is loaded.
    /// </summary>
    private void ResetNetwork()
    {
        Gamedata.Instance.NetworkPlay = false;
        Gamedata.Instance.EnemyTime = 0;
        Gamedata.Instance.EnemyExperience = 0;
        Gamedata.Instance.EnemyLost = false;
    }

    private void OnGUI()
    {
        GUI.Box(new Rect(0, _linePos1, Screen.width, 1), string.Empty, _lineStyle);
        GUI.Box(new Rect(0, _linePos2, Screen.width, 1), string.Empty, _lineStyle);

        GUI.Label(new Rect((Screen.width - _titleSize.x) * 0.5f, (_titleSize.y + _textSize.y) * 0.5f - _titleSize.y * 0.5f, _titleSize.x, _titleSize.y), _myTime >= _enemyTime ? _textLayout[1] : _textLayout[2], _titleStyle);

        //names
        _textStyle.alignment = TextAnchor.MiddleRight;
        GUI.Label(new Rect(Screen.width * 0.5f - _textSize.x - _offsetX, _titleSize.y + _textSize.y * 1.5f, _textSize.x, _textSize.y), "You", _textStyle);

        //levels
        GUI.Label(new Rect(Screen.width * 0.5f - _textSize.x - _offsetX, _titleSize.y + 2 * _textSize.y * 1.5f, _textSize.x, _textSize.y), "" + Gamedata.Instance.UserLevel, _textStyle);

        //time
        GUI.Label(new Rect(Screen.width * 0.5f - _textSize.x - _offsetX, _titleSize.y + 3 * _textSize.y * 1.5f, _textSize.x, _textSize.y), _myTime.ToString(), _textStyle);

        _textStyle.alignment = TextAnchor.MiddleLeft;
        GUI.Label(new Rect(Screen.width * 0.5f + _offsetX, _titleSize.y + _textSize.y * 1.5f, Screen.width * 0.5f, _textSize.y), Gamedata.Instance.EnemyName, _textStyle);
        GUI.Label(new Rect(Screen.width * 0.5f + _offsetX, _titleSize.y + 2 * _textSize.y * 1.5f, Screen.width * 0.5f, _textSize.y), _enemyLevel.ToString(), _textStyle);
        GUI.Label(new Rect(Screen.width * 0.5f + _offsetX, _titleSize.y + 3 * _textSize.y * 1.5f, Screen.width * 0.5f, _textSize.y), _enemyTime.ToString(), _textStyle);

        // The smaller captions are moved down a quarter of a text height so they sit level with
        // the value rows beside them.
        GUI.Label(new Rect(_offsetX, _titleSize.y + 2 * _textSize.y * 1.5f + _textSize.y * 0.25f, Screen.width * 0.5f, _textSize.y), "Level", _captionStyle);
        GUI.Label(new Rect(_offsetX, _titleSize.y + 3 * _textSize.y * 1.5f + _textSize.y * 0.25f, Screen.width * 0.5f, _textSize.y), "Time", _captionStyle);

        _textStyle.alignment = TextAnchor.MiddleCenter;
        // Placed midway between y = title height + 5 text heights and the bottom of the screen.
        GUI.Label(new Rect(0, Screen.height - (Screen.height - (_titleSize.y + 4 * _textSize.y * 1.25f)) * 0.5f, Screen.width, _textSize.y), "You gain " + _gainedEXP + " Experience", _textStyle);
    }

    private void createStyles()
    {
        _titleStyle = new GUIStyle();
        _titleStyle.fontSize = (int)(200 * Gamedata.Instance.ScreenScale.x);
        _titleStyle.alignment = TextAnchor.MiddleCenter;

        // Green tint for a victory and red tint for a defeat, using the same comparison that
        // chooses the title text in OnGUI.
        if (_myTime >= _enemyTime)
        {
            _titleStyle.normal.textColor = new Color(0.7529412f, 0.9019608f, 0.7529412f);
        }
        else
        {
            _titleStyle.normal.textColor = new Color(0.90588236f, 0.7019608f, 0.7019608f);
        }

        _textStyle = new GUIStyle();
        _textStyle.fontSize = (int)(60 * Gamedata.Instance.ScreenScale.x);

        _captionStyle = new GUIStyle();
        _captionStyle.fontSize = (int)(30 * Gamedata.Instance.ScreenScale.x);
    }

    private void getSizes()
    {
        // The title and text boxes both get the measured size of entry 0, so every label of a
        // style has the same width and height.
        _titleSize = _titleStyle.CalcSize(new GUIContent(_textLayout[0]));
        _textSize = _textStyle.CalcSize(new GUIContent(_textLayout[0]));
    }
}
