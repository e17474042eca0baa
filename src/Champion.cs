/*
 * Serializable record for one champion, filled by ChampionContainer from parsed JSON and handed
 * out by its random picker.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

[System.Serializable]
public class Champion
{
    public int Id;
    public string Name;
    public string Title;
    public List<string> Tipps;
    public string ImageFileName;
    public Spell PassiveSpell;
    public List<Spell> Spells;
    public List<string> Tags;
    public List<string> Friends;
    public List<string> Rivals;
    public string ReleaseDate;

    /// <summary>
    /// Parameters run in the reverse order of the fields. The lists are stored as given, so later
    /// changes to a passed list show through this champion.
    /// </summary>
    public Champion(int id, string releaseDate, List<string> rivals, List<string> friends, List<string> tags, List<Spell> spells, Spell passiveSpell, string imageFileName, List<string> tipps, string title, string name)
    {
        this.ReleaseDate = releaseDate;
        this.Rivals = rivals;
        this.Friends = friends;
        this.Tags = tags;
        this.Spells = spells;
        this.PassiveSpell = passiveSpell;
        this.ImageFileName = imageFileName;
        this.Tipps = tipps;
        this.Title = title;
        this.Name = name;
        this.Id = id;
    }
}
