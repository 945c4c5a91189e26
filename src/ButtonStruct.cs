/*
 * Holds the six switch states by name and by index, plus an any-pressed flag.
 */
using System;

public struct ButtonStruct {
    public bool SW1 {
        get; set;
    }

    public bool SW2 {
        get; set;
    }

    public bool SW3 {
        get; set;
    }

    public bool SW4 {
        get; set;
    }

    public bool SW5 {
        get; set;
    }

    public bool SW6 {
        get; set;
    }

    public bool AnyKey {
        get; set;
    }

    /// <summary>
    /// Index 0 to 5 mirrors SW1 to SW6.
    /// </summary>
    public bool[] Array {
        get; set;
    }
}
