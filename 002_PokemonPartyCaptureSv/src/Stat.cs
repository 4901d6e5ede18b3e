namespace PokemonPartyCaptureSv;

/// <summary>
/// One of H, A, B, C, D, S and its value.
/// </summary>
public class Stat
{
    public string Name { get; set; }
    public int Value { get; set; }

    public Stat(string name, int value)
    {
        Name = name;
        Value = value;
    }
}
