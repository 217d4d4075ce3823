using System.Collections.Generic;
using CoreFramework.Json;
using UnityEngine;

namespace LinkPix
{
	/// <summary>The cells of one puzzle (row by row from the top), coloured from the puzzle's palette; read from its metadata file (Resources/Metadata/Puzzles/<puzzle id>.json).</summary>
	public sealed class PuzzleCellData
	{
		private const string k_puzzlePathFormat = "Metadata/Puzzles/{0}";
		private const string k_keyPalette = "palette";
		private const string k_keyCells = "cells";

		public List<CellData> m_cellData { get; private set; }

		public PuzzleCellData(string puzzleID)
		{
			TextAsset puzzleFile = Resources.Load<TextAsset>(string.Format(k_puzzlePathFormat, puzzleID));
			Dictionary<string, object> puzzle = JsonWrapper.ParseJsonFromTextAsset(puzzleFile).AsDictionary();

			List<Color> palette = new List<Color>();
			foreach (object colourHex in puzzle.GetValue(k_keyPalette).AsList<object>())
			{
				Color colour;
				ColorUtility.TryParseHtmlString(colourHex.AsString(), out colour);
				palette.Add(colour);
			}

			m_cellData = puzzle.GetValue(k_keyCells).AsListOfSerializables<CellData>();
			foreach (CellData cell in m_cellData)
			{
				cell.SetColour(palette[cell.m_paletteIndex]);
			}
		}
	}
}
