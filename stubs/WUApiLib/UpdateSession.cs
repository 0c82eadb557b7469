// Stand-in for the Windows Update Agent's UpdateSession, a COM class that only Windows has. Its
// searcher reads the update history from the text file named by the environment variable
// WUAPI_HISTORY, one entry a line: the date, a tab, the title. With the variable unset the history
// is empty.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace WUApiLib
{
    public class UpdateSession
    {
        public IUpdateSearcher CreateUpdateSearcher()
        {
            return new UpdateSearcher();
        }
    }

    internal class UpdateSearcher : IUpdateSearcher
    {
        private readonly List<IUpdateHistoryEntry> entries;

        public UpdateSearcher()
        {
            string path = Environment.GetEnvironmentVariable("WUAPI_HISTORY");
            entries = (path == null ? new string[0] : File.ReadAllLines(path))
                .Where(line => line.Contains("\t"))
                .Select(line => line.Split(new[] { '\t' }, 2))
                .Select(fields => (IUpdateHistoryEntry)new UpdateHistoryEntry(DateTime.Parse(fields[0], CultureInfo.InvariantCulture), fields[1]))
                .ToList();
        }

        public bool Online { get; set; }

        public int GetTotalHistoryCount()
        {
            return entries.Count;
        }

        public IUpdateHistoryEntryCollection QueryHistory(int startIndex, int Count)
        {
            return new UpdateHistoryEntryCollection(entries.Skip(startIndex).Take(Count).ToList());
        }
    }

    internal class UpdateHistoryEntryCollection : IUpdateHistoryEntryCollection
    {
        private readonly List<IUpdateHistoryEntry> entries;

        public UpdateHistoryEntryCollection(List<IUpdateHistoryEntry> entries)
        {
            this.entries = entries;
        }

        public IUpdateHistoryEntry this[int index] => entries[index];

        public int Count => entries.Count;

        public IEnumerator GetEnumerator()
        {
            return entries.GetEnumerator();
        }
    }

    internal class UpdateHistoryEntry : IUpdateHistoryEntry
    {
        public UpdateHistoryEntry(DateTime date, string title)
        {
            Date = date;
            Title = title;
        }

        public DateTime Date { get; }

        public string Title { get; }
    }
}
