// Stand-in for UnityEngine.Scripting.PreserveAttribute (Unity engine host): keeps code from being
// stripped; here it gives the namespace that the performer settings import.
using System;

namespace UnityEngine.Scripting
{
    public class PreserveAttribute : Attribute
    {
    }
}
