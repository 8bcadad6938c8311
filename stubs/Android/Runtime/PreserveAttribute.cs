// Stand-in for Android.Runtime.PreserveAttribute, which keeps a member from the linker; here there
// is no linker.
using System;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
    }
}
