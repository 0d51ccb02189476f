/*
 * Keeps the settings in memory, loaded once by the constructor. Each assignment rewrites the whole
 * file, so a new instance reads every value set before it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Callalin.Configuration {
	// Settings kept as "key=value" lines in a file of the user's application-data folder, saved at each change.
	public class Configuration {
		readonly string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MGraphDisplay", "settings.txt");
		readonly Dictionary<string, string> values = new Dictionary<string, string>();

		public Configuration() {
			if(!File.Exists(path)) return;
			foreach(string line in File.ReadAllLines(path)) {
				int equals = line.IndexOf('=');
				// Splits at the first '=' only, so a value may hold '=': "mx=/a=b" gives key "mx"
				// and value "/a=b".
				values[line.Substring(0, equals)] = line.Substring(equals + 1);
			}
		}

		public string this[string Key] {
			get { return values.ContainsKey(Key) ? values[Key] : ""; }
			set {
				values[Key] = value;
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				File.WriteAllLines(path, values.Select((KeyValuePair<string, string> v) => v.Key + "=" + v.Value));
			}
		}
	}
}
