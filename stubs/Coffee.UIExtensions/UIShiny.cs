// Stand-in for the UIEffect package's UIShiny: a shine effect that can only be switched on and off.
using UnityEngine;

namespace Coffee.UIExtensions
{
    public class UIShiny : Behaviour
    {
    }
}
