namespace calravia.WSConfig.Configurator
{
    /// <summary>
    /// It is linked to the Brand.
    /// It is needed to qualify some feature of the different brands.
    /// </summary>
    internal enum Brands
    {
        Calravia,
        Calberix
    }

    #region Delegates
    internal delegate void StartStopRotatingProgressEventHandler();
    /// <summary>
    /// Because of params, callers can pass any number of arguments, including none, as an object
    /// array.
    /// </summary>
    internal delegate void OKButtonClickedEventHandler(object sender, params object [] Args);
    internal delegate void TextChangedEventHandler();

    #endregion
}
