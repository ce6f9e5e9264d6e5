/*
 * Holds one resource amount, a type out of food, materials or gold with an integer count, and
 * Clone makes an independent copy.
 */
using System;

namespace GartaLin
{
    public class Resource
    {
        public enum eType
        {
            FOOD,
            MATERIALS,
            GOLD
        }
        public eType Type;
        public int Count;

        public Resource(eType type, int count)
        {
            Type = type;
            Count = count;
        }
        
        public Resource Clone()
        {
            return new Resource(Type, Count);
        }
    }
}
