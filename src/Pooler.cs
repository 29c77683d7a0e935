using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps separate lists per cell type; an inactive object counts as free for reuse.
/// </summary>
public class Pooler : Singleton<Pooler>
{
    #region Inspector
    [Header("Настройки пулера")]
    public GameObject standartCell;
    public GameObject diagonalCell;
    public GameObject disabledCell;
    //Родительский объект, куда все будет записано.
    public Transform container = null;

    public int pooledAmount = 16;
    public bool willGrow = true;
    #endregion

    #region Private
    //Список объектов, которые можно будет заспавнить.
    public Dictionary<CellType, List<GameObject>> pooledObjects;
    #endregion

    #region MonoBehavior methods
    //Awake is always called before any Start functions.
    protected override void Awake()
    {
        base.Awake();

        //Создаем список объектов.
        pooledObjects = new Dictionary<CellType, List<GameObject>>();
        pooledObjects[CellType.Standart] = new List<GameObject>();
        pooledObjects[CellType.Diagonal] = new List<GameObject>();
        pooledObjects[CellType.Disabled] = new List<GameObject>();

        // Each pass creates one cell of every type, so pooledAmount 16 means 48 cells on start.
        for(int a=0; a<pooledAmount; a++)
        {
            pooledObjects[CellType.Standart].Add(Instantiate(standartCell, container));
            pooledObjects[CellType.Diagonal].Add(Instantiate(diagonalCell, container));
            pooledObjects[CellType.Disabled].Add(Instantiate(disabledCell, container));
        }
    }
    #endregion

    #region Public methods
    //Возвращаем объект для спавна, его позицию и вращение.
    public GameObject GetPooledObject(CellType type, Vector3 atPosition, Quaternion atRotation)
    {
        //Перебираем, пока не найдем подходящий объект.
        foreach (GameObject obj in pooledObjects[type])
        {
            // Uses activeInHierarchy, so a cell is also treated as free when its container is
            // inactive.
            if (!obj.activeInHierarchy)
            {
                SetObject(obj, atPosition, atRotation);
                return obj;
            }
        }
        //Генерируем новый объект, если у нас позволяется делать больше копий чем pooledAmount.
        if (willGrow)
        {
            // An unmapped type leaves the prefab null, and Instantiate then fails.
            GameObject currentPrefab = null;
            switch (type)
            {
                case CellType.Standart:
                    currentPrefab = standartCell;
                    break;
                case CellType.Diagonal:
                    currentPrefab = diagonalCell;
                    break;
                case CellType.Disabled:
                    currentPrefab = disabledCell;
                    break;
                default:
                    break;
            }

            GameObject obj = Instantiate(currentPrefab, container);
            pooledObjects[type].Add(obj);
            SetObject(obj, atPosition, atRotation);
            return obj;
        }

        //Возвращаем null, если не нашли запрошенной позиции.
        return null;
    }


    //Устанавливаем позицию и вращение объекта.
    private void SetObject(GameObject obj, Vector3 position, Quaternion rotation)
    {
        obj.transform.position = position;
        obj.transform.rotation = rotation;
        obj.SetActive(true);
    }
    #endregion
}
