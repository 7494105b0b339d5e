/*
 * Deck calls: Open first, then Info and Extract answer in JSON text.
 */
namespace PptExtract
{
    public interface IOper
    {
        int Open(string filePath);
        string Info();
        string Extract(int slideNo, string dstDir);
        int Close();
    }
}
