/// <summary>
/// Integer X, Y and Z accelerometer readings, signed when filled by the board.
/// </summary>
public struct AccelerometerStruct {

    public int X {
        get; set;
    }

    public int Y {
        get; set;
    }

    public int Z {
        get; set;
    }
}
