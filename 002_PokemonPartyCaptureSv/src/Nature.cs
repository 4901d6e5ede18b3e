using System.Collections.Generic;

namespace PokemonPartyCaptureSv;

public class Nature
{
    public string Text { get; set; } = "";
    /// <summary>
    /// Multipliers of H, A, B, C, D, S.
    /// </summary>
    public List<double> Stats { get; set; } = new List<double>();
}
