/// <summary>
/// Names three initial values for a CRC: one zero and two nonzero.
/// </summary>
public enum InitialCrcValue
{
    Zeros = 0,
    NonZero1 = 65535,
    NonZero2 = 7439
}
