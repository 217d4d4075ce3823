/*
 * Keeps one puzzle's saved progress (the finished links as cell ids, the play time and a
 * completion flag) in a JSON file in the cache location, named from the puzzle id. The constructor
 * reads that file when it exists. Save, SaveComplete and Reset each change the fields and then
 * rewrite the whole file through Serialize. Deserialize reads back the same three keys that
 * Serialize writes.
 */
using System.Collections.Generic;
using CoreFramework;
using CoreFramework.Json;

namespace LinkPix
{
    public sealed class PuzzleProgressData : ISerializable
    {
        /// <summary>
        /// The puzzle id fills the placeholder, so id "12" gives "puzzle_progress_12.json", one
        /// file per puzzle.
        /// </summary>
        private const string k_filePathFormat = "puzzle_progress_{0}.json";
        private const string k_keyLinks = "Links";
        private const string k_keyPlayTime = "PlayTime";
        private const string k_keyComplete = "Complete";

        public float m_playTime { get; private set; }
        public bool m_complete { get; private set; }
        public List<PuzzleProgressLinkData> m_links { get; private set; }
        /// <summary>
        /// True once one link is stored; a saved play time with no links does not count as
        /// progress.
        /// </summary>
        public bool m_hasProgress { get { return m_links.Count > 0; } }

        private string m_fileName;

        public PuzzleProgressData(string puzzleID)
        {
            m_links = new List<PuzzleProgressLinkData>();
            m_fileName = string.Format(k_filePathFormat, puzzleID);
            if (FileSystem.DoesFileExist(m_fileName, FileSystem.Location.Cache))
            {
                Deserialize(JsonWrapper.ParseJsonFile(m_fileName, FileSystem.Location.Cache));
            }
        }

        /// <summary>
        /// Sums the lengths of the stored links, e.g. links of 3 and 5 cells give 8.
        /// </summary>
        public int CountCompletedCells()
        {
            int count = 0;
            foreach (PuzzleProgressLinkData link in m_links)
            {
                count += link.m_cellIds.Count;
            }
            return count;
        }

        public void Save(List<List<CellController>> completedLinks, float playTime)
        {
            // A null list keeps the links saved before and only updates the play time before
            // writing.
            if (completedLinks != null)
            {
                m_links.Clear();
                foreach (List<CellController> cells in completedLinks)
                {
                    PuzzleProgressLinkData link = new PuzzleProgressLinkData();
                    foreach (CellController cell in cells)
                    {
                        // Only the cell's id is written, not the controller, so the file holds
                        // plain integers.
                        link.m_cellIds.Add(cell.m_id);
                    }
                    m_links.Add(link);
                }
            }
            m_playTime = playTime;
            Save();
        }

        public void SaveComplete()
        {
            m_complete = true;
            Save();
        }

        public void Reset()
        {
            m_links.Clear();
            m_playTime = 0f;
            m_complete = false;
            Save();
        }

        private void Save()
        {
            JsonFileUtils.SaveDataToJsonFile(m_fileName, Serialize(), FileSystem.Location.Cache, null);
        }

        public object Serialize()
        {
            return new JsonDictionary
            {
                { k_keyLinks, m_links.SerializeListOfSerializables() },
                { k_keyPlayTime, m_playTime },
                { k_keyComplete, m_complete }
            };
        }

        public void Deserialize(object data)
        {
            Dictionary<string, object> dictionary = JsonWrapper.AsDictionary(data);
            // Replaces the list object rather than filling the one made in the constructor.
            m_links = dictionary.GetValue(k_keyLinks).AsListOfSerializables<PuzzleProgressLinkData>();
            m_playTime = dictionary.GetValue(k_keyPlayTime).AsFloat();
            m_complete = dictionary.GetValue(k_keyComplete).AsBool();
        }
    }
}
