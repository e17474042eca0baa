/*
 * Serializable record for one country, holding four separate flag lists, one per flag question
 * type. Each random getter draws an index with Next(Count) from its own list, so it needs that
 * list to be non-empty. For the four flag question types, CountryContainer.GetRandomCountry only
 * returns countries whose matching list has entries.
 */
using System.Collections.Generic;

[System.Serializable]
public class Country
{
    public int Id;
    public string Name;
    public List<Flag> CountryFlags;
    public List<Flag> HistoricFlags;
    public List<Flag> ProvincialFlags;
    public List<Flag> MilitaryFlags;


    /// <summary>
    /// Lists are kept as the given references, not copied.
    /// </summary>
    public Country(int id, string name, List<Flag> countryFlags, List<Flag> historicFlags, List<Flag> provincialFlags, List<Flag> militaryFlags)
    {
        this.Id = id;
        this.Name = name;
        CountryFlags = countryFlags;
        HistoricFlags = historicFlags;
        ProvincialFlags = provincialFlags;
        MilitaryFlags = militaryFlags;
    }

    public Flag GetRandomCountryFlag()
    {
        return this.CountryFlags[GameManager.RandomGenerator.Next(this.CountryFlags.Count)];
    }

    public Flag GetRandomHistoricFlag()
    {
        return this.HistoricFlags[GameManager.RandomGenerator.Next(this.HistoricFlags.Count)];
    }

    public Flag GetRandomProvincialFlag()
    {
        return this.ProvincialFlags[GameManager.RandomGenerator.Next(this.ProvincialFlags.Count)];
    }

    public Flag GetRandomMilitaryFlag()
    {
        return this.MilitaryFlags[GameManager.RandomGenerator.Next(this.MilitaryFlags.Count)];
    }

}
