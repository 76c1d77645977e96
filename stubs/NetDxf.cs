// Stand-in for the netDxf library, which no package registry here serves. Only what Chief calls:
// Load reads the file's group-code/value pairs and fails on a file that is not DXF.
using System;
using System.Collections.Generic;
using System.IO;

namespace netDxf
{
	public class DxfDocument
	{
		private List<KeyValuePair<int, string>> pairs = new List<KeyValuePair<int, string>>();

		public void Load(string file)
		{
			string[] lines = File.ReadAllLines(file);
			List<KeyValuePair<int, string>> read = new List<KeyValuePair<int, string>>();
			for (int i = 0; i + 1 < lines.Length; i += 2)
			{
				int code;
				if (!int.TryParse(lines[i].Trim(), out code))
					throw new FormatException("Строка " + (i + 1) + ": ожидается код группы DXF");
				read.Add(new KeyValuePair<int, string>(code, lines[i + 1].Trim()));
			}
			if (read.Count == 0 || read[0].Key != 0 || read[0].Value != "SECTION"
				|| read[read.Count - 1].Key != 0 || read[read.Count - 1].Value != "EOF")
				throw new FormatException("Файл не является документом DXF");
			pairs = read;
		}
	}
}
