/*
 * Stores one finished link as a plain JSON list of its cells' ids, in the order they were added.
 * Deserialize replaces the list rather than appending to it.
 */
using System.Collections.Generic;
using CoreFramework.Json;

namespace LinkPix
{
    public sealed class PuzzleProgressLinkData : ISerializable
    {
        public List<int> m_cellIds = new List<int>();

        public object Serialize()
        {
            return JsonWrapper.SerializeListOfTypes(m_cellIds);
        }

        public void Deserialize(object data)
        {
            m_cellIds = JsonWrapper.AsList<int>(data);
        }
    }
}
