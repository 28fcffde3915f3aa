/// <summary>
/// Ad networks that GameServices.SetSpecificAdProvider can restrict the requests to; ALL clears
/// the restriction. The names each one stands for are in GameServices.adProviderName.
/// </summary>
public enum AD_PROVIDER
{
    ALL,
    ADMOB,
    FACEBOOK,
    IRONSOURCE,
    MOPUB,
    UNITY
}
