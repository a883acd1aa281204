namespace calravia.Plugins
{
    /// <summary>
    /// How a plug-in dialog was left: Cancel (0) unless the user confirmed.
    /// </summary>
    public enum Response
    {
        Cancel = 0,
        Confirmed = 1
    }

    /// <summary>
    /// Raised by the form's confirm button.
    /// </summary>
    public delegate void ConfirmClickedEventHandler();

    /// <summary>
    /// Raised by the item manager's add button.
    /// </summary>
    public delegate void AddClickedEventHandler();

    /// <summary>
    /// Raised by the item manager's remove button.
    /// </summary>
    public delegate void DeleteClickedEventHandler();
}
