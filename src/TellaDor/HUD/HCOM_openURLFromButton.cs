/*
 * Shows a button that opens a configured URL in the browser, but only when a configured
 * availability flag is true; the descriptor supplies both config keys.
 */
using TellaDor.Configuration;
using UnityEngine;
using UnityEngine.Events;
using Zenject;

namespace TellaDor.HUD
{
    public class HCOM_openURLFromButton : AbstractHComponent
    {
        private HDES_OpenURLFromButton _descriptor;

        [Inject]
        private IConfiguration _configuration;

        private bool available;
        private string url;

        public override string ComponentID => "HCOM_openURLFromButton";

        public override void InitializeComponent(IHScreen screen, IHComponentDescriptor descriptor)
        {
            base.InitializeComponent(screen, descriptor);

            _descriptor = (HDES_OpenURLFromButton)descriptor;
            _configuration.TryGetValue(_descriptor.AvailabilityConfigKey, out available);

            if(available)
            {
                _configuration.TryGetValue(_descriptor.URLConfigKey, out url);
                _descriptor.button?.onClick.AddListener(OpenBrowser);
            }
        }

        public override void ShowComponent(object screenData)
        {
            base.ShowComponent();
            _descriptor.button.gameObject.SetActive(available);
        }

        private void OpenBrowser()
        {
            // A null or empty URL makes the click do nothing.
            if(url != null && url != string.Empty)
            {
                Application.OpenURL(url);
            }
        }

        private void OnDestroy()
        {
            if(available)
            {
                // Removes the listener only in the case where it was added.
                _descriptor.button?.onClick.RemoveListener(OpenBrowser);
            }
        }
    }
}
