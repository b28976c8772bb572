/*
 * Wraps a single decoration name string, stored as given by the constructor and reassignable
 * afterwards.
 */
namespace Fashion
{
    public class ClothesDecorationCategory
    {
        public ClothesDecorationCategory(string name)
        {
            Name = name;
        }

        public string Name
        {
            get;
            set;
        }
    }
}
