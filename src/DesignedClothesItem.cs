/*
 * Holds one player-made clothing design: its model, the materials and decorations used on it, and
 * four images, and converts it to and from a string-keyed dictionary. Serialize stores the model,
 * materials and decorations by name only, and Deserialize looks those names up again through the
 * shared AppModel managers, so models, materials and decorations must be loaded before a saved
 * design is read. The trait methods merge the model's, materials' and decorations' traits into one
 * list without repeats.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class DesignedClothesItem
{
    #region Instance Properties

    public String Name { get; set; }

    /// <summary>
    /// Set only by a constructor or by Deserialize; the dictionary constructor leaves it null when
    /// the data has no "guid" key.
    /// </summary>
    public String Guid { get; private set; }

    public Fashion.ClothesModel Model { get; set; }

    public GenericImage Preview { get; set; }

    public GenericImage Image { get; set; }

    public GenericImage PileImage { get; set; }

    public GenericImage SmallPreview { get; set; }

    public List<Fashion.ClothesDecoration> DecorationsUsed { get; set; }

    public List<Fashion.ClothesMaterial> MaterialsUsed { get; set; }

    #endregion

    #region Public Methods

    public DesignedClothesItem(String guid)
    {
        Guid = guid;
        MaterialsUsed = new List<Fashion.ClothesMaterial>();
        DecorationsUsed = new List<Fashion.ClothesDecoration>();
    }

    /// <summary>
    /// The lists are created before Deserialize because DeserializeUsedMaterialsAndDecorations
    /// appends to them rather than replacing them.
    /// </summary>
    public DesignedClothesItem(Dictionary<String, Object> data)
    {
        MaterialsUsed = new List<Fashion.ClothesMaterial>();
        DecorationsUsed = new List<Fashion.ClothesDecoration>();
        Deserialize(data);
    }

    /// <summary>
    /// Model and all four images must be set, since each is dereferenced here. Materials and
    /// decorations are written as lists of names, and the keys used here are the ones Deserialize
    /// looks for, including the capitalised "MaterialsUsed" and "DecorationsUsed".
    /// </summary>
    public Dictionary<String, Object> Serialize()
    {
        Dictionary<String, Object> data = new Dictionary<String, Object>();
        data.Add("name", Name);
        data.Add("guid", Guid);
        data.Add("modelName", Model.Name);
        data.Add("preview", Preview.Serialize());
        data.Add("image", Image.Serialize());
        data.Add("pileImage", PileImage.Serialize());
        data.Add("smallPreview", SmallPreview.Serialize());
        data.Add("MaterialsUsed", MaterialsUsed.Select(mat => (Object)mat.Name).ToList());
        data.Add("DecorationsUsed", DecorationsUsed.Select(dec => (Object)dec.Name).ToList());
        return data;
    }

    /// <summary>
    /// Every key is optional, and a missing key leaves that property as it was. Calling this again
    /// on the same object adds the used materials and decorations a second time, because the lists
    /// are not cleared.
    /// </summary>
    public void Deserialize(Dictionary<String, Object> data)
    {
        if (data.ContainsKey("name"))
        {
            Name = (String)data["name"];
        }
        if (data.ContainsKey("guid"))
        {
            Guid = (String)data["guid"];
        }
        if (data.ContainsKey("preview"))
        {
            Preview = new GenericImage((Dictionary<String, Object>)data["preview"]);
        }
        if (data.ContainsKey("image"))
        {
            Image = new GenericImage((Dictionary<String, Object>)data["image"]);
        }
        if (data.ContainsKey("pileImage"))
        {
            PileImage = new GenericImage((Dictionary<String, Object>)data["pileImage"]);
        }
        if (data.ContainsKey("smallPreview"))
        {
            SmallPreview = new GenericImage((Dictionary<String, Object>)data["smallPreview"]);
        }
        if (data.ContainsKey("modelName"))
        {
            // Single throws unless exactly one loaded model has the saved name, so loading fails
            // here if a model was renamed or two models share a name.
            Model = AppModel.Instance.ClothesModelManager.GetClothesModels(false).Single(clothesModel => clothesModel.Name == (String)data["modelName"]);
        }
        DeserializeUsedMaterialsAndDecorations(data);
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Names that no longer match a material or decoration are dropped, so a loaded design can list
    /// fewer items than were saved.
    /// </summary>
    private void DeserializeUsedMaterialsAndDecorations(Dictionary<String, Object> data)
    {
        if (data.ContainsKey("MaterialsUsed") == true)
        {
            Fashion.ClothesMaterialsManager materialsManager = AppModel.Instance.MaterialsManager;
            List<Object> matsSerialized = (List<Object>)data["MaterialsUsed"];
            foreach (Object matName in matsSerialized)
            {
                Fashion.ClothesMaterial mat = materialsManager.GetMaterialByName((String)matName);
                if (mat != null)
                    MaterialsUsed.Add(mat);
            }
        }
        if (data.ContainsKey("DecorationsUsed") == true)
        {
            Fashion.ClothesDecorationsManager decorationsManager = AppModel.Instance.DecorationsManager;
            List<Object> decorationsSerialized = (List<Object>)data["DecorationsUsed"];
            foreach (Object decName in decorationsSerialized)
            {
                // autocreate is false, so an unknown name gives null and is skipped.
                Fashion.ClothesDecoration dec = decorationsManager.GetDecorationByName((String)decName, false);
                if (dec != null)
                    DecorationsUsed.Add(dec);
            }
        }
    }

    #endregion

    #region Design Energy

    public List<Trait> GetDecorationsTraits()
    {
        List<Trait> decorationTraits = new List<Trait>();
        foreach (Fashion.ClothesDecoration decoration in DecorationsUsed)
        {
            decorationTraits.AddRange(decoration.GetTraits());
        }
        // Distinct removes repeats by Trait equality and keeps the order in which each trait first
        // appears.
        return decorationTraits.Distinct().ToList();
    }

    public List<Trait> GetMaterialsTraits()
    {
        List<Trait> materialsTraits = new List<Trait>();
        foreach (Fashion.ClothesMaterial material in MaterialsUsed)
        {
            materialsTraits.AddRange(material.GetTraits());
        }
        return materialsTraits.Distinct().ToList();
    }

    /// <summary>
    /// Model traits come first, then material traits, then decoration traits. For example, model
    /// [A], materials [B, C] and decorations [C, A] give [A, B, C]. Model must be set.
    /// </summary>
    public List<Trait> GetTraits()
    {
        List<Trait> allTraits = new List<Trait>();
        allTraits.AddRange(Model.GetModelTraits());
        allTraits.AddRange(GetMaterialsTraits());
        allTraits.AddRange(GetDecorationsTraits());

        return allTraits.Distinct().ToList();
    }

    #endregion
}
