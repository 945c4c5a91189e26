/// <summary>
/// Left and right potentiometer readings as integers, written by either controller.
/// </summary>
public struct RotaterStruct {

    public int Left {
        get; set;
    }

    public int Right {
        get; set;
    }
}
