/*
 * Shows a spinning save icon on one persistent canvas whenever the save system raises its save
 * event. Awake keeps the first instance across scene loads and destroys any later copy. Start
 * subscribes to the save event only in HD builds and otherwise destroys the object. Each scene
 * load points the canvas at the new Camera.main and hides the icon.
 */
using DG.Tweening;
using FootballDrama;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SaveCanvasManager : MonoBehaviour
{
    public float RotateTime = 2f;
    public float TimeForSaving
    {
        // With the defaults, 2 seconds per turn times 3 rounds gives 6 seconds, the full length of
        // the spin.
        get { return (RotateTime * RoundNumber); }
        set { }

    }
    public int RoundNumber = 3;
    public RectTransform SaveIcon;

    /// <summary>
    /// Set by the first instance to reach Awake; any other copy destroys itself there.
    /// </summary>
    public static SaveCanvasManager I;

    private void Awake()
    {
        if (I == null)
        {
            I = this;
            DontDestroyOnLoad(this.gameObject);
            SceneManager.sceneLoaded += OnSceneChange;
        }
        else
        {
            Destroy(this.gameObject);
        }
    }
    void Start()
    {
        SetCamera();
        EnableSaveIcon(false);
        if (FVManager.I().IsHDVersion)
        {
            LocalAndCloudSaveLoad.I.OnSaveGame += OnSave;
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    private void OnDestroy()
    {
        if (FVManager.I().IsHDVersion)
        {
            LocalAndCloudSaveLoad.I.OnSaveGame -= OnSave;
        }
        SceneManager.sceneLoaded -= OnSceneChange;
    }

    /// <summary>
    /// Shows the icon and then restarts the spin, which hides the icon again when it completes.
    /// </summary>
    public void OnSave()
    {
        EnableSaveIcon(true);
        SaveIconEfx();
    }

    private void OnSceneChange(Scene scene, LoadSceneMode mode)
    {
        SetCamera();

    }

    private void SetCamera()
    {
        Canvas localCanvas = GetComponent<Canvas>();

        if (localCanvas)
        {
            localCanvas.worldCamera = Camera.main;
            EnableSaveIcon(false);
        }
    }

    private void EnableSaveIcon(bool enable)
    {
        SaveIcon.gameObject.SetActive(enable);
    }

    private void SaveIconEfx()
    {
        if (SaveIcon != null)
        {
            // Killing the tween by its id first makes a save that comes mid-spin restart from zero
            // instead of stacking rotations.
            DOTween.Kill("SaveIconTween", false);
            SaveIcon.transform.rotation = Quaternion.Euler(Vector3.zero);
            Vector3 End = new Vector3(0, 360, 0);
            // FastBeyond360 makes each loop a full 360-degree turn, and the icon hides only after
            // RoundNumber loops.
            SaveIcon.DORotate(End, RotateTime, RotateMode.FastBeyond360).SetLoops(RoundNumber).OnComplete(() =>
            {
                EnableSaveIcon(false);
            }).SetId("SaveIconTween");
        }
    }

}
