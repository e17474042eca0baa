/*
 * A serializable record of a spell's name, description and image file name. The constructor takes
 * them in the order image, description, name.
 */
using System;

[Serializable]
public class Spell
{
    public string Name;
    public string Description;
    public string ImageFileName;
    public Spell(string imageFileName, string description, string name)
    {
        ImageFileName = imageFileName;
        Description = description;
        Name = name;
    }
}
