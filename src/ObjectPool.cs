/*
 * Pre-creates size inactive copies of prefab in Awake, all placed under one parent from
 * GetNewParent. GetObject hands out the first pooled object, removes it from the list and
 * activates it. AddObject puts an object back and deactivates it, as BallParticle does when it
 * ends. DestroyPool clears the pool; how it does so depends on which parent was used.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using System.Collections.Generic;

public class ObjectPool : MonoBehaviour
{
    public GameObject prefab;
    public int size;
    [Header("Parent")]
    public bool createCustomParent;
    [ShowIf("createCustomParent", true)]
    public string customParentName;
    public bool thisObjectIsParent;

    private GameObject currentParentObject;

    private List<GameObject> pool = new List<GameObject>();

    void Awake()
    {
        InitializePool();
    }

    void InitializePool()
    {
        // The parent is chosen once, and DestroyPool destroys it with every pooled child unless it is the shared level object.
        currentParentObject = GetNewParent();

        for (var i = 0; i < size; i++)
        {
            // Every instance starts at the pool's own position with no rotation.
            var newObject = Instantiate(prefab, transform.position, Quaternion.identity);
            newObject.transform.SetParent(currentParentObject.transform);
            
            AddObject(newObject);
        }
    }

    /// <summary>
    /// thisObjectIsParent wins over createCustomParent; if neither is set, Level.instance's object
    /// is the parent.
    /// </summary>
    public GameObject GetNewParent()
    {
        if (thisObjectIsParent)
        {
            return transform.gameObject;
        }
        else if (createCustomParent)
        {
            return new GameObject(customParentName);
        }

        return Level.instance.transform.gameObject;
    }

    public GameObject GetObject()
    {
        // Precondition: the pool must hold an object, since indexing an empty list throws.
        var parentObject = pool[0];

        RemoveObject(parentObject);

        return parentObject;
    }

    public void AddObject(GameObject currentObject)
    {
        pool.Add(currentObject);
        currentObject.SetActive(false);
    }

    void RemoveObject(GameObject currentObject)
    {
        // List.Remove takes out only the first matching entry.
        pool.Remove(currentObject);
        currentObject.SetActive(true);
    }

    public void DestroyPool()
    {
        // With the shared level parent, only the objects now in the list are destroyed, so the
        // level object itself survives.
        if (!thisObjectIsParent && !createCustomParent)
        {
            foreach (var pooledObject in pool)
            {
                Destroy(pooledObject);
            }
            pool.Clear();
            return;
        }

        // Destroying a GameObject also destroys every child under it.
        Destroy(currentParentObject);
    }
}
