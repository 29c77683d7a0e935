using UnityEngine;

public class CameraManager : Singleton<CameraManager>
{
    public Camera mainCamera;

    [Header("Отступ от края поля (в ячейках)")]
    public float margin = 1f;

    /// <summary>
    /// Cell (x, y) stands at world (x, y), so the camera is centred on the grid of the round and
    /// sized to show all of it.
    /// </summary>
    public void Prepare()
    {
        int sizeX = GameManager.Instance.sizeX;
        int sizeY = GameManager.Instance.sizeY;

        mainCamera.transform.position = new Vector3((sizeX - 1) / 2f, (sizeY - 1) / 2f, -10f);
        mainCamera.orthographicSize = Mathf.Max(sizeY / 2f + margin, (sizeX / 2f + margin) / mainCamera.aspect);
    }
}
