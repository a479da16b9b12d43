// Stand-in for Qarth's UI widgets (Qarth is not available here): paged list view, gradient holder, particle recycler.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Qarth
{
    public abstract class IUListItemView : MonoBehaviour
    {
    }

    public class UGridListView : MonoBehaviour
    {
        // Set by the host: each cell root is a copy of this object.
        public GameObject itemTemplate;

        private readonly List<Transform> m_Cells = new List<Transform>();
        private Action<Transform, int> m_CellRenderer;
        private int m_CurrentIndex;

        public void SetCellRenderer(Action<Transform, int> renderer)
        {
            m_CellRenderer = renderer;
        }

        // One cell root per index, made from the template under this object; the renderer runs for each.
        public void SetDataCount(int count)
        {
            while (m_Cells.Count > count)
            {
                Transform last = m_Cells[m_Cells.Count - 1];
                m_Cells.RemoveAt(m_Cells.Count - 1);
                if (last != null)
                {
                    Destroy(last.gameObject);
                }
            }
            while (m_Cells.Count < count)
            {
                GameObject cell = Instantiate(itemTemplate, transform);
                cell.name = itemTemplate.name + m_Cells.Count;
                cell.SetActive(true);
                m_Cells.Add(cell.transform);
            }
            m_CurrentIndex = count == 0 ? 0 : Mathf.Clamp(m_CurrentIndex, 0, count - 1);
            if (m_CellRenderer != null)
            {
                for (int i = 0; i < m_Cells.Count; i++)
                {
                    m_CellRenderer(m_Cells[i], i);
                }
            }
        }

        public Transform GetCellRootByIndex(int index)
        {
            if (index < 0 || index >= m_Cells.Count)
            {
                return null;
            }
            return m_Cells[index];
        }

        public void MoveByIndex(int index)
        {
            m_CurrentIndex = m_Cells.Count == 0 ? index : Mathf.Clamp(index, 0, m_Cells.Count - 1);
        }
    }

    public class UGridListViewModel1 : MonoBehaviour
    {
        // Jumps without animation; here moving is only the current index anyway.
        public void FastMoveToIndex(int index)
        {
            GetComponent<UGridListView>().MoveByIndex(index);
        }
    }

    public class Gradient : MonoBehaviour
    {
        public Color topColor = Color.white;
        public Color bottomColor = Color.black;
    }

    public class ParticleCtrller : MonoBehaviour
    {
        private bool m_HasPlayed;

        private void OnEnable()
        {
            m_HasPlayed = false;
        }

        // Once the particle systems here and below have played and none is alive, the pooled object goes back.
        private void Update()
        {
            var systems = GetComponentsInChildren<ParticleSystem>();
            bool alive = false;
            foreach (var ps in systems)
            {
                if (ps.isPlaying)
                {
                    alive = true;
                    break;
                }
            }
            if (alive)
            {
                m_HasPlayed = true;
            }
            else if (m_HasPlayed)
            {
                m_HasPlayed = false;
                GameObjectPoolMgr.S.Recycle(gameObject);
            }
        }
    }
}
