/*
 * Shows an in-house advert overlay that picks one entry from ADVideoList, loads its static sprite
 * and video, and opens its link on tap. CustomADLaunch creates the overlay from a prefab the first
 * time; Awake then registers it as Instance and Start loads the first ad. Later calls reuse that
 * instance through Show. Update first fades the overlay in, then starts the video once it is
 * prepared. Hide and OnDestroy stop playback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace MiniWindows {
    public class CustomAds : MonoBehaviour {


        [System.Serializable]
        public class MiniAd {
            public string VideoURL;
            public string StaticImage;
            public string Link;
            public bool Available = true;
        }



        public List<MiniAd> ADVideoList = new List<MiniAd>();

        public Animator Anim;
        public CanvasGroup CG;

        /// <summary>
        /// Seconds the overlay stays invisible after creation before Update sets the canvas group
        /// alpha to 1.
        /// </summary>
        float StartTimer = 0.1f;

        public Image StaticImage;
        public RawImage VideoImage;
        public UnityEngine.Video.VideoPlayer ADVideoPlayer;

        public static bool Launched = false;

        MiniAd CurrentMiniAd;

        public static CustomAds Instance { get; set; }
        void Awake() {
            Instance = this;
        }



        void Start() {
            Launched = true;
            // The overlay and the video surface start hidden; Update reveals them once the timer
            // runs out and the video is prepared.
            CG.alpha = 0;
            VideoImage.color = Color.clear;
            LoadVideo();
        }

        private void Update() {
            if (StartTimer > 0) {
                StartTimer -= Time.deltaTime;
            } else {
                if (CG.alpha < 1f) {
                    CG.alpha = 1f;
                }
            }
            // Checked every frame: whenever the prepared video is not playing it is started again,
            // and the raw image is shown on the first frame it is ready.
            if (ADVideoPlayer.isPrepared) {
                if (!ADVideoPlayer.isPlaying) {
                    ADVideoPlayer.Play();
                }
                if (VideoImage.color == Color.clear) {
                    VideoImage.color = Color.white;
                }
            }
        }

        public void Show() {
            Anim.SetBool("End", false);
            LoadVideo();
        }

        public void Hide() {
            Anim.SetBool("End", true);
            UnloadVideo();
        }

        public void LoadVideo() {

            Dictionary<string, object> eventAttributesParams = new Dictionary<string, object>();
            eventAttributesParams.Add("CustomAD", "Open");
            AppMetricaStratum.am_Stratum.Event("ADS", eventAttributesParams);

            // With an empty list CurrentMiniAd keeps its previous value, which is null on the
            // first call, so ClickVideo then only hides.
            if (ADVideoList.Count == 0) {
                return;
            }
            if (ADVideoList.Count == 1) {
                CurrentMiniAd = ADVideoList[0];
            } else {
                // The int overload of Random.Range excludes the upper bound, so the index runs
                // from 0 to Count - 1.
                CurrentMiniAd = ADVideoList[Random.Range(0, ADVideoList.Count)];
            }

            StaticImage.sprite = ResourcesLoader.Loader.Load("Textures/CustomAD/" + CurrentMiniAd.StaticImage, typeof(Sprite)) as Sprite;
            ADVideoPlayer.url = CurrentMiniAd.VideoURL;

            // Preparation runs in the background; Update polls isPrepared to start playback.
            ADVideoPlayer.Prepare();

        }

        public void UnloadVideo() {
            ADVideoPlayer.Stop();
        }

        private void OnDestroy() {
            UnloadVideo();
        }

        public void ClickVideo() {

            Dictionary<string, object> eventAttributesParams = new Dictionary<string, object>();
            eventAttributesParams.Add("CustomAD", "Click");
            AppMetricaStratum.am_Stratum.Event("ADS", eventAttributesParams);

            if (CurrentMiniAd == null) {
                Hide();
                return;
            }

            Application.OpenURL(CurrentMiniAd.Link);
            Hide();
        }

        public static void CustomADLaunch(Transform parent) {
            // Unity's bool conversion treats a destroyed object like null, so a new prefab is
            // created when no live instance exists.
            if (!Instance) {
                GameObject CustomADPrefab = ResourcesLoader.Loader.Load("UI/CustomAds", typeof(GameObject)) as GameObject;
                GameObject CustomADObject = GameObject.Instantiate(CustomADPrefab);
                CustomADObject.transform.SetParent(parent);
                CustomADObject.transform.localScale = Vector3.one;
                CustomADObject.transform.SetAsLastSibling();
                CustomADObject.transform.position = new Vector3(1200, 0, 0);
            } else {
                Instance.Show();
            }
        }

    }


}
