using System.Windows;

namespace PokemonPartyCaptureSv;

/// <summary>
/// An item of Item.xml: its name and the absolute uri of its icon.
/// </summary>
public class Item
{
    public Point Point { get; set; }
    public string Name { get; set; }
    public string Uri { get; set; }

    public Item(Point point, string name, string uri)
    {
        Point = point;
        Name = name;
        Uri = uri;
    }
}
