//---------------------------------------------------------------------
//  使用例：
//  Word文書ファイルをSBTif文書に変換して保存する
//  dotnet run --project example -- input.docx output.xml
//---------------------------------------------------------------------

namespace Example
{
    public class Program
    {
        public static void Main(string[] args)
        {
            // Disposing through the using block releases the converter even if conversion or
            // saving throws.
            using (OpenXMLConverter.ISbtifMaker maker = new OpenXMLConverter.OpenXMLConverter())
            {
                // Conversion must run before SaveAs; args[0] is the Word file to read and args[1]
                // the output path.
                maker.ConvertToSBF(args[0]);
                maker.SaveAs(args[1]);
            }
        }
    }
}
