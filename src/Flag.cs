/// <summary>
/// Holds one flag's name and image file; Id is its index within its list.
/// </summary>
[System.Serializable]
public class Flag
{
    public int   Id;
    public string Name;
    public string ImageFileName;

    public Flag(int id, string name, string imageFileName)
    {
        this.Id = id;
        this.Name = name;
        this.ImageFileName = imageFileName;
    }
}
