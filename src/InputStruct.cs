using UnityEngine;

/// <summary>
/// struct that saves all the data about the input
/// </summary>
public struct InputStruct {

    /// <summary>
    /// saves the information about the button part of the user input
    /// </summary>
    public ButtonStruct Button;
    
    /// <summary>
    /// saves the information about the slider part of the user input
    /// </summary>
    public SliderStruct Slider;
    
    /// <summary>
    /// saves the information about the rotater part of the user input
    /// </summary>
    public RotaterStruct Rotater;
    
    /// <summary>
    /// saves the information about the accelerometer part of the user input
    /// </summary>
    public AccelerometerStruct Accelerometer;
}


/// <summary>
/// interface for the different input types (Ethernut Board and Keyboard)
/// </summary>
interface InputType {
    InputStruct UserInput {get;}
    string Name {get;}
}
