/*
 * Keeps a sorted set of distinct ints and writes it as one string of comma-separated runs. A run
 * of consecutive values becomes "first-last" and a lone value stays a single number. Deserialize
 * replaces the whole set by expanding each run back into its values.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace CoreFramework.Json
{
	/// <summary>
	/// A set of ints serialized compactly as ranges, e.g. "0-3,7,9-10"
	/// </summary>
	public sealed class CompactListInt : ISerializable
	{
		private const char k_separator = ',';
		private const char k_rangeSeparator = '-';

		private readonly SortedSet<int> m_values = new SortedSet<int>();

		public int Count
		{
			get { return m_values.Count; }
		}

		public bool Contains(int value)
		{
			return m_values.Contains(value);
		}

		public void Add(int value)
		{
			m_values.Add(value);
		}

		public object Serialize()
		{
			StringBuilder builder = new StringBuilder();
			int rangeStart = 0;
			int previous = 0;
			bool inRange = false;
			// The set iterates in ascending order, so a run ends at the first gap: for
			// 0,1,2,3,7,9,10 the runs 0-3 and 7 are appended at their gaps and 9-10 after the
			// loop, giving "0-3,7,9-10".
			foreach (int value in m_values)
			{
				if (inRange && value == previous + 1)
				{
					previous = value;
					continue;
				}

				if (inRange)
				{
					AppendRange(builder, rangeStart, previous);
				}

				rangeStart = value;
				previous = value;
				inRange = true;
			}

			if (inRange)
			{
				AppendRange(builder, rangeStart, previous);
			}

			return builder.ToString();
		}

		public void Deserialize(object data)
		{
			m_values.Clear();
			string text = JsonWrapper.AsString(data);
			if (string.IsNullOrEmpty(text))
			{
				return;
			}

			foreach (string range in text.Split(k_separator))
			{
				// The search starts at index 1 so that a minus sign on the first number is not
				// taken as the range dash: "-3--1" splits at index 2 into -3 and -1.
				int separatorIndex = range.IndexOf(k_rangeSeparator, 1);
				int first = int.Parse(separatorIndex < 0 ? range : range.Substring(0, separatorIndex), CultureInfo.InvariantCulture);
				int last = separatorIndex < 0 ? first : int.Parse(range.Substring(separatorIndex + 1), CultureInfo.InvariantCulture);
				for (int value = first; value <= last; ++value)
				{
					m_values.Add(value);
				}
			}
		}

		private static void AppendRange(StringBuilder builder, int first, int last)
		{
			if (builder.Length > 0)
			{
				builder.Append(k_separator);
			}

			builder.Append(first.ToString(CultureInfo.InvariantCulture));
			if (last != first)
			{
				builder.Append(k_rangeSeparator).Append(last.ToString(CultureInfo.InvariantCulture));
			}
		}
	}
}
