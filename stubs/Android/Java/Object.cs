// Stand-in for Java.Lang.Object, the base of the Java classes that Android hands to .NET.
namespace Java.Lang
{
    public class Object
    {
    }
}
