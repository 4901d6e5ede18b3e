namespace PokemonPartyCaptureSv;

/// <summary>
/// A move as waza.csv holds it, and how often it is used (Rate).
/// </summary>
public class Move
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string Type { get; set; }
    /// <summary>
    /// 物理, 特殊 or 変化.
    /// </summary>
    public string Category { get; set; }
    /// <summary>
    /// A number, or "-".
    /// </summary>
    public string Power { get; set; }
    public string Accuracy { get; set; }
    public string Pp { get; set; }
    /// <summary>
    /// 直○ for a contact move, 直× otherwise.
    /// </summary>
    public string Makes { get; set; }
    public string Affected { get; set; }
    public string Target { get; set; }
    public string Text { get; set; }
    public double Rate { get; set; }

    public Move()
    {
    }

    public Move(Move m)
    {
        Id = m.Id;
        Name = m.Name;
        Type = m.Type;
        Category = m.Category;
        Power = m.Power;
        Accuracy = m.Accuracy;
        Pp = m.Pp;
        Makes = m.Makes;
        Affected = m.Affected;
        Target = m.Target;
        Text = m.Text;
        Rate = m.Rate;
    }

    public override string ToString()
    {
        return Name;
    }
}
