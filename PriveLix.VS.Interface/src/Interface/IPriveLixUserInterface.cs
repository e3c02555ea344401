namespace PriveLix.VS.Interface
{
    /// <summary>
    /// Callback signature that takes an OptionsPageType value and returns a Windows Forms Control.
    /// </summary>
    public delegate System.Windows.Forms.Control RequestOptionPageHandler(OptionsPageType type);
}
