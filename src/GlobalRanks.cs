/*
 * Shows the global rank screen: a four-item menu on the left and a scrollable table of rank,
 * level, name, time and experience on the right. Start requests all results through
 * ProfileManagment. While its WaitingForInet flag is set, the table is replaced by InternetMessage
 * with animated dots, and the first frame after waiting ends loads the time-sorted list. The board
 * slider, the slider buttons or the mouse pick an item, and Enter or SW5/SW6 run it through the
 * same handlers as clicks.
 */
using UnityEngine;
public class GlobalRanks : MonoBehaviour {
	/// <summary>
	/// Entries 1 to 3 are only measured with CalcSize to size the name, experience and level
	/// columns; entry 0 is the title.
	/// </summary>
	string[] _text = {"Global Ranks","wwwwwwwwwwwwwww","9999999","9999"};
	string[] _buttontext = {"Upload profile", "Sort by best time", "Sort by experience", "Back"};
	string[] _waitAnimation = {string.Empty,".","..","..."};
	Vector2 scrollPosition = Vector2.zero;
	float _verticalScrollWidth = 10.0f;
	
	
	float _offsetX,_offsetY;
	float _entryHeight;
	float _scrollFieldHeight;
    float _scrollWidth, _scrollHeight;		
	float _scrollPosX,_scrollPosY;
	Texture2D _windowBackground;
	Texture2D _buttonBackground;
	GUIStyle _titleStyle;
	GUIStyle _entryStyle;
	GUIStyle _menuStyle;
	Vector2 _titleSize,_nameSize,_expSize,_levelSize,_menuSize;
	int _selectedItem;
	float _waitTime;
	int _waitPosition;
	bool _gotResults;
	float _infoTime;
	bool _showInfoText;
	
	string[] _ranksShown;
    int _sliderPositions;
	
	void Awake () {
		_ranksShown = new string[0];
        _sliderPositions = _buttontext.Length-1;
        _gotResults = false;
        _selectedItem = 0;
        // Fraction of the scroll area height given to each row; with a 480 px area a row is 48 px.
        _entryHeight = 0.1f;
        _offsetX = 40 * Gamedata.Instance.ScreenScale.x;
        _offsetY = 40 * Gamedata.Instance.ScreenScale.y;
        _titleStyle = new GUIStyle();
        _titleStyle.fontSize = (int) (80 * Gamedata.Instance.ScreenScale.y);
        _titleSize = _titleStyle.CalcSize(new GUIContent(_text[0]));
		_entryStyle = new GUIStyle();
		_entryStyle.fontSize = (int) (45 * Gamedata.Instance.ScreenScale.y);
        _entryStyle.alignment = TextAnchor.MiddleCenter;
		_buttonBackground = new Texture2D(1,1,TextureFormat.RGBA32,false);
		_buttonBackground.SetPixel(0,0,new Color(0, 0, 0, 0.0f));
		_buttonBackground.Apply();
		_menuStyle = new GUIStyle();
		_menuStyle.hover.textColor = Color.white;
		_menuStyle.hover.background = _buttonBackground;
		_menuStyle.normal.background = _buttonBackground;
		_menuStyle.fontSize = (int) (50 * Gamedata.Instance.ScreenScale.y);
		_menuSize = _menuStyle.CalcSize(new GUIContent(_buttontext[2]));
		// With ScreenScale 1 on a 1280x720 screen the offsets are 40, so the scroll area starts at
		// y 120 and is 480 high, and its x is 80 plus the title width.
		_scrollPosY = 3 * _offsetY;
        _scrollPosX = 2 * _offsetX + _titleSize.x;
		_scrollHeight = Screen.height - 2 * _scrollPosY;
		_scrollWidth = Screen.width - _titleSize.x - 3 * _offsetX;
		// _ranksShown is still empty here, so this is 0 until OnGUI recomputes it from the loaded
		// entries.
		_scrollFieldHeight = _scrollHeight * _entryHeight * _ranksShown.Length;
		
		_nameSize = _entryStyle.CalcSize(new GUIContent(_text[1]));
		_expSize = _entryStyle.CalcSize(new GUIContent(_text[2]));
        _levelSize = _entryStyle.CalcSize(new GUIContent(_text[3]));
		_windowBackground = Resources.Load("Textures/tutorialBackground") as Texture2D;
	}
	
	void Start () {
		LoadRanks();
	}
	
	void Update () {
		// Setting _gotResults while waiting makes the first frame after the wait load TimeResult,
		// so the table returns to best-time order after each request.
		if(ProfileManagment.Instance.WaitingForInet)
		{
			_waitTime += Time.deltaTime;
			if(_waitTime > 0.5f)
			{
				_waitTime = 0.0f;
				_waitPosition = (_waitPosition + 1)%_waitAnimation.Length;
			}
            _gotResults = true;
		}
		else 
		{
			_waitPosition = 0;
			// The upload notice keeps the table hidden until waiting is over and then 2 more
			// seconds have passed.
			if(_showInfoText)
			{
				_infoTime += Time.deltaTime;
				if(_infoTime > 2.0f)
				{
					_infoTime = 0;
					_showInfoText = false;
				}
			}
			if(_gotResults)
			{
				_ranksShown = ProfileManagment.Instance.TimeResult.Split('\n');
				_gotResults = false;
			}
		}
		
		// Integer arithmetic maps slider Right 0..4000 to index 3..0; 2000 gives 3 - 6000/4000 =
		// 2. This runs every frame, so with the board the slider decides the selection.
		if(InputManager.Instance.UsingBoard)
			_selectedItem = _sliderPositions - InputManager.Instance.Input.Slider.Right * _sliderPositions / 4000;
		if(Input.GetButtonDown("SliderLeft") || Input.GetButtonDown("SliderRight")) 
		{
			// A positive axis moves up; adding the length keeps the remainder non-negative, so 0
			// wraps to 3.
			if(Input.GetAxis("SliderLeft") > 0 || Input.GetAxis("SliderRight") > 0)
				_selectedItem = (_selectedItem-1 + _buttontext.Length)%(_buttontext.Length);
			else _selectedItem = (_selectedItem+1)%(_buttontext.Length);
		}
		else if (Input.GetButtonDown("Enter") || InputManager.Instance.Input.Button.SW5 || InputManager.Instance.Input.Button.SW6) 
		{
			switch(_selectedItem) 
			{
			case 0:
				UploadProfile();
				break;
			case 1:
				GetRanksByTime();
				break;
			case 2:
				GetRanksByExperience();
				break;
			case 3:
				BackToMenu();
				break;
			}
		}
	}
	void OnGUI () {
		// The scrollbar is one pixel narrower than _verticalScrollWidth, the amount taken off the
		// content width below.
		GUI.skin.verticalScrollbar.fixedWidth = _verticalScrollWidth - 1;
		GUI.skin.verticalScrollbar.normal.background = null;
		GUI.skin.verticalScrollbarThumb.normal.background = _windowBackground;
		GUI.skin.verticalScrollbarThumb.border = new RectOffset(1,1,1,1);
		GUI.skin.box.normal.background = _windowBackground;
		GUI.Box (new Rect (_scrollPosX, 0, 1, Screen.height), string.Empty);
		GUI.Label (new Rect(_offsetX, _offsetY, _titleSize.x, _titleSize.y), _text[0], _titleStyle);
        // CheckSelected sees each index before ID++ advances it, so button n is highlighted when
        // _selectedItem is n. The buttons sit 1, 3, 5 and 7 menu heights below the title.
        int ID = 0;
        CheckSelected(ID);
		if(GUI.Button (new Rect (_offsetX, _offsetY + _titleSize.y + _menuSize.y, _menuSize.x, _menuSize.y), _buttontext[ID++], _menuStyle)) {
			UploadProfile();
		}
        CheckSelected(ID);
		if(GUI.Button (new Rect (_offsetX, _offsetY + _titleSize.y + 3 * _menuSize.y, _menuSize.x, _menuSize.y), _buttontext[ID++], _menuStyle)) {
			GetRanksByTime();
		}
        CheckSelected(ID);
		if(GUI.Button (new Rect (_offsetX, _offsetY + _titleSize.y + 5 * _menuSize.y, _menuSize.x, _menuSize.y), _buttontext[ID++], _menuStyle)) {
			GetRanksByExperience();
		}
        CheckSelected(ID);
		if(GUI.Button (new Rect (_offsetX, _offsetY + _titleSize.y + 7 * _menuSize.y, _menuSize.x, _menuSize.y), _buttontext[ID++], _menuStyle)) {
			BackToMenu();
		}
        // Header x positions add _scrollPosX to the row columns' offsets, because row labels
        // inside the scroll view are placed relative to its left edge.
        _entryStyle.alignment = TextAnchor.MiddleCenter;
        GUI.Label (new Rect(_offsetX + _scrollPosX + _levelSize.x, _offsetY, _levelSize.x, _levelSize.y), "Lev", _entryStyle);
        GUI.Label (new Rect(_offsetX + _scrollPosX + 2 * _levelSize.x, _offsetY, _nameSize.x, _nameSize.y), "Name", _entryStyle);
        GUI.Label (new Rect(_offsetX + _scrollPosX + 2*_levelSize.x + _nameSize.x, _offsetY, _levelSize.x, _levelSize.y), "Time", _entryStyle);
        _entryStyle.alignment = TextAnchor.MiddleRight;
        GUI.Label (new Rect(2*_offsetX + _scrollPosX + _levelSize.x + _levelSize.x + _nameSize.x + _levelSize.x, _offsetY, _expSize.x, _expSize.y), "Exp", _entryStyle);
		if(!ProfileManagment.Instance.WaitingForInet && !_showInfoText) 
		{
		    scrollPosition = GUI.BeginScrollView(new Rect(_scrollPosX, _scrollPosY, _scrollWidth, _scrollHeight), 
		                                     				scrollPosition, new Rect(0, 0, _scrollWidth - _verticalScrollWidth, _scrollFieldHeight));
			if(_ranksShown.Length > 0) {
				
				_scrollFieldHeight = _scrollHeight * _entryHeight * _ranksShown.Length;
                int row = 0;
				foreach(string entry in _ranksShown) {
					// Blank lines, such as one after a trailing newline, are skipped without
					// advancing row, so rank numbers stay consecutive.
					if(entry.Trim().Length == 0)
						continue;
				    // Each entry must hold name, time and experience separated by spaces, with an
				    // integer third field. For example, 'player1 42 1500' shows
				    // CalculateLevel(1500), player1, 42 and 1500; fewer fields or a non-integer
				    // make the indexing or int.Parse throw while drawing.
				    string[] split = entry.Split(' ');
			        _entryStyle.normal.textColor = Color.white;
                    _entryStyle.alignment = TextAnchor.MiddleRight;
			        GUI.Label (new Rect(_offsetX, _scrollHeight * _entryHeight * row, _levelSize.x, _levelSize.y), (row+1).ToString() + ".", _entryStyle);
			        _entryStyle.normal.textColor = Color.black;
                    _entryStyle.alignment = TextAnchor.MiddleRight;
			        GUI.Label (new Rect(_offsetX + _levelSize.x, _scrollHeight * _entryHeight*row, _levelSize.x, _levelSize.y), "" + Gamedata.Instance.CalculateLevel(int.Parse(split[2])), _entryStyle);
                    _entryStyle.alignment = TextAnchor.MiddleCenter;
			        GUI.Label (new Rect(_offsetX + 2 * _levelSize.x, _scrollHeight * _entryHeight*row, _nameSize.x, _nameSize.y), split[0], _entryStyle);
                    _entryStyle.alignment = TextAnchor.MiddleRight;
			        GUI.Label (new Rect(_offsetX + 2*_levelSize.x + _nameSize.x, _scrollHeight * _entryHeight*row, _levelSize.x, _levelSize.y), split[1], _entryStyle);    	
			        GUI.Label (new Rect(2*_offsetX + _levelSize.x + _levelSize.x + _nameSize.x + _levelSize.x, _scrollHeight * _entryHeight*row, _expSize.x, _expSize.y), split[2], _entryStyle);
			        row++;
				}
			}
			GUI.EndScrollView();
        }
		else
		{
			_titleStyle.alignment = TextAnchor.MiddleLeft;
			GUI.Label (new Rect(_scrollPosX + 2 * _offsetX, 0, _scrollWidth, Screen.height), 
                               ProfileManagment.Instance.InternetMessage + _waitAnimation[_waitPosition], _titleStyle);
		}
	}
	
	/// <summary>
	/// Setting _showInfoText hides the table until the request finishes and the 2-second notice
	/// expires.
	/// </summary>
	void UploadProfile() {
		StartCoroutine(ProfileManagment.Instance.PostResult(Gamedata.Instance.Username, Gamedata.Instance.BestTime, Gamedata.Instance.CurrentExperience));
		_showInfoText = true;
	}
	
	/// <summary>
	/// Both sort handlers only re-split strings cached in ProfileManagment; they send no request.
	/// </summary>
	void GetRanksByTime() {
		_ranksShown = ProfileManagment.Instance.TimeResult.Split('\n');
	}
	
	void GetRanksByExperience() {
		_ranksShown = ProfileManagment.Instance.ExpResult.Split('\n');
	}
	
	void LoadRanks() {
		StartCoroutine(ProfileManagment.Instance.GetAllResults());
	}
	
	void BackToMenu(){
		Application.LoadLevel(0);
	}

	/// <summary>
	/// _menuStyle is shared by all four buttons, so this runs before each one to paint the selected
	/// index semi-transparent and the rest black.
	/// </summary>
	void CheckSelected(int ID) {
		if(ID == _selectedItem)
			_menuStyle.normal.textColor = new Color(255,255,255,0.5f);
		else
			_menuStyle.normal.textColor = Color.black;
	}
	
	void OnApplicationQuit()
	{
		InputManager.Instance.Shutdown();
	}
}
