// Stand-in for the EZObjectPools plug-in: a pool of copies of a template object, made once.
using UnityEngine;

namespace EZObjectPools
{
    public class EZObjectPool : MonoBehaviour
    {
        public GameObject Template;
        public int PoolSize;

        private GameObject[] objects = new GameObject[0];

        // The copies are children of the pool, inactive until handed out.
        private void Awake()
        {
            objects = new GameObject[PoolSize];
            for (int i = 0; i < PoolSize; i++)
            {
                objects[i] = Instantiate(Template);
                objects[i].name = Template.name;
                objects[i].SetActive(false);
                objects[i].transform.SetParent(transform);
            }
        }

        public bool TryGetNextObject(Vector3 position, Quaternion rotation, out GameObject obj)
        {
            foreach (GameObject candidate in objects)
            {
                if (!candidate.activeSelf)
                {
                    candidate.transform.position = position;
                    candidate.SetActive(true);
                    obj = candidate;
                    return true;
                }
            }
            obj = null;
            return false;
        }
    }
}
