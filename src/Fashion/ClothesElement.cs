/*
 * Base for clothes items, holding a name, a file name, a purchase cost, active and unlocked flags
 * with an unlock time, an optional package and a list of traits. Serialize and Deserialize save
 * and restore the name, flags, unlock time and cost through a string-keyed dictionary; the traits,
 * file name and package are not saved.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;

namespace Fashion
{
    public abstract class ClothesElement
    {
        #region Instance Properties
        protected List<Trait> traits = new List<Trait>();

        public string Name { get; set; }

        public string FileName { get; set; }
        
        public int PurchaseCost { get; set; }

        public bool Active { get; set; }

        public bool Unlocked { get; set; }

        // if it's a premium item, set a package reference
        public Package Package { get; set; }

        // if a design is unlocked, we need a way to represent that time
        public System.DateTime UnlockedTime { get; set; }
        #endregion

        #region Instance Methods
        /// <summary>
        /// A named element starts inactive and locked, with UnlockedTime at DateTime.MinValue,
        /// which Unlock treats as not yet stamped.
        /// </summary>
        public ClothesElement(string name)
        {
            Name = name;
            Active = false;
            Unlocked = false;
            UnlockedTime = System.DateTime.MinValue;
        }

        protected ClothesElement() 
        { 
        }

        public Dictionary<String, System.Object> Serialize()
        {
            Dictionary<String, System.Object> data = new Dictionary<string, object>();
            data.Add("Name", Name);
            data.Add("Active", Active);
            data.Add("Unlocked", Unlocked);
            // Written and read back in the invariant culture, so a save reads the same whatever the
            // device's locale.
            data.Add("UnlockedTime", UnlockedTime.ToString(System.Globalization.CultureInfo.InvariantCulture));
            data.Add("PurchaseCost", PurchaseCost);
            return data;
        }

        /// <summary>
        /// "Name", "Active" and "Unlocked" are required, and a missing one throws. Package must be
        /// set beforehand for the premium branch: with no saved cost, a premium package makes the
        /// item free, and a purchased package also activates it.
        /// </summary>
        public void Deserialize(Dictionary<String, System.Object> data)
        {
            Name = (string)data["Name"];
            Active = (bool)data["Active"];
            Unlocked = (bool)data["Unlocked"];

            if (data.ContainsKey("UnlockedTime")) 
            {
                UnlockedTime = System.DateTime.Parse((string)data["UnlockedTime"], System.Globalization.CultureInfo.InvariantCulture);
            }

            if (data.ContainsKey("PurchaseCost")) 
            {
                PurchaseCost = (int)data["PurchaseCost"];
            }
            else if (Package != null && Package.IsPremium) 
            {
                PurchaseCost = 0;

                if (Package.IsPurchased)
                {
                    Active = true;
                }
            }
        }

        public ReadOnlyCollection<Trait> GetTraits()
        {
            return traits.AsReadOnly();
        }

        public void AddTrait(Trait trait)
        {
            traits.Add(trait);
        }

        /// <summary>
        /// The time is stamped only when asked and only the first time, so a later unlock keeps the
        /// original time.
        /// </summary>
        public void Unlock(bool updateUnlockedTime = false)
        { 
            if (updateUnlockedTime && UnlockedTime == DateTime.MinValue)
            {
                UnlockedTime = DateTime.Now;                
            }
            Unlocked = true;
        }

        public void UnlockAndActivate(bool updateUnlockedTime = false)
        {
            Unlock(updateUnlockedTime);
            Active = true;
        }

        /// <summary>
        /// PurchaseCost is an int, so any cost of 1 or more counts as priced and 0 or less does
        /// not.
        /// </summary>
        public bool IsPriced()
        {
            return PurchaseCost > 0.005f;
        }
        #endregion
    }
}
