/*
 * Draws the in-game timer, any pending penalty in red and, in network play, the opponent's name or
 * loss in the top bar. Penalties are taken from Gamedata and removed from GameTime gradually.
 */
using UnityEngine;

public class TitleBar : MonoBehaviour {
	float _currentTime;
	int _currentDisplayedPenalty;
	GUIStyle _networkStyle;
	GUIStyle _titleBarStyle;
	Vector2 _titleBarSize;
	
	void Awake() {
		_titleBarStyle = new GUIStyle();
		_titleBarStyle.normal.textColor = Color.white;
		_titleBarStyle.alignment = TextAnchor.MiddleLeft;
		_titleBarStyle.fontSize = (int) (60 * Gamedata.Instance.ScreenScale.y);
		_titleBarSize = _titleBarStyle.CalcSize(new GUIContent("000"));
		_networkStyle = new GUIStyle();
		_networkStyle.normal.textColor = Color.white;
		_networkStyle.alignment = TextAnchor.MiddleRight;
		_networkStyle.fontSize = (int) (50 * Gamedata.Instance.ScreenScale.y);
	}
	
	public void Update () {
		// Queued penalties move out of Gamedata into a local counter, then GameTime drops by one
		// per elapsed second. A penalty of 3 lowers it over three seconds while the red label
		// counts -3, -2, -1; subtracting 1 from _currentTime keeps the leftover fraction.
		if(Gamedata.Instance.Penalty > 0) {
			_currentDisplayedPenalty+= Gamedata.Instance.Penalty;
			Gamedata.Instance.Penalty = 0;
		}
		if(_currentDisplayedPenalty > 0) {
			_currentTime += Time.deltaTime;
			if(_currentTime >= 1)
			{
				_currentDisplayedPenalty--;
				_currentTime--;
				Gamedata.Instance.GameTime--;
			}
		}
	}

	public void OnGUI(){
		// Adding 0.5 before the int cast rounds, so 12.6 shows 13.
		GUI.Box(new Rect(20 * Gamedata.Instance.ScreenScale.x,0, _titleBarSize.x, _titleBarSize.y), "" + (int) (Gamedata.Instance.GameTime + 0.5f), _titleBarStyle);
		if(_currentDisplayedPenalty > 0)
		{
			_titleBarStyle.normal.textColor = Color.red;
			GUI.Box(new Rect(100 * Gamedata.Instance.ScreenScale.x,0, _titleBarSize.x, _titleBarSize.y), "-" + _currentDisplayedPenalty, _titleBarStyle);
			_titleBarStyle.normal.textColor = Color.white;
		}
		if(Gamedata.Instance.NetworkPlay)
		{
			string enemy = "playing against " + Gamedata.Instance.EnemyName;
			if(Gamedata.Instance.EnemyLost)
				enemy = Gamedata.Instance.EnemyName + " lost!";
			GUI.Box(new Rect((Screen.width >> 1),0,(Screen.width >> 1) - 20 * Gamedata.Instance.ScreenScale.x, _titleBarSize.y), enemy, _networkStyle);
		}
	}
}
