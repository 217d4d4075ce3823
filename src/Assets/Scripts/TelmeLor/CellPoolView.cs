/*
 * A component that holds a pool size and a cell prefab set in the Inspector, with no behaviour of
 * its own.
 */
using UnityEngine;

namespace TelmeLor
{
    public class CellPoolView : MonoBehaviour
    {

        [SerializeField] public int m_poolSize;
        [SerializeField] public GameObject m_cellPrefab;

    }
}
