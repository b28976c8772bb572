/*
 * Defines a decoration, a clothes element that adds full and thumbnail images, production and
 * sales figures, a colour and a category. It is built either by name, using the base constructor's
 * locked and inactive defaults, or from saved data, where the protected base constructor leaves
 * every value to Deserialize.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Fashion
{
    public class ClothesDecoration : ClothesElement
    {
        #region Instance Properties

        protected List<GenericImage> layers = new List<GenericImage>();

        public GenericImage Image { get; set; }
        public GenericImage PreviewImage { get; set; }

        public int ProductionCost { get; set; }
        public int ProductionTime { get; set; }
        public int SalesPrice { get; set; }
        public int SalesTime { get; set; }

        public Color ColorDecoration { get; set; }

        public ClothesDecorationCategory Category { get; set; }

        #endregion
        #region Instance Methods
        public ClothesDecoration(string name)
            : base(name)
        {
        }

        public ClothesDecoration(Dictionary<string, System.Object> data)
        {
            Deserialize(data);
        }

        #endregion
    }
}
