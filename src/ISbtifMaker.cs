/*
 * Declares a disposable converter contract: convert from a file, query Converted, clear, save to a
 * file, and get or set named string values.
 */
using System;

namespace OpenXMLConverter
{
    public interface ISbtifMaker : IDisposable
    {
        void ConvertToSBF(string filename);
        bool Converted();
        void Clear();
        void SaveAs(string filename);
        void SetInfo(string name, string value);
        string GetInfo(string name);
    }
}
