/*
 * An internal contract with one call, Show, taking a title, an output file name and a size.
 */
namespace Kakera
{
    internal interface IPicker
    {
        void Show(string title, string outputFileName, int maxSize);
    }
}
