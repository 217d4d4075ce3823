// Stand-in for Unity's UnityEngine.Networking.DownloadHandler (engine not available here): the downloaded body.
using System.Text;

namespace UnityEngine.Networking
{
	public class DownloadHandler
	{
		internal byte[] m_data;

		public byte[] data
		{
			get { return m_data; }
		}

		public string text
		{
			get
			{
				if (m_data == null)
				{
					return null;
				}
				int skip = m_data.Length >= 3 && m_data[0] == 0xEF && m_data[1] == 0xBB && m_data[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(m_data, skip, m_data.Length - skip);
			}
		}
	}
}
