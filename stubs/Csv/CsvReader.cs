// Stand-in for the NuGet package "Csv" (not served here): the members that the 002 program calls,
// reading through the served CsvHelper package.
using System.Collections.Generic;
using System.IO;

namespace Csv
{
    public interface ICsvLine
    {
        /// <summary>The field under that header; an unknown header throws.</summary>
        string this[string name] { get; }
    }

    public static class CsvReader
    {
        /// <summary>Reads the stream as CSV whose first row holds the headers, one line per row.</summary>
        public static IEnumerable<ICsvLine> ReadFromStream(Stream stream)
        {
            using (var reader = new StreamReader(stream))
            using (var csv = CsvHelper.CsvReader.Create(reader, null, false))
            {
                var headers = new Dictionary<string, int>();
                foreach (var header in csv.Headers)
                {
                    headers[header] = headers.Count;
                }
                while (csv.Read())
                {
                    var fields = new string[headers.Count];
                    for (int i = 0; i < fields.Length; i++)
                    {
                        fields[i] = csv.GetString(i);
                    }
                    yield return new CsvLine(headers, fields);
                }
            }
        }

        private sealed class CsvLine : ICsvLine
        {
            private readonly Dictionary<string, int> _headers;
            private readonly string[] _fields;

            public CsvLine(Dictionary<string, int> headers, string[] fields)
            {
                _headers = headers;
                _fields = fields;
            }

            public string this[string name] => _fields[_headers[name]];
        }
    }
}
