using UnityEngine;

public class SineManager : Singleton<SineManager>
{
    #region Inspector
    [Header("Настройка пульсирования ячеек")]
    public float sineBPM = 120.0f;
    public float sineRange = 0.075f;
    //Урок: Не делай тут отображения энума.
    //Если контейнер изменится и ты забудешь, это будет отчеловек.
    [Range(1, 32)]
    public int offsetCount = 4;
    #endregion

    #region Private
    private float[] sines;
    private float[] pis;

    private float sineBPMCoef = 1.0f;
    #endregion

    #region MonoBehaviour methods
    //Awake is always called before any Start functions
    protected override void Awake()
    {
        base.Awake();

        // Sin at this coefficient completes one cycle every two beats, e.g. 120 BPM gives a 1 s
        // cycle.
        sineBPMCoef = sineBPM * Mathf.PI / 60.0f;
        sines = new float[offsetCount];
        pis = new float[offsetCount];

        pis[0] = 0.0f;
        for (int a = 1; a < offsetCount; a++)
        {
            // Spreads the phases evenly over one cycle, e.g. 4 offsets give 0, π/2, π and 3π/2.
            pis[a] = 2.0f * Mathf.PI / offsetCount * a;
        }
    }

    private void Update()
    {
        for (int a = 0; a < offsetCount; a++)
        {
            sines[a] = sineRange * Mathf.Sin(Time.time * sineBPMCoef + pis[a]);
        }
    }
    #endregion

    #region Public methods
    //Возвращает синус.
    public Vector3 Sine(Vector3 middle, int offset)
    {
        // offset must be below offsetCount; the result scales x and y equally around middle.x, and
        // z is fixed at 1.
        float t = sines[offset] + middle.x;
        return new Vector3(t, t, 1.0f);
    }

    //Возвращаем период.
    public float Period()
    {
        return 60.0f / sineBPM;
    }
    #endregion
}
