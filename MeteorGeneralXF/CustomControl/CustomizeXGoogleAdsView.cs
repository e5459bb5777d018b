/*
 * A view that carries an ad unit identifier and has no drawing or ad logic of its own. Its Click
 * and AdClosed events fire only when other code calls OnClick or OnAdClosed.
 */
using Xamarin.Forms;
using System;

namespace MeteorGeneralXF.CustomControl
{
    public class CustomizeXGoogleAdsView : View
    {
        public string AdUnitID { get; set; } = "";

        public CustomizeXGoogleAdsView()
        {
        }

        private event EventHandler ClickEvent;
        public event EventHandler Click
        {
            add
            {
                ClickEvent += value;
            }
            remove
            {
                ClickEvent -= value;
            }
        }
        public void OnClick()
        {
            // Null-conditional invocation skips the call when there are no subscribers, and each
            // raise passes a new EventArgs.
            ClickEvent?.Invoke(this, new EventArgs());
        }

        private event EventHandler AdClosedEvent;
        public event EventHandler AdClosed
        {
            add
            {
                AdClosedEvent += value;
            }
            remove
            {
                AdClosedEvent -= value;
            }
        }
        public void OnAdClosed()
        {
            AdClosedEvent?.Invoke(this, new EventArgs());
        }
    }
}
