/*
 * Declares an empty abstract class with no members, in the Fashion namespace.
 */
using UnityEngine;

namespace Fashion
{
    public abstract class ClothesElementsManager
    {

    }
}
