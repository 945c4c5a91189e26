/*
 * Runs the main menu and the first-run name prompt. While Gamedata.InputUsername is set, a window
 * asks for a profile name and the menu ignores input. Otherwise the title bar, player info,
 * version check button and five entries are drawn, and the slider, buttons or mouse pick an entry
 * that loads a scene by build index or quits. The profile is saved through ProfileManagment once
 * per menu load, on the first frame without the prompt.
 */
using UnityEngine;
using System.Text.RegularExpressions;

public class Menu : MonoBehaviour {
	public string _userInput;
	float _menuStartY;
	float _menuOffsetX;
	float _titleOffsetY;
	string[] _menuItems = {"Simultaneous","Network Challenge","Practice", "Global Ranks", "Credits", "Quit"};
	string[] _waitAnimation = {string.Empty,".","..","..."};
	Texture2D _windowBackground;
	Texture2D _menuBackground;
	GUIStyle _profileStyle;
	GUIStyle _titleStyle;
	GUIStyle _menuStyle;
	GUIStyle _infoStyle;
	bool _profileLoaded;
	int _selectedItem;
	Texture2D[] _gameBackgroundColors;
	Vector2 _titleSize,_menuItemSize,_versionSize,_infoItemSize;
    int _sliderPositions;
	float _waitTime;
	int _waitPosition;
	
	/// <summary>
	/// Awake runs before any Start, so both singletons are set up before Start reads ScreenScale
	/// and VersionCheck.
	/// </summary>
	void Awake() {
		Gamedata.Instance.Instantiate();
		ProfileManagment.Instance.Instantiate();
	}
	
	void Start () {
		_userInput = string.Empty;
		_profileLoaded = false;
		// _menuItems[0] is the title, so the five selectable entries use indices 0 to 4 and the
		// slider spans 4.
		_sliderPositions = _menuItems.Length-2;
		_selectedItem = 1;
		_titleStyle = new GUIStyle();
		_titleStyle.alignment = TextAnchor.MiddleCenter;
		_titleStyle.fontSize = (int) (120 * Gamedata.Instance.ScreenScale.y);
		_titleStyle.normal.textColor = Color.white;
		_titleOffsetY = 20 * Gamedata.Instance.ScreenScale.y;
		_titleSize = _titleStyle.CalcSize(new GUIContent(_menuItems[0]));
		_menuBackground = new Texture2D(1,1,TextureFormat.RGBA32,false);
		_menuBackground.SetPixel(0,0,new Color(0, 0, 0, 0.0f));
		_menuBackground.Apply();
		_profileStyle = new GUIStyle();
		_profileStyle.wordWrap = true;
		_profileStyle.font = Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;
		_profileStyle.fontSize = (int) (40 * Gamedata.Instance.ScreenScale.y);
		_infoStyle = new GUIStyle();
		_infoStyle.normal.textColor = Color.white;
		_infoStyle.fontStyle = FontStyle.Normal;
		_infoStyle.fontSize = (int) (40 * Gamedata.Instance.ScreenScale.y);
		// The sample string only fixes the label width; the drawn text uses Gamedata.kVersion.
		_versionSize = _infoStyle.CalcSize(new GUIContent("Version 1.520"));
		_menuStyle = new GUIStyle();
		_menuStyle.fontSize = (int) (60 * Gamedata.Instance.ScreenScale.y);
		_menuStyle.hover.textColor = Color.white;
		_menuStyle.hover.background = _menuBackground;
		_menuStyle.normal.background = _menuBackground;
		_menuItemSize = _menuStyle.CalcSize(new GUIContent(_menuItems[1]));
		// Centres a block ten menu heights tall below the title. With a 720 px screen, a 120 px
		// title, 60 px items and a 20 px offset this is 60 + 20 + (720 - 120 - 600)/2 = 80.
		_menuStartY = _menuItemSize.y + _titleOffsetY + (Screen.height - _titleSize.y - _menuItemSize.y * 10) * 0.5f;
		_menuOffsetX = 50 * Gamedata.Instance.ScreenScale.x;
		_windowBackground = Resources.Load("Textures/tutorialBackground") as Texture2D;
		_gameBackgroundColors = new Texture2D[4];
		for(int i = 0; i < 4; i++)
			_gameBackgroundColors[i] = Resources.Load("Textures/background" + (i+1)) as Texture2D;
		// A check only starts while VersionCheck is still empty, so returning to the menu reuses
		// an earlier answer.
		if(ProfileManagment.Instance.VersionCheck.Length == 0)
			StartCoroutine(ProfileManagment.Instance.CheckVersion());
	}
	
	void Update() {
		if(ProfileManagment.Instance.WaitingForInet)
		{
			_waitTime += Time.deltaTime;
			if(_waitTime > 0.5f)
			{
				_waitTime = 0.0f;
				_waitPosition = (_waitPosition + 1)%_waitAnimation.Length;
			}
		}
		// Saves the profile once per menu load, on the first frame the name prompt is not active,
		// including the frame after a name is entered.
		if(!_profileLoaded && !Gamedata.Instance.InputUsername)
		{
			ProfileManagment.Instance.SaveUserProfile();
			_profileLoaded = true;
		}
		
		if(!Gamedata.Instance.InputUsername)
		{
			// Board slider Right 0..4000 maps to index 4..0; 1000 gives 4 - 4000/4000 = 3, which
			// is Credits.
			if(InputManager.Instance.UsingBoard)
				_selectedItem = _sliderPositions - InputManager.Instance.Input.Slider.Right * _sliderPositions / 4000;
			else if(Input.GetButtonDown("SliderLeft") || Input.GetButtonDown("SliderRight")) {
				// Wraps over the five selectable entries, not the title; moving up from 0 gives 4,
				// Quit.
				if(Input.GetAxis("SliderLeft") > 0 || Input.GetAxis("SliderRight") > 0)
					_selectedItem = (_selectedItem-1 + (_menuItems.Length-1))%(_menuItems.Length-1);
				else _selectedItem = (_selectedItem+1)%(_menuItems.Length-1);
			}
			
			if (Input.GetButtonDown("Enter") || InputManager.Instance.Input.Button.SW5 || InputManager.Instance.Input.Button.SW6) {
				switch(_selectedItem) {
				case 0:
					LoadNetworkChallenge();
					break;
				case 1:
					LoadPractice();
					break;
				case 2:
					LoadGlobalRanks();
					break;
				case 3:
					LoadCredits();
					break;
				case 4:
					Application.Quit();
					break;
				}
			}
		}
	}
	
	void OnGUI() { 
		if(!Gamedata.Instance.InputUsername) {
			float titleBarHeight = _titleSize.y + _titleOffsetY * 2;
			GUI.skin.box.normal.background = _windowBackground;
			GUI.skin.box.border = new RectOffset(1,1,1,1);
			GUI.Box(new Rect(0.0f, titleBarHeight, Screen.width, 1), string.Empty);
			// Four equal coloured tiles fill the title bar; Screen.width >> 2 is a quarter width,
			// e.g. 320 px each at 1280.
			for(int i = 0; i < 4; i++) {
				GUI.skin.box.normal.background = _gameBackgroundColors[i];
				GUI.Box(new Rect(i*(Screen.width >> 2), 0.0f, Screen.width >> 2, titleBarHeight), string.Empty);
			}
			GUI.Label(new Rect(0,_titleOffsetY, Screen.width, _titleSize.y), _menuItems[0], _titleStyle);
			string info = Gamedata.Instance.Username + ": level " + Gamedata.Instance.UserLevel + ", best time " + Gamedata.Instance.BestTime + "s";
			_infoItemSize = _infoStyle.CalcSize(new GUIContent(info));
			GUI.Label(new Rect(Screen.width - _infoItemSize.x - _menuOffsetX,_menuStartY + _menuItemSize.y, _infoItemSize.x, _infoItemSize.y), info, _infoStyle);
			GUI.Label(new Rect(_menuOffsetX,titleBarHeight - _infoItemSize.y, _versionSize.x, _versionSize.y), "Version " + Gamedata.kVersion, _infoStyle);
			// The check button borrows the info font size, and the menu size is restored after it.
			int defFontSize = _menuStyle.fontSize;
			_menuStyle.fontSize = _infoStyle.fontSize;
			_menuStyle.normal.textColor = Color.black;
			bool toVersionLink = false;
			// VersionCheck acts as a state. 'ok' means current, and any value containing http is a
			// link opened on click; other values show 'check' with the dots and start a new check
			// on click.
			string checkString = "check" + _waitAnimation[_waitPosition];
			if("ok".Equals(ProfileManagment.Instance.VersionCheck))
				checkString = "up to date!";
			if(ProfileManagment.Instance.VersionCheck.Contains("http")) {
				toVersionLink = true;
				checkString = "new version";
			}
			if(GUI.Button(new Rect(_versionSize.x + _menuOffsetX,titleBarHeight - _infoItemSize.y,_menuItemSize.x,_menuItemSize.y), checkString, _menuStyle)) {
				if(toVersionLink)
					Application.OpenURL(ProfileManagment.Instance.VersionCheck);
				else
					StartCoroutine(ProfileManagment.Instance.CheckVersion());
			}
			_menuStyle.fontSize = defFontSize;
		
			int ID = 0;
	        CheckSelected(ID);
			// ++ID both picks the label and advances the index after CheckSelected saw the old
			// one, so selection 0 highlights Network Challenge.
			if(GUI.Button(new Rect(_menuOffsetX,_menuStartY + _menuItemSize.y,_menuItemSize.x,_menuItemSize.y), _menuItems[++ID], _menuStyle)) {
				LoadNetworkChallenge();
			}
			CheckSelected(ID);
			// C# evaluates ++ID before ID-1, so these y offsets are 3, 5, 7 and 9 menu heights
			// after the first at 1, leaving a gap between buttons.
			if(GUI.Button(new Rect(_menuOffsetX,_menuStartY+_menuItemSize.y*(++ID) + _menuItemSize.y * (ID-1),_menuItemSize.x,_menuItemSize.y), _menuItems[ID], _menuStyle)) {
				LoadPractice();
			}
			CheckSelected(ID);
			if(GUI.Button(new Rect(_menuOffsetX,_menuStartY+_menuItemSize.y*(++ID) + _menuItemSize.y * (ID-1),_menuItemSize.x,_menuItemSize.y), _menuItems[ID], _menuStyle)) {
				LoadGlobalRanks();
			}
			CheckSelected(ID);
			if(GUI.Button(new Rect(_menuOffsetX,_menuStartY+_menuItemSize.y*(++ID) + _menuItemSize.y * (ID-1),_menuItemSize.x,_menuItemSize.y), _menuItems[ID], _menuStyle)) {
				LoadCredits();
			}
			CheckSelected(ID);
			if(GUI.Button(new Rect(_menuOffsetX,_menuStartY+_menuItemSize.y*(++ID) + _menuItemSize.y * (ID-1),_menuItemSize.x,_menuItemSize.y), _menuItems[ID], _menuStyle)) {
				Application.Quit();
			}
		}
		else
		{
			GUI.skin.box.normal.background = _windowBackground;
			GUI.skin.box.border = new RectOffset(1,1,1,1);
			// While the prompt is active only this window is drawn, a centred box half the screen
			// wide and high.
			GUILayout.Window(0,
			                 new Rect(Screen.width >> 2, Screen.height >> 2, Screen.width >> 1, Screen.height >> 1),
			                 InputUserNameWindow,
			                 string.Empty,
			                 new GUIStyle(GUI.skin.box));
		}
	}
	
	void CheckSelected(int ID){
		if(ID == _selectedItem)
			_menuStyle.normal.textColor = new Color(255,255,255,0.5f);
		else
			_menuStyle.normal.textColor = Color.black;
	}
	
	void LoadNetworkChallenge() {
		Gamedata.Instance.ShowTutorial = false;
		Application.LoadLevel(7);
	}
	
	void LoadPractice() {
		Gamedata.Instance.ShowTutorial = true;
		Application.LoadLevel(5);
	}
	
	void LoadGlobalRanks() {
		Application.LoadLevel(6);
	}
	
	void LoadCredits() {
		Application.LoadLevel(8);
	}

	void InputUserNameWindow(int ID) {
			bool enterValue = false;
			// Pressing return commits the current filtered name at the end of this pass.
			if(Event.current.Equals (Event.KeyboardEvent("return")))
				enterValue = true;
			_profileStyle.normal.textColor = Color.black;
			GUILayout.Label("Welcome to Simultaneous!\nSince you are a new player, please enter your profile name." +
			                "\nKeep in mind that you cannot change it once you have created your profile.\n",_profileStyle);
			_profileStyle.normal.textColor = Color.white;
			GUI.SetNextControlName("UserInput");
			// The field caps input at 15 characters, and the regex then strips anything outside
			// ASCII letters and digits, so 'a b!c' becomes 'abc'.
			_userInput = GUILayout.TextField(_userInput, 15,_profileStyle);
			_userInput = Regex.Replace(_userInput, "[^a-zA-Z0-9]", string.Empty);
			_profileStyle.normal.textColor = Color.black;
			GUILayout.Label("\nTo enter the online highscore, go to global ranks and press the \"upload profile\" link " +
			                "\n\nIf you have improvement suggestions simply let us know!",_profileStyle);
			if(enterValue)
			{	
				Gamedata.Instance.Username = _userInput;
				Gamedata.Instance.InputUsername = false;
			}
			GUI.FocusControl("UserInput");
	}
		
	void OnApplicationQuit()
	{
		InputManager.Instance.Shutdown();
	}
}
