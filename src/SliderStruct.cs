/// <summary>
/// Left and right slider readings as integers, written by either controller.
/// </summary>
public struct SliderStruct {

    public int Left {
        get; set;
    }

    public int Right {
        get; set;
    }
}
