// Stand-in for the SQLiteNetExtensions library: its extension-method namespace. The project
// imports the namespace but calls none of its methods, so it holds nothing public.
namespace SQLiteNetExtensions.Extensions
{
    internal static class ReadOperations
    {
    }
}
