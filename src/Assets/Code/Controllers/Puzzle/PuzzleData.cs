/*
 * Holds one puzzle's metadata. Deserialize reads width, height, difficulty and image name from a
 * JSON dictionary, then derives the theme name and index by splitting m_id, so m_id must be
 * assigned before Deserialize runs. Load later creates the cell data for that id, and the static
 * helpers convert between a number and a "LinkPix_<n>" id.
 */
using CoreFramework;
using CoreFramework.Json;

namespace LinkPix
{
    public sealed class PuzzleData : IMetaDataSerializable
    {
        public const string k_Prefix = "LinkPix_";
        public const string k_NameFormat = k_Prefix + "{0}";

        private const string k_keyImageName = "name";
        private const string k_keyWidth = "width";
        private const string k_keyHeight = "height";
        private const string k_keyDifficulty = "difficulty";
        private const string k_keyPalette = "palette";
        private const string k_keyCells = "cells";

        public PuzzleCellData m_puzzleCellData;
        public string m_id { get; set; }
        public string m_index { get; private set; }
        public int m_difficulty { get; private set; }
        public int m_width { get; private set; }
        public int m_height { get; private set; }
        public string m_imageName { get; private set; }
        public string m_reference = string.Empty;
        public string m_themeName { get; private set; }

        /// <summary>
        /// Parses whatever follows the prefix as an int; for example, "LinkPix_12" gives 12.
        /// </summary>
        public static int GetPuzzleIndex(string puzzleID)
        {
            return JsonWrapper.AsInt(puzzleID.Substring(k_Prefix.Length));
        }

        /// <summary>
        /// For example, 12 gives "LinkPix_12".
        /// </summary>
        public static string GetPuzzleID(int puzzleIndex)
        {
            return string.Format(k_NameFormat, puzzleIndex);
        }

        public object Serialize()
        {
            return null;
        }

        public void Deserialize(object data)
        {
            var dict = JsonWrapper.AsDictionary(data);

            m_width = JsonWrapper.AsInt(JsonWrapper.GetValue(dict, k_keyWidth));
            m_height = JsonWrapper.AsInt(JsonWrapper.GetValue(dict, k_keyHeight));
            m_difficulty = JsonWrapper.AsInt(JsonWrapper.GetValue(dict, k_keyDifficulty));
            m_imageName = JsonWrapper.AsString(JsonWrapper.GetValue(dict, k_keyImageName));

            // For example, "LinkPix_Animals_3" gives theme "Animals" and index "3". The theme is
            // cut at the first underscore after the prefix, and an id without one makes Substring
            // throw because IndexOf returns -1.
            m_themeName = m_id.Replace(k_Prefix, string.Empty);
            m_themeName = m_themeName.Substring(0, m_themeName.IndexOf("_"));
            m_index = m_id.Replace(k_Prefix +m_themeName + "_", string.Empty);
        }

        public void Load()
        {
            m_puzzleCellData = new PuzzleCellData(m_id);
        }

        public void Unload()
        {
        }
    }
}
