/*
 * Models pieces of clothing: a category and a type carry a name, and a type also holds a
 * silhouette image and offset values, while each model keeps an ordered list of image layers and
 * the traits from its base element. A model is built either from a name or from a dictionary
 * passed to Deserialize. Callers read layers, traits and a type's models through read-only views.
 * Dispose releases the cached textures of every layer and of ThumbnailImage.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace Fashion {
public class ClothesModelCategory {
  public ClothesModelCategory(string name) {
    Name = name;
  }

  public string Name {
    get; set;
  }
}

public class ClothesModelType {
  protected List<ClothesModel> models;

  public ClothesModelType(string name) {
    Name = name;
    models = new List<ClothesModel>();
  }

  public string Name {
    get; set;
  }

  public GenericImage SilhouetteImage {
    get; set;
  }

  public double OffsetX {
    get; set;
  }

  public double OffsetY {
    get; set;
  }

  public double OffsetWidth {
    get; set;
  }

  public double OffsetHeight {
    get; set;
  }

  public double OffsetScale {
    get; set;
  }

  /// <summary>
  /// The wrapper reads the live list, so later additions show through, but callers cannot add or
  /// remove models.
  /// </summary>
  public ReadOnlyCollection<ClothesModel> GetClothesModels() {
    return models.AsReadOnly();
  }
}

public class ClothesModel : ClothesElement, IDisposable {
  public List<GenericImage> layers = new List<GenericImage>();

  public ClothesModel(string name)
    : base(name) { }

  /// <summary>
  /// This constructor takes no name; all state comes from Deserialize.
  /// </summary>
  public ClothesModel(Dictionary<string, System.Object> data) {
    Deserialize(data);
  }

  public ClothesModelType ModelType {
    get; set;
  }

  public ClothesModelGroup Group {
    get; set;
  }

  public ClothesModelCategory Category {
    get; set;
  }

  public GenericImage ThumbnailImage {
    get; set;
  }

  public GenericImage LargeThumbnailImage {
    get; set;
  }

  public void Dispose() {
    foreach (GenericImage image in layers) {
      image.DestroyCachedTexture(false);
    }
    // Only the thumbnail is null-checked; the layer entries are used as they are.
    if (ThumbnailImage != null) {
      ThumbnailImage.DestroyCachedTexture(false);
    }
  }

  /// <summary>
  /// Get layers images for this model ordered by Z layer.
  /// </summary>
  public ReadOnlyCollection<GenericImage> GetLayersImages() {
    // The order is the order of AddLayer calls, so layers must be added in Z order.
    return layers.AsReadOnly();
  }

  public void AddLayer(GenericImage layer) {
    layers.Add(layer);
  }

  public ReadOnlyCollection<Trait> GetModelTraits() {
    return traits.AsReadOnly();
  }

  /// <summary>
  /// Obtain primary trait if it exists, else return null.
  /// </summary>
  /// <returns>primary trait.</returns>
  public Trait GetPrimaryTrait() {
    // If several traits are marked primary, the first one in list order wins.
    foreach (Trait trait in traits) {
      if (trait.Primary) {
        return trait;
      }
    }
    return null;
  }

  public bool HasTrait(Trait trait) {
    foreach (Trait t in traits) {
      // Traits match by Name rather than by reference, so a different object with the same name
      // counts as present, and a null argument throws.
      if (t.Name == trait.Name) {
        return true;
      }
    }
    return false;
  }
}
}
