/*
 * Base for a single game manager that survives scene loads. Awake destroys any later copy, keeps
 * the first, gives it a new FrameworkAndPlayState and calls SetConcreteInstance. Start runs
 * OnStart only when InjectedReferrableInstance is this object, and this class never assigns that
 * itself, so SetConcreteInstance has to. NotReadyYet stays true until that state reaches SETUPPED.
 */
using UnityEngine;

namespace OL
{
    public abstract class SimpleGameManager : MonoBehaviour
    {
        public static SimpleGameManager InjectedReferrableInstance;
        public static string Build = "1.0";

        public bool Production;
        public bool NoDownloadData;
        public float ReferenceMasterAudioVolume;
        public Setuppable FrameworkAndPlayState;

        public abstract void SetConcreteInstance();

        public abstract void OnStart();

        public static bool NotReadyYet()
        {
            return InjectedReferrableInstance == null || !InjectedReferrableInstance.FrameworkAndPlayState.IsSetupped();
        }

        /// <summary>
        /// True only outside Production builds, and only with NoDownloadData unset.
        /// </summary>
        public bool DownloadData()
        {
            return !Production && !NoDownloadData;
        }

        public virtual void SetPlayStateToRunAndFirstStartTime()
        {
            FrameworkAndPlayState.Run();
        }

        void Awake()
        {
            if (InjectedReferrableInstance != null && InjectedReferrableInstance != this)
            {
                enabled = false;
                Destroy(gameObject);
                return;
            }
            DontDestroyOnLoad(gameObject);
            FrameworkAndPlayState = Setuppable.NewInstance();
            SetConcreteInstance();
        }

        void Start()
        {
            if (InjectedReferrableInstance != this) return;
            OnStart();
        }
    }
}
