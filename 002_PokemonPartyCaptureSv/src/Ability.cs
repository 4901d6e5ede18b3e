namespace PokemonPartyCaptureSv;

public class Ability
{
    /// <summary>
    /// A plain decimal number, as abilities.csv holds it.
    /// </summary>
    public string Id { get; set; } = "";
    public string Name { get; set; } = "";
    public string Text { get; set; } = "";

    public Ability()
    {
    }

    public Ability(Ability a)
    {
        Id = a.Id;
        Name = a.Name;
        Text = a.Text;
    }

    public override string ToString()
    {
        return Name;
    }
}
