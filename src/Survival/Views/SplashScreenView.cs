/*
 * Runs the splash screen. On Start it restyles its children into a black loading screen, logs a
 * new or a continued session, preloads interstitial and rewarded ads, shows a bottom banner, fills
 * the localized version label and resets the interstitial show counter. Update then waits _pause
 * real seconds from Start and loads the Map scene once.
 */
using Acme.Advertising;
using Acme.Analytics;
using Acme.Cloud.DataService.Interfaces;
using Acme.Localization.Controllers;
using LoadLevelManager;
using Statistics.Signals;
using Survival.Controllers;
using Zenject;
using UnityEngine;
using UnityEngine.UI;

namespace Survival.Views
{
    public partial class SplashScreenView : MonoBehaviour
    {
        [SerializeField] private Text _labelVersion;
        [SerializeField] private float _pause = 2f;

        [Inject] private PlayerManager _playerManager;
        [Inject] private AnalyticsManager _analitics;
        [Inject] private PaidAdvertise _regularAdvertise;
        [Inject] private LocalizationManager _localization;
        [Inject] private BannerController _banner;
        [Inject] private StatisticsInc _statisticsAdd;
        [Inject] private IDataService _dataService;
        [Inject] private LevelManager _levelManager;

        private float _time;

        private void Start()
        {
            // The code relies on child order: child 0 is the image, child 1 the text, and child 2
            // is removed. Child 1 is centred on its parent and moved 9.6 units left.
            transform.GetChild(1).gameObject.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
            transform.GetChild(1).gameObject.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
            transform.GetChild(1).gameObject.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
            transform.GetChild(1).gameObject.GetComponent<RectTransform>().localPosition = new Vector3(-9.6f, 0.0f, 0.0f);

            GameObject image = transform.GetChild(0).gameObject;
            image.GetComponent<Image>().sprite = null;
            image.GetComponent<Image>().color = Color.black;

            var text = transform.GetChild(1).gameObject.GetComponent<Text>();
            // Best fit lets the text grow up to size 300 to fill its rect.
            text.font = Font.CreateDynamicFontFromOSFont("Arial", 30);
            text.resizeTextForBestFit = true;
            text.resizeTextMaxSize = 300;
            text.text = "LOADING...";

            GameObject.Destroy(transform.GetChild(2).gameObject);

            if (_playerManager.IsNewPlayer)
            {
                _analitics.Event("game.session.start");
            }
            else
            {
                _analitics.Event("game.session.continue");
            }
            
            // Real time since startup is used, so a paused time scale does not stall the splash.
            _time = Time.realtimeSinceStartup;
        
            _regularAdvertise.Preload(Acme.Advertising.Enums.Advertise.Interstitial);
            _regularAdvertise.Preload(Acme.Advertising.Enums.Advertise.Rewarded);

            // The localized string is a format pattern that takes the app version as its first
            // argument.
            _labelVersion.text = string.Format(_localization.Get("GameOver", "Version"), Application.version);

            _banner.Show(Acme.Advertising.BannerPosition.Bottom, Acme.Advertising.BannerPlace.Splash);

            _statisticsAdd.Fire("player.gameStart");

            // The counter is reset only when a value is already stored; a save without one gets no
            // entry here.
            if(_dataService.Has("show.count.interstitial"))
            {
                _dataService.SetInt("show.count.interstitial", 0);
            }
        }

        private void Update()
        {
            if (Time.realtimeSinceStartup - _time > _pause)
            {
                _levelManager.LoadScene("Map");
                // Disabling the component stops Update. Pushing _time far ahead also keeps the
                // condition false if the component is enabled again, so the scene is requested
                // once.
                enabled = false;
                _time = Time.realtimeSinceStartup + 10000.0f;
            }
        }
    }
}
