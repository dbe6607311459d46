/*
 * Keeps the no-ads flag in memory only: it starts false and changes only through On, Off and
 * Toggle.
 */
using Acme.Advertising.Interfaces;
using Zenject;


namespace Installers
{
public class MockNoAdsStatus : INoAdsStatus 
{
    [Inject]
    public MockNoAdsStatus()
    {
    }

    public bool HasNoAds { get; private set; }

    public void On()
    {
        HasNoAds = true;
    }

    public void Off()
    {
        HasNoAds = false;
    }

    public void Toggle()
    {
        HasNoAds = !HasNoAds;
    }
}
}
