/*
 * Draws a live debug readout of the current input record in three columns: switches, analog values
 * with the active input source, and accelerometer axes. The layout is designed for 1920 by 1080
 * and scaled to the current screen. Update rebuilds sizes and the label style only when the
 * resolution changes, and OnGUI reads InputManager.Instance for every label.
 */
using UnityEngine;

//***********************************************************************
// TestHUD
// HUD for Testing-Scene
//***********************************************************************
public class TestHUD : MonoBehaviour {
    /// <summary>
    /// Initial margins, replaced by scaled values when CheckResolution first runs.
    /// </summary>
    private float _offsetX = 10.0f;
    private float _offsetY = 10.0f;

    public Font _font;
    private int _fontSize;
    private GUIStyle _labelStyle;
    private float _startPosition;
    private float _labelHeight;
    private float _labelWidth;

    private float scaleX;
    private float scaleY;
    /// <summary>
    /// Last seen screen size; starting at 0 makes the first Update compute the layout.
    /// </summary>
    private float resolutionX;
    private float resolutionY;

    private void Update() {
        CheckResolution();
    }

    private void OnGUI() {
        int row = 1;
        int column = 1;

        GUI.Label(new Rect(_offsetX, _offsetY, _labelWidth, _labelHeight), "Buttons:", _labelStyle);
        // Rows are placed at (offsetY + labelHeight) times the row number. At 1920 by 1080, row 1
        // is at y 148.5 and row 2 at 297, while the header sits at 13.5.
        GUI.Label(new Rect(_offsetX, (_offsetY + _labelHeight) * row++, _labelWidth, _labelHeight), "SW1 " + InputManager.Instance.Input.Button.SW1, _labelStyle);
        GUI.Label(new Rect(_offsetX, (_offsetY + _labelHeight) * row++, _labelWidth, _labelHeight), "SW2 " + InputManager.Instance.Input.Button.SW2, _labelStyle);
        GUI.Label(new Rect(_offsetX, (_offsetY + _labelHeight) * row++, _labelWidth, _labelHeight), "SW3 " + InputManager.Instance.Input.Button.SW3, _labelStyle);
        GUI.Label(new Rect(_offsetX, (_offsetY + _labelHeight) * row++, _labelWidth, _labelHeight), "SW4 " + InputManager.Instance.Input.Button.SW4, _labelStyle);
        GUI.Label(new Rect(_offsetX, (_offsetY + _labelHeight) * row++, _labelWidth, _labelHeight), "SW5 " + InputManager.Instance.Input.Button.SW5, _labelStyle);
        // No post-increment here, because the row counter is reset for the next column.
        GUI.Label(new Rect(_offsetX, (_offsetY + _labelHeight) * row, _labelWidth, _labelHeight), "SW6 " + InputManager.Instance.Input.Button.SW6, _labelStyle);

        row = 1;

        // The second column starts one label width plus the margin from the left, which is 704
        // pixels at 1920 by 1080.
        GUI.Label(new Rect(_offsetX + _labelWidth, _offsetY, _labelWidth, _labelHeight), "Analog:", _labelStyle);
        GUI.Label(new Rect(_offsetX + _labelWidth, (_offsetY + _labelHeight) * row++, _labelWidth, _labelHeight), "left rotater  " + InputManager.Instance.Input.Rotater.Left, _labelStyle);
        GUI.Label(new Rect(_offsetX + _labelWidth, (_offsetY + _labelHeight) * row++, _labelWidth, _labelHeight), "right rotater " + InputManager.Instance.Input.Rotater.Right, _labelStyle);
        GUI.Label(new Rect(_offsetX + _labelWidth, (_offsetY + _labelHeight) * row++, _labelWidth, _labelHeight), "left slider   " + InputManager.Instance.Input.Slider.Left, _labelStyle);
        GUI.Label(new Rect(_offsetX + _labelWidth, (_offsetY + _labelHeight) * row++, _labelWidth, _labelHeight), "right slider  " + InputManager.Instance.Input.Slider.Right, _labelStyle);
        // After the four analog rows, row is 5, so the pre-increment puts the input method on row
        // 6 and leaves a blank row. This label is two widths wide.
        GUI.Label(new Rect(_offsetX + _labelWidth, (_offsetY + _labelHeight) * (++row), (_labelWidth) * 2, _labelHeight), "Input Method: " + InputManager.Instance.InputName, _labelStyle);

        row = 1;
        column++;

        // The third column's x is (offsetX + labelWidth) times 2, which is 1408 pixels at 1920 by
        // 1080.
        GUI.Label(new Rect((_offsetX + _labelWidth) * column, _offsetY, _labelWidth, _labelHeight), "Accelerometer:", _labelStyle);
        GUI.Label(new Rect((_offsetX + _labelWidth) * column, (_offsetY + _labelHeight) * row++, _labelWidth, _labelHeight), "angleX " + InputManager.Instance.Input.Accelerometer.X, _labelStyle);
        GUI.Label(new Rect((_offsetX + _labelWidth) * column, (_offsetY + _labelHeight) * row++, _labelWidth, _labelHeight), "angleY " + InputManager.Instance.Input.Accelerometer.Y, _labelStyle);
        GUI.Label(new Rect((_offsetX + _labelWidth) * column, (_offsetY + _labelHeight) * row++, _labelWidth, _labelHeight), "angleZ " + InputManager.Instance.Input.Accelerometer.Z, _labelStyle);
    }
    
    void CheckResolution() {
        if(Screen.width != resolutionX || Screen.height != resolutionY) {
            resolutionX = Screen.width;
            resolutionY = Screen.height;

            // Scale factors relative to 1920 by 1080; at 1280 by 720 both are 2/3.
            scaleX = resolutionX/1920;
            scaleY = resolutionY/1080;

            CalculateSize();
        }
    }

    void CalculateSize() {
        _labelWidth = 640 * scaleX;
        _labelHeight = 135 * scaleY;

        _offsetX = 64 * scaleX;
        _offsetY = 13.5f * scaleY;

        // Font size is the label height minus 80 scaled pixels: 55 at 1080 lines, and (int)(90 -
        // 53.3) = 36 at 720.
        _fontSize = (int)(_labelHeight - 80*scaleY);

        // A new style is built on each resize, so the new font size takes effect.
        _labelStyle = new GUIStyle();
        _labelStyle.normal.textColor = Color.black;
        _labelStyle.font = _font;
        _labelStyle.fontSize = _fontSize;
    }

    private void OnApplicationQuit()
    {
        // Stops the board's polling thread when the application exits.
        InputManager.Instance.Shutdown();
    }
}
