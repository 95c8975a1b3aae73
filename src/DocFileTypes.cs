/*
 * Four document file kinds, each pinned to an explicit integer from zero to three.
 */
namespace OpenXMLConverter
{
    public enum DocFileTypes
    {
        Docx = 0,
        Docm = 1,
        Dotx = 2,
        Dotm = 3        
    }
}
