// Stand-in for the EZObjectPools plug-in: a pool of copies of a template object, made once; with
// AutoResize, an empty pool makes one more copy.
using System.Collections.Generic;
using UnityEngine;

namespace EZObjectPools
{
    public class EZObjectPool : MonoBehaviour
    {
        public GameObject Template;
        public int PoolSize;
        public bool AutoResize;

        private readonly List<GameObject> objects = new List<GameObject>();

        // The copies are children of the pool, inactive until handed out.
        private void Awake()
        {
            for (int i = 0; i < PoolSize; i++) MakeCopy();
        }

        private GameObject MakeCopy()
        {
            GameObject copy = Instantiate(Template);
            copy.name = Template.name;
            copy.SetActive(false);
            copy.transform.SetParent(transform);
            objects.Add(copy);
            return copy;
        }

        public bool TryGetNextObject(Vector3 position, Quaternion rotation, out GameObject obj)
        {
            obj = objects.Find(candidate => !candidate.activeSelf);
            if (obj == null && AutoResize) obj = MakeCopy();
            if (obj == null) return false;
            obj.transform.position = position;
            obj.SetActive(true);
            return true;
        }
    }
}
