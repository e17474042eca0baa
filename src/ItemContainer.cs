/*
 * Loads the item catalog for the selected language from either bundled resources or a cached
 * external JSON file, choosing by comparing version numbers kept in player prefs. Load resets
 * Items, picks the source and sets GameManager.RunningGoodItemData to say whether the loaded data
 * meets the target version. Both sources feed the same parser, which also publishes the data's
 * version to GameManager. GetRandomItem then draws from the loaded list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using UnityEngine;

[Serializable]
public class Item
{
    public int Id;
    public string Name;
    public string Description;
    public string ImageFileName;
    public string Price;

    public Item(int id, string name, string description, string imageFileName, string price)
    {
        Id = id;
        Name = name;
        Description = description;
        ImageFileName = imageFileName;
        Price = price;
    }
}

public class ItemContainer
{
    /// <summary>
    /// Version of the bundled item data; it also serves as the target when no TargetItemsVersion
    /// preference is stored.
    /// </summary>
    private const int LocalItemsVersion = 7211;

    public List<Item> Items;

    /// <summary>
    /// Example: a target of 7300 is above 7211, so the external version is checked. A value of 7300
    /// or more loads the cached file and marks the data good; anything less, or no stored value,
    /// falls back to bundled data and marks it not good. With no target stored, the target equals
    /// 7211, so bundled data is used and marked good.
    /// </summary>
    public void Load()
    {
        Items = new List<Item>();

        string selectedLanguage = PlayerPrefsManager.GetString(PlayerPrefsManager.PlayerPrefsKey.Language);

        int targetVersion = LocalItemsVersion;
        if (PlayerPrefsManager.HasKey(PlayerPrefsManager.PlayerPrefsKey.TargetItemsVersion))
        {
            targetVersion = PlayerPrefsManager.GetInt(PlayerPrefsManager.PlayerPrefsKey.TargetItemsVersion);
        }

        if (LocalItemsVersion >= targetVersion)
        {
            LoadLocalAssets(selectedLanguage);
            GameManager.RunningGoodItemData = true;
        }
        else
        {
            if (PlayerPrefsManager.HasKey(PlayerPrefsManager.PlayerPrefsKey.ExternalItemsVersion))
            {
                int externalItemDataVersion = PlayerPrefsManager.GetInt(PlayerPrefsManager.PlayerPrefsKey.ExternalItemsVersion);

                if (externalItemDataVersion >= targetVersion)
                {
                    LoadExternalAssets(selectedLanguage);
                    GameManager.RunningGoodItemData = true;
                    return;
                }
            }

            //if we dont have cached remote assets at least use local ones to ensure that the app does start
            LoadLocalAssets(selectedLanguage);
            GameManager.RunningGoodItemData = false;
        }
    }

    /// <summary>
    /// A missing resource leaves Items empty without error, and the caller still sets the flag.
    /// </summary>
    private void LoadLocalAssets(string selectedLanguage)
    {
        TextAsset textFile = Resources.Load("itemdata_" + selectedLanguage) as TextAsset;

        if (textFile != null)
        {
            JSONNode jsonNode = JSON.Parse(textFile.text);
            LoadItemDataFromJsonNode(jsonNode);
        }
    }

    private void LoadExternalAssets(string selectedLanguage)
    {
        string expectedFilePath = Application.persistentDataPath + "/itemdata/itemdata_" + selectedLanguage + ".json";

        if (File.Exists(expectedFilePath))
        {
            string jsonString = File.ReadAllText(expectedFilePath);
            JSONNode jsonNode = JSON.Parse(jsonString);

            LoadItemDataFromJsonNode(jsonNode);
        }
    }

    /// <summary>
    /// Each item's Id is its index in the items array; the JSON keys name, plaintext, image and
    /// cost fill Name, Description, ImageFileName and Price. Items are appended, which is why Load
    /// creates a fresh list first.
    /// </summary>
    private void LoadItemDataFromJsonNode(JSONNode JsonNode)
    {
        JSONNode version = JsonNode["version"];

        GameManager.RunningItemDataVersion = version;

        for (int i = 0; i < JsonNode["items"].Count; i++)
        {
            string name = JsonNode["items"][i]["name"];
            string description = JsonNode["items"][i]["plaintext"];
            string image = JsonNode["items"][i]["image"];
            string price = JsonNode["items"][i]["cost"];

            Items.Add(new Item(i, name, description, image, price));
        }
    }

    /// <summary>
    /// Picks uniformly from Items and requires at least one item.
    /// </summary>
    public Item GetRandomItem()
    {
        return Items[GameManager.RandomGenerator.Next(Items.Count)];
    }
}
