// Stand-in for the Facebook SDK's namespace (Facebook.Unity), which a script names but never calls.
namespace Facebook.Unity
{
    public static class FB { }
}
