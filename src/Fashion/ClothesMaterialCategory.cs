/*
 * Holds one material category name, set by the constructor and reassignable later.
 */
namespace Fashion
{
    public class ClothesMaterialCategory
    {
        public ClothesMaterialCategory(string name)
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
