/*
 * Declares an empty internal class named Marissa with no members.
 */
using UnityEngine;

namespace Assets.Scripts.SpineTest
{
    class Marissa
    {
        
    }
}
