/*
 * Scene component holding a name and a list of items.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Survival
{
    public class Container : MonoBehaviour
    {
        public string name;
        public List<ITEM> items;
    }
}
